/*
 * Converts each queued file to PDF by its extension and hands it on to the post queue. Files are
 * taken one at a time from the prepare queue while both the prepare and post locks are held.
 * prepFile picks a converter from the extension and the per-file variable overrides, then repoints
 * the file record at the converted PDF. Any exception turns the file into a bad file and moves one
 * count from files to bad files. A pass ends after the first file that is not part of a batch, or
 * once more than 100 files have been handled.
 */
using MireTra.Agnostic;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Printing;
using MireTra.Agnostic.Variables;
using MireTra.Foreign.Cells;
using MireTra.Foreign.Email;
using MireTra.Foreign.HTML;
using MireTra.Foreign.Images;
using MireTra.Foreign.Slides;
using MireTra.Foreign.Word;
using MireTra.Native.Files;
using MireTra.Native.IPOs.Outputs.Printing;
using MireTra.Native.Tasks;
using MireTra.Native.Variables;
using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Linq;


/// <summary>
/// Defines the <see cref="MireTra.Native.IPOs.Outputs" />.
/// </summary>
namespace MireTra.Native.IPOs.Outputs
{
    /// <summary>
    /// Defines the <see cref="FAOutput_Prepper" />.
    /// </summary>
    public class FAOutput_Prepper : FAOutput
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FAOutput_Prepper"/> class.
        /// </summary>
        /// <param name="t">The t<see cref="FATask"/>.</param>
        public FAOutput_Prepper(FATask t):base("File Prepper", "", t)
        {
            // Matches only files whose batch-file flag is not true.
            addFileMatch(new FAVariableMatch(new FAVariable(LANG.func_var_bool_batch_file, true), FAMatchLogic.NOT_EQUAL, FAGroupLogic.AND));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FAOutput_Prepper"/> class.
        /// </summary>
        /// <param name="e">The e<see cref="XElement"/>.</param>
        public FAOutput_Prepper(XElement e) : base(e)
        {
            
        }

        /// <summary>
        /// The cancelPending.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="DoWorkEventArgs"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        protected override bool cancelPending(object sender, DoWorkEventArgs e)
        {
            // Evacuation also stops the loop, leaving any unhandled files in the prepare queue.
            return isEvacuating() || base.cancelPending(sender, e);
        }

        /// <summary>
        /// The workingWhileLoop.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="DoWorkEventArgs"/>.</param>
        protected override void workingWhileLoop(object sender, DoWorkEventArgs e)
        {
            try
            {
                // loop while any files in process
                int iProcessed = 0;
                // Files are read straight from the prepare queue, one per iteration.
                while (getPrepareFileCount() > 0 && !cancelPending(sender, e))
                {
                    trivial(LANG.output_prepper_log_file_count_1p, getPrepareFileCount().ToString());
                    // If another worker holds either lock, the iteration only logs and the loop
                    // tries again at once, with no wait.
                    if (!isPostFilesLocked() && !isPrepareFilesLocked())
                    {
                        // process current file
                        lockPrepareFiles();
                        // Both locks stay held through the conversion and are released only after
                        // the file has reached the post queue.
                        lockPostFiles();
                        FAFileType currentFile = getFirstPrepareFile();
                        try
                        {
                            // Other file types, such as bad files, skip prepping and go to the
                            // post queue unchanged.
                            if (currentFile.isNormalFile())
                            {
                                trivial(LANG.output_folder_log_prepping_1p, currentFile.getID());
                                prepFile((FAFile)currentFile);
                                trivial(LANG.output_folder_log_prepped_1p, currentFile.getID());
                            }
                        }
                        catch (Exception e2)
                        {
                            if (currentFile.isNormalFile())
                            {
                                // The exception message and stack trace become the failure
                                // reasons, and false marks the bad file as having no corresponding
                                // file.
                                currentFile = new FABadFile(currentFile.exportVariables(), e2.Message, e2.StackTrace, false);
                                // Moving one from the file count to the bad file count keeps the
                                // two totals adding up.
                                addToBadFileCount(1);
                                subtractFromFileCount(1);
                            }
                        }
                        // Removal comes after the attempt whether prepping succeeded or failed, so
                        // each file leaves the prepare queue once.
                        removeFirstPrepareFile();
                        addPostFile(true, currentFile);
                        unlockPostFiles();
                        unlockPrepareFiles();
                        setCompleted(true);

                        // Example: if the queue holds a standalone file first, the pass returns
                        // after it; a run of batch members continues until iProcessed reaches 101.
                        iProcessed++;
                        if (!currentFile.isPartOfBatch())
                        {
                            return;
                        }
                        else if (iProcessed > 100)
                        {
                            return;
                        }
                    }
                    else
                    {
                        trivial(LANG.output_prepper_log_busy);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The prepFile.
        /// </summary>
        /// <param name="f">The f<see cref="FAFile"/>.</param>
        private void prepFile(FAFile f)
        {
            // filePath keeps the original location, later stored as the folder output path and
            // used to restore its timestamp.
            string filePath = f.getPath();
            string fileExtension = f.getCurrentFileExtension();

            // Dropping the leading dot lets ".docx" parse as the docx member below.
            if (fileExtension.StartsWith("."))
            {
                fileExtension = fileExtension.Substring(1);
            }

            // Taken before any conversion so the resulting file, original or converted, ends up
            // with the source's last write time.
            DateTime orgTimeStamp = new FileInfo(filePath).LastWriteTimeUtc;
            string convertedPath = "";

            // With no override the orientation is AUTO; only the two FORCE values set Landscape.
            FAOrientation orientation = (FAOrientation)getVariableOverride(LANG.func_var_enum_orientation, f, FAOrientation.AUTO);
            FAPrinterSettings printerSettings = new FAPrinterSettings();
            if (orientation == FAOrientation.AUTO)
            {
                printerSettings.print_orient_auto = true;
            }
            else if (orientation == FAOrientation.FORCE_PORTRAIT)
            {
                printerSettings.print_orient_auto = false;
                printerSettings.DefaultPageSettings.Landscape = false;
            }
            else if (orientation == FAOrientation.FORCE_LANDSCAPE)
            {
                printerSettings.print_orient_auto = false;
                printerSettings.DefaultPageSettings.Landscape = true;
            }

            eFileTypesSupportedPrinting eFileType;
            // Parsing ignores case, so "PDF" matches pdf; an extension that does not parse falls
            // through to the txt handling.
            switch (Enum.TryParse(fileExtension, true, out eFileType) ? eFileType : eFileTypesSupportedPrinting.txt)
            {
                // PDFs are handled in place, so convertedPath stays empty and the record keeps its
                // path.
                case eFileTypesSupportedPrinting.pdf:
                    MireTra.Foreign.Internal.wmPDF(filePath);
                    break;
                case eFileTypesSupportedPrinting.doc:
                case eFileTypesSupportedPrinting.rtf:
                case eFileTypesSupportedPrinting.docx:
                case eFileTypesSupportedPrinting.odt:
                    convertedPath = MireTra.Foreign.Word.FAConvertFunctions.toPDF(filePath, false);
                    break;
                case eFileTypesSupportedPrinting.htm:
                case eFileTypesSupportedPrinting.html:
                case eFileTypesSupportedPrinting.xhtml:
                    // Both HTML overrides default to true, so Landscape becomes true here even
                    // after FORCE_PORTRAIT unless the landscape variable is set to false.
                    if (getVariableOverride(LANG.pdf_var_bool_html_landscape, (FAFileType)f, true)) {
                        printerSettings = printerSettings == null ? new FAPrinterSettings() : printerSettings;
                        printerSettings.DefaultPageSettings.Landscape = true;
                    }
                    if (getVariableOverride(LANG.pdf_var_bool_html_custom_margins, (FAFileType)f, true))
                    {
                        printerSettings = printerSettings == null ? new FAPrinterSettings() : printerSettings;
                        // Each HTML margin defaults to 20 when no override is present.
                        printerSettings.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(
                            getVariableOverride(LANG.pdf_var_int_html_custom_margins_left, (FAFileType)f, 20),
                            getVariableOverride(LANG.pdf_var_int_html_custom_margins_right, (FAFileType)f, 20),
                            getVariableOverride(LANG.pdf_var_int_html_custom_margins_top, (FAFileType)f, 20),
                            getVariableOverride(LANG.pdf_var_int_html_custom_margins_bottom, (FAFileType)f, 20));
                    }
                    convertedPath = MireTra.Foreign.HTML.FAConvertFunctions.toPDF(filePath, "", printerSettings);
                    break;
                case eFileTypesSupportedPrinting.jpg:
                case eFileTypesSupportedPrinting.jpeg:
                case eFileTypesSupportedPrinting.png:
                case eFileTypesSupportedPrinting.gif:
                case eFileTypesSupportedPrinting.bmp:
                    // these file types are all single page, meaning layered tiffs and psd files are excluded.  We will deal with those in the tiff case and psd case
                    convertedPath = MireTra.Foreign.Images.FAConvertFunctions.simpleImageToPDF(filePath, "");
                    break;
                case eFileTypesSupportedPrinting.tif:
                case eFileTypesSupportedPrinting.tiff:
                    // TIFFs go through the layered converter so files with several pages are kept
                    // whole.
                    convertedPath = MireTra.Foreign.Images.FAConvertFunctions.layeredImageToPDF(filePath, false, "", null);
                    break;
                case eFileTypesSupportedPrinting.msg:
                    if (getVariableOverride(LANG.pdf_var_bool_msg_custom_margins, (FAFileType)f, true))
                    {
                        printerSettings = printerSettings == null ? new FAPrinterSettings() : printerSettings;
                        // Message margins default to 20 on the left and 0 on the other three
                        // sides.
                        printerSettings.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(
                            getVariableOverride(LANG.pdf_var_int_msg_custom_margins_left, (FAFileType)f, 20),
                            getVariableOverride(LANG.pdf_var_int_msg_custom_margins_right, (FAFileType)f, 0),
                            getVariableOverride(LANG.pdf_var_int_msg_custom_margins_top, (FAFileType)f, 0),
                            getVariableOverride(LANG.pdf_var_int_msg_custom_margins_bottom, (FAFileType)f, 0));
                    }
                    convertedPath = MireTra.Foreign.Email.FAConvertFunctions.toPDF(filePath, "", printerSettings);
                    break;
                case eFileTypesSupportedPrinting.ppt:
                case eFileTypesSupportedPrinting.pptx:
                case eFileTypesSupportedPrinting.odp:
                    convertedPath = MireTra.Foreign.Slides.FAConvertFunctions.toPDF(filePath, "");
                    break;
                case eFileTypesSupportedPrinting.xls:
                case eFileTypesSupportedPrinting.xlsx:
                case eFileTypesSupportedPrinting.ods:
                    convertedPath = MireTra.Foreign.Cells.FAConvertFunctions.toPDF(filePath, "");
                    break;
                // DWG and DXF drawings share the CAD converter.
                case eFileTypesSupportedPrinting.dwg:
                case eFileTypesSupportedPrinting.dxf:
                    convertedPath = MireTra.Foreign.Images.FAConvertFunctions.cadImageToPDF(filePath, "", null);
                    break;
                case eFileTypesSupportedPrinting.psd:
                    convertedPath = MireTra.Foreign.Images.FAConvertFunctions.psdImageToPDF(filePath, "");
                    break;                
                case eFileTypesSupportedPrinting.txt:
                default:
                    // Text and any unlisted extension are passed to wmText in place and leave
                    // convertedPath empty.
                    MireTra.Foreign.Internal.wmText(filePath);
                    break;
            }
            // A non-empty convertedPath means a converter produced a new file, so the record is
            // repointed to it.
            if (convertedPath != "")
            {
                // The converted PDF is passed through wmPDF, as native PDFs are.
                MireTra.Foreign.Internal.wmPDF(convertedPath);
                f.setPath(convertedPath);
                f.setFileName(convertedPath);
                // The original source path is kept as the folder output path.
                f.setFolderOutputPath(filePath);
                // Records the converted PDF under the also-delete-path variable.
                f.addVariable(LANG.func_var_file_also_delete_path, convertedPath, FAVariableType.STRING);
                // The new PDF gets the source's original last write time.
                new FileInfo(convertedPath).LastWriteTimeUtc = orgTimeStamp;
            }
            else
            {
                // In-place handling may rewrite the file, so its original last write time is
                // restored.
                new FileInfo(filePath).LastWriteTimeUtc = orgTimeStamp;
            }
        }
    }
}
