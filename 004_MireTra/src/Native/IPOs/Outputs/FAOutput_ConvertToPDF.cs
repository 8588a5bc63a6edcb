/*
 * Converts each file that reaches this output into a PDF (or, for PDF input, optionally a TIFF)
 * inside the configured output folder, and returns the generated path or an empty string when
 * nothing was produced. The constructor registers default values for every conversion variable,
 * and each launcher later reads per-file values for the same keys through getVariableOverride,
 * passing its own fallback. outputFile builds the destination folder, sends bad and batch files to
 * wordPDFOutput, and otherwise picks a launcher by the file's type group. Each launcher, except
 * wordPDFOutput, calls getCompleteFileName and then makeOverwriteFriendly before handing the path
 * to a converter. An empty result is logged as "not converted".
 */
using System;
using System.IO;
using System.Linq;
using MireTra.Agnostic.Variables;
using MireTra.Agnostic;
using MireTra.Native.Files;
using MireTra.Native.Tasks;
using System.Xml.Linq;
using System.Drawing;
using System.Drawing.Printing;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Printing;
using MireTra.Native.Variables;

namespace MireTra.Native.IPOs.Outputs
{
    /// <summary>
    /// Takes a specified input file and depending on its type
    /// converts it to a PDF file and saves to the specified location
    /// If it does not understand the file type it logs this and moves on
    /// 
    /// If the overwrite bool is set existing files are overwritten
    /// If the overwrite is not set a unique file name is created instead
    /// </summary>
    public class FAOutput_ConvertToPDF : FAOutput_Folder
    {
        #region [Constructors]

        /// <summary>
        /// Initialises the FAOutput_ConvertToPDF class with all the default
        /// settings and passwords
        /// </summary>
        public FAOutput_ConvertToPDF(String name, String outputPath, bool overwrite, FATask t, int iFileLimit = int.MaxValue)
            : base(name, outputPath, overwrite, t, iFileLimit)
        {
            // Default values for the conversion variables. The launchers read these keys per file
            // and supply their own fallback, so the value a conversion uses can come from the
            // file, from this output, or from the literal passed at the lookup.
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_int_pixel_per_inch_resolution, 72));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_bool_embed_full_fonts, false));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_int_jpeg_quality, 85));
            // The compliance is stored as text and is parsed by name into the Aspose.Words
            // PdfCompliance enum in getWordPDFSavingOptions, so it must match one of that enum's
            // names.
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_string_compliance, "Pdf15"));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_bool_encrypt, false));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_string_owner_password, ""));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_string_user_password, ""));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_bool_compress_text, false));

            // The CAD colours are kept as strings and copied onto FAPrinterSettings. The pixel
            // sizes default to 0 and are passed to the CAD converter unchanged.
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_cad_background_color, "WHITE"));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_cad_pen_color, "BLACK"));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_cad_width_pixels, 0));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_cad_height_pixels, 0));

            // This flag is consulted only for PDF inputs. When set, outputFile renders the PDF to
            // TIFF instead of copying it.
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_bool_output_to_tiff, false));

            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_bool_html_landscape, false));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_bool_html_custom_margins, true));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_int_html_custom_margins_top, 20));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_int_html_custom_margins_bottom, 20));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_int_html_custom_margins_left, 20));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_int_html_custom_margins_right, 20));

            // These TIFF settings are read only by pdfTiffOutput. The HTML route flags are read
            // only by htmlPDFOutput.
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_bool_tiff_skip_blank_pages, false));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_bool_html_via_doc, false));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_bool_html_via_pdf_engine, false));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_int_tiff_resolution, 300));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_string_tiff_page_size, ""));

            // The MSG margins are later passed to System.Drawing.Printing.Margins in left, right,
            // top, bottom order, with a default of 20 on the left and 0 on the other sides.
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_bool_msg_custom_margins, true));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_int_msg_custom_margins_left, 20));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_int_msg_custom_margins_right, 0));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_int_msg_custom_margins_top, 0));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.pdf_var_int_msg_custom_margins_bottom, 0));

            // Orientation is read only by htmlPDFOutput, where AUTO leaves the orientation choice
            // to the converter's auto setting.
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_enum_orientation, FAOrientation.AUTO));

            // The accepted file types are the names of the eFileTypesSupportedToPDF enum members.
            populateFileTypesAccepted(MireTra.Agnostic.FATypeConversionFunctions.getAllEnumNames(typeof(eFileTypesSupportedToPDF)));

            // Adds a match rule on the batch-file variable equalling "true", joined with OR logic.
            // Batch files are handled by the batch branch in outputFile.
            addFileMatch(new FAVariableMatch[] { new FAVariableMatch(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_bool_batch_file,  "true", FAVariableType.BOOL),
                                            FAMatchLogic.EQUALS, FAGroupLogic.OR) });
        }

        /// <summary>
        /// Initialise the FAOutput_ConvertToPDF from the XML
        /// </summary>
        public FAOutput_ConvertToPDF(XElement e) : base(e) { }

        #endregion

        #region [Operation]

        /// <summary>
        /// Looks through the file type path - 
        /// 
        /// If it is a
        /// -> Word or Txt - use word pdf output
        /// -> Slide - use slide pdf output
        /// -> Image - use image pdf output
        /// -> Tiff - use tiff pdf output
        /// -> Cad - use cad pdf output
        /// -> Psd - use psd pdf output
        /// -> Cell - use cell pdf output
        /// -> MSG - use msg pdf output
        /// -> Html - use html pdf output
        /// -> PDF - copy the pdf, or convert it to tiff if requested
        /// 
        /// Passes back, generated file path
        /// </summary>
        protected override String outputFile(FAFileType f)
        {
            // Logs on the file's own log, not this output's log, that this output matched it.
            f.information(MireTra.Agnostic.Lang.LANG.file_log_file_match_output_1p, new String[] { this.getName() });

            // Guarantees a trailing backslash so that the names appended later form a path. For
            // example, "C:\out" becomes "C:\out\", and "C:\out\" is left as is.
            String sPDFSubPath = this.getOutput() + (this.getOutput().EndsWith("\\") ? "" : "\\");

            // Folder preservation defaults to true. The file's original sub-folder text is
            // appended and the trailing backslash is restored. For example, "C:\out\" plus "a\b"
            // gives "C:\out\a\b\".
            if (getVariableOverride(MireTra.Agnostic.Lang.LANG.func_var_preserve_folder_structure, f, true))
            {
                sPDFSubPath += f.getVariableSafe(MireTra.Agnostic.Lang.LANG.func_var_file_original_sub_folder_structure, FAVariableType.STRING).getValue();
                sPDFSubPath += sPDFSubPath.EndsWith("\\") ? "" : "\\";
            }

            // The folder must exist before any converter writes into it, since every launcher only
            // builds a file name inside it.
            FAFileFunctions.createSubDirectoryInPath(sPDFSubPath);

            // Bad files are checked before batch files and before the type switch, so they never
            // reach type dispatch. Returning "" here also skips the converted/not-converted
            // logging at the end of this method.
            if (f.isBadFile())
            {
                if (doFormatBadFiles())
                {
                    return wordPDFOutput(f, sPDFSubPath);
                }
                else
                {
                    return "";
                }
            }

            // Batch files are handled the same way: they go to wordPDFOutput only when batch
            // formatting is on, and otherwise produce no output.
            if (f.isBatchFile())
            {
                if (doFormatBatchFiles())
                {
                    return wordPDFOutput(f, sPDFSubPath);
                }
                else
                {
                    return "";
                }
            }

            String sPDFFileName = "";

            // The type group is derived from the file path. Every launcher returns the path it
            // produced, which becomes this method's result.
            switch (FAFileFunctions.getFileType(f.getPath()))
            {
                //word
                case MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.TXT:
                // TXT has no body of its own, so it falls through to the Word conversion.
                case MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.WORD:
                    sPDFFileName = wordPDFOutput(f, sPDFSubPath);
                    break;

                //html
                case MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.HTML:
                    sPDFFileName = htmlPDFOutput(f, sPDFSubPath);
                    break;

                //img - asposeimage
                case MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.IMG:
                    sPDFFileName = simpleImagePDFOutput(f, sPDFSubPath);
                    break;

                //cell
                case MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.CELL:
                    sPDFFileName = cellPDFOutput(f, sPDFSubPath);
                    break;

                //msg
                case MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.MSG:
                    sPDFFileName = msgPDFOutput(f, sPDFSubPath);
                    break;

                //slide
                case MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.SLIDE:
                    sPDFFileName = slidePDFOutput(f, sPDFSubPath);
                    break;

                //tiff
                case MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.TIFF:
                    sPDFFileName = tiffPDFOutput(f, sPDFSubPath);
                    break;

                //cad
                case MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.CAD:
                    sPDFFileName = cadPDFOutput(f, sPDFSubPath);
                    break;

                //psd
                case MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.PSD:
                    sPDFFileName = psdPDFOutput(f, sPDFSubPath);
                    break;

                //pdf
                case MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup.PDF:
                    // Defaults to false, so PDF inputs are copied unless TIFF output is requested
                    // for this file or output.
                    if (getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_bool_output_to_tiff, f, false))
                    {
                        sPDFFileName = pdfTiffOutput(f, sPDFSubPath);
                    }
                    else
                    {
                        //do a file copy instead
                        sPDFFileName = pdfPDFOutput(f, sPDFSubPath);
                    }
                    break;

                // Any other type group yields "", which is logged below as not converted.
                default:
                    sPDFFileName = "";
                    break;
            }

            // An empty string is the single signal for "nothing produced", both for this log
            // message and for the caller.
            if (sPDFFileName != "")
            {
                important(MireTra.Agnostic.Lang.LANG.output_pdf_file_converted_2p, new String[] { f.getOriginalFileName(), sPDFFileName });
            }
            else
            {
                information(MireTra.Agnostic.Lang.LANG.output_pdf_file_not_converted_1p, new String[] { f.getOriginalFileName() });
            }

            return sPDFFileName;
        }

        #region [Support Functions]

        /// <summary>
        /// shared by all outputs - formats sSubPath with nothing but the path and pdfname for the file
        /// </summary>
        protected String getCompleteFileName(FAFileType f, String sSubPath)
        {
            // Appends the original name without its extension plus ".pdf". For example, "C:\out\"
            // and "report.docx" give "C:\out\report.pdf".
            return (sSubPath = sSubPath + f.getOriginalFileNameWithoutExtension() + ".pdf");
        }

        /// <summary>
        /// if daemon setup is set to overwrite then delete existing file
        /// otherwise unique name it
        /// </summary>
        protected String makeOverwriteFriendly(String sSubPath)
        {
            // With overwrite on, the existing file is deleted so the converter writes a fresh one.
            // With overwrite off, getUniqueName returns a path that does not clash, and that path
            // is returned for the converter to use.
            if (getOverwrite())
            {
                FAFileFunctions.deleteFile(sSubPath);
            }
            else
            {
                sSubPath = FAFileFunctions.getUniqueName(sSubPath, "");
            }

            return sSubPath;
        }

        #endregion

        #region [Launcher Methods]

        /// <summary>
        /// Loads the CAD image from a file and converts it to PDF
        /// Passes back the generated file name
        /// </summary>
        public String cadPDFOutput(FAFileType f, String sPDFSubPath)
        {
            // This is the pattern every launcher but wordPDFOutput follows: the full name first,
            // then collision handling, then the conversion.
            sPDFSubPath = getCompleteFileName(f, sPDFSubPath);
            sPDFSubPath = makeOverwriteFriendly(sPDFSubPath);

            // Width and height fall back to 0 and the colours to WHITE and BLACK. All of them
            // travel to the converter inside FAPrinterSettings.
            FAPrinterSettings ps = new FAPrinterSettings();
            //xpixels and ypixels for cad output
            ps.x_pixels = getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_cad_width_pixels, f, 0);
            ps.y_pixels = getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_cad_height_pixels, f, 0);

            //colours
            ps.background_color = getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_cad_background_color, f, "WHITE");
            ps.pen_color = getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_cad_pen_color, f, "BLACK");

            // Returns whatever path the CAD converter reports, which outputFile treats as the
            // result.
            return MireTra.Foreign.Images.FAConvertFunctions.cadImageToPDF(f.getPath(), sPDFSubPath, ps);
        }

        /// <summary>
        /// Loads the PDF file from the incoming file and converts it to a TIFF
        /// Passes back the generated TIFF filename
        /// </summary>
        public String pdfTiffOutput(FAFileType f, String sTiffSubPath)
        {
            // The name is built by getCompleteFileName, so the target ends in ".pdf" even though a
            // TIFF is rendered.
            sTiffSubPath = getCompleteFileName(f, sTiffSubPath);
            sTiffSubPath = makeOverwriteFriendly(sTiffSubPath);

            FAPrinterSettings settings = new FAPrinterSettings();
            // These are per-file overrides, with fallbacks of no blank-page skipping, the
            // page-size text "", and 300 resolution.
            settings.tiff_skip_blank_pages = getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_bool_tiff_skip_blank_pages, f, false);
            settings.tiff_page_size = getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_string_tiff_page_size, f, "");
            settings.tiff_resolution = getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_int_tiff_resolution, f, 300);

            return MireTra.Foreign.PDF.FAConvertFunctions.pdfToTiff(f.getPath(), sTiffSubPath, settings);
        }

        /// <summary>
        /// psd Image Output
        /// Loads the PSD image from a file and converts it to PDF
        /// Passes back the generated file name
        /// </summary>
        public String psdPDFOutput(FAFileType f, String sPDFSubPath)
        {
            // The PSD image is converted directly, with no settings object.
            sPDFSubPath = getCompleteFileName(f, sPDFSubPath);
            sPDFSubPath = makeOverwriteFriendly(sPDFSubPath);

            return MireTra.Foreign.Images.FAConvertFunctions.psdImageToPDF(f.getPath(), sPDFSubPath);
        }

        /// <summary>
        /// Simple Image Output
        /// Loads the image from a file and converts it to PDF
        /// Passes back the generated file name
        /// </summary>
        public String simpleImagePDFOutput(FAFileType f, String sPDFSubPath)
        {
            // Handles the IMG group, passing only the source and target paths.
            sPDFSubPath = getCompleteFileName(f, sPDFSubPath);
            sPDFSubPath = makeOverwriteFriendly(sPDFSubPath);

            return MireTra.Foreign.Images.FAConvertFunctions.simpleImageToPDF(f.getPath(), sPDFSubPath);
        }

        /// <summary>
        /// HTML Output
        /// </summary>
        protected String htmlPDFOutput(FAFileType f, String sPDFSubPath)
        {
            // This launcher is protected, while the other launchers are public.
            sPDFSubPath = getCompleteFileName(f, sPDFSubPath);
            sPDFSubPath = makeOverwriteFriendly(sPDFSubPath);

            FAPrinterSettings printerSettings = null;
            // printerSettings is always null at this point, so a new settings object is created.
            // The later null checks therefore always keep this instance.
            printerSettings = printerSettings == null ? new FAPrinterSettings() : printerSettings;

            // The orientation is read as Enum with AUTO as the fallback and cast back. AUTO
            // enables automatic orientation, and each FORCE value disables it and sets Landscape
            // accordingly. Any other value leaves the settings at their defaults.
            FAOrientation o = (FAOrientation)getVariableOverride(MireTra.Agnostic.Lang.LANG.func_var_enum_orientation, f, (Enum)FAOrientation.AUTO);
            if (o == FAOrientation.AUTO)
            {
                printerSettings.print_orient_auto = true;
            }
            else if (o == FAOrientation.FORCE_PORTRAIT)
            {
                printerSettings.print_orient_auto = false;
                printerSettings.DefaultPageSettings.Landscape = false;
            }
            else if (o == FAOrientation.FORCE_LANDSCAPE)
            {
                printerSettings.print_orient_auto = false;
                printerSettings.DefaultPageSettings.Landscape = true;
            }

            // Custom margins default to on with 20 on each side. Margins takes left, right, top,
            // bottom, in hundredths of an inch.
            if (getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_bool_html_custom_margins, f, true))
            {
                printerSettings = printerSettings == null ? new FAPrinterSettings() : printerSettings;
                printerSettings.DefaultPageSettings.Margins = new Margins(
                    getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_int_html_custom_margins_left, f, 20),
                    getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_int_html_custom_margins_right, f, 20),
                    getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_int_html_custom_margins_top, f, 20),
                    getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_int_html_custom_margins_bottom, f, 20));
            }

            // The Word route and PDF-engine route flags are set independently, so both can be true
            // at once. Which one wins is decided by the HTML converter.
            if (getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_bool_html_via_doc, f, false))
            {
                printerSettings = printerSettings == null ? new FAPrinterSettings() : printerSettings;
                printerSettings.html_convert_doc = true;
            }

            if (getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_bool_html_via_pdf_engine, f, false))
            {
                printerSettings = printerSettings == null ? new FAPrinterSettings() : printerSettings;
                printerSettings.html_convert_pdf_engine = true;
            }

            // Returns the HTML converter's reported path.
            return MireTra.Foreign.HTML.FAConvertFunctions.toPDF(f.getPath(), sPDFSubPath, printerSettings);
        }

        /// <summary>
        /// CELL Output
        /// </summary>
        public String cellPDFOutput(FAFileType f, String sPDFSubPath)
        {
            // Spreadsheets are converted with no settings, only the source and target paths.
            sPDFSubPath = getCompleteFileName(f, sPDFSubPath);
            sPDFSubPath = makeOverwriteFriendly(sPDFSubPath);

            return MireTra.Foreign.Cells.FAConvertFunctions.toPDF(f.getPath(), sPDFSubPath);
        }

        /// <summary>
        /// MSG Output
        /// </summary>
        public String msgPDFOutput(FAFileType f, String sPDFSubPath)
        {
            // Like HTML, this launcher always builds a fresh FAPrinterSettings and changes it only
            // when custom margins are enabled.
            sPDFSubPath = getCompleteFileName(f, sPDFSubPath);
            sPDFSubPath = makeOverwriteFriendly(sPDFSubPath);

            FAPrinterSettings printerSettings = null;
            printerSettings = printerSettings == null ? new FAPrinterSettings() : printerSettings;

            // MSG margins default to on, with a fallback of left 20 and 0 on the other sides, in
            // left, right, top, bottom order.
            if (getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_bool_msg_custom_margins, f, true))
            {
                printerSettings.DefaultPageSettings.Margins = new Margins(
                    getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_int_msg_custom_margins_left, f, 20),
                    getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_int_msg_custom_margins_right, f, 0),
                    getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_int_msg_custom_margins_top, f, 0),
                    getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_int_msg_custom_margins_bottom, f, 0));
            }

            // The settings are passed even when custom margins are off, in which case they keep
            // their default margins.
            return MireTra.Foreign.Email.FAConvertFunctions.toPDF(f.getPath(), sPDFSubPath, printerSettings);
        }

        /// <summary>
        /// Slide Output
        /// </summary>
        public String slidePDFOutput(FAFileType f, String sPDFSubPath)
        {
            // Slides are converted with no settings.
            sPDFSubPath = getCompleteFileName(f, sPDFSubPath);
            sPDFSubPath = makeOverwriteFriendly(sPDFSubPath);

            return MireTra.Foreign.Slides.FAConvertFunctions.toPDF(f.getPath(), sPDFSubPath);
        }

        /// <summary>
        /// Tiff PDF Output
        /// </summary>
        public String tiffPDFOutput(FAFileType f, String sPDFSubPath)
        {
            sPDFSubPath = getCompleteFileName(f, sPDFSubPath);
            sPDFSubPath = makeOverwriteFriendly(sPDFSubPath);

            // The separate-layers flag defaults to true and is passed as the second argument. No
            // settings object is supplied.
            Boolean bIsTiffImage = getVariableOverride(MireTra.Agnostic.Lang.LANG.func_var_bool_print_separate_tiff_layers, f, true);

            return MireTra.Foreign.Images.FAConvertFunctions.layeredImageToPDF(f.getPath(), bIsTiffImage, sPDFSubPath, null);
        }

        /// <summary>
        /// PDF Output
        /// </summary>
        public String pdfPDFOutput(FAFileType f, String sPDFSubPath)
        {
            // PDF input is not converted. The name and collision handling still apply before the
            // copy.
            sPDFSubPath = getCompleteFileName(f, sPDFSubPath);
            sPDFSubPath = makeOverwriteFriendly(sPDFSubPath);

            // The copy's overwrite flag comes from the file-level func_var_bool_overwrite, with a
            // fallback of true. This is separate from getOverwrite, which makeOverwriteFriendly
            // has already applied.
            return f.copyTo(sPDFSubPath, getVariableOverride(MireTra.Agnostic.Lang.LANG.func_var_bool_overwrite, f, true), false);
        }

        /// <summary>
        /// Word/General Output
        /// converts the file, or the formatted data of a batch or bad file, to pdf
        /// returns the generated pdf file name
        /// </summary>
        public String wordPDFOutput(FAFileType f, String sPDFSubPath)
        {
            //thing that makes sure existing files are overwritten
            Boolean bOverwrite = getOverwrite();
            // Unlike the other launchers, this one receives the folder path and builds the file
            // name in each branch. getOverwrite is read once and reused in the regular-file
            // branch.
            if (bOverwrite)
            {
                FAFileFunctions.deleteFile(sPDFSubPath);
            }

            // The batch branch names the PDF after the batch and saves the formatted text to that
            // path before converting. No unique naming is applied, and the converter's returned
            // path replaces the name.
            if (f.isBatchFile() && doFormatBatchFiles())
            {
                //create the pdf file name - overwrite the provided one
                sPDFSubPath = sPDFSubPath + ((FABatchFile)f).getName() + ".pdf";

                //write all the formatted data out to a file to check it
                ((FABatchFile)f).saveFormattedDataString(sPDFSubPath, getOverwrite());

                //then convert it
                using (Stream toSend = ((FABatchFile)f).getFormattedDataASCIIStringAsStream())
                {
                    // The formatted data is handed over as a stream, not a file path. The stream
                    // is disposed when the using block ends.
                    sPDFSubPath = MireTra.Foreign.Word.FAConvertFunctions.toPDF(toSend, sPDFSubPath);
                }
            }
            else if (f.isBadFile())
            {
                //create the pdf file name - overwrite the provided one
                String sTag = ((FABadFile)f).tryToGetBadName();
                // Falls back to the bad file's ID when no name can be recovered, whether the
                // result is null or empty.
                if (String.IsNullOrEmpty(sTag)) { sTag = ((FABadFile)f).getID(); }
                sPDFSubPath = sPDFSubPath + sTag + ".pdf";

                // With formatting on, the formatted data is converted. Otherwise the file's
                // variables are written out as text and converted instead.
                if (doFormatBadFiles())
                {
                    using (Stream toSend = ((FABadFile)f).getFormattedDataASCIIStringAsStream())
                    {
                        sPDFSubPath = MireTra.Foreign.Word.FAConvertFunctions.toPDF(toSend, sPDFSubPath);
                        // Closes the stream before the using block disposes it.
                        toSend.Close();
                    }
                }
                else
                {
                    // Converts the text dump of the bad file's variables.
                    using (Stream toSend = ((FABadFile)f).getVariablesASCIIAsStream())
                    {
                        sPDFSubPath = MireTra.Foreign.Word.FAConvertFunctions.toPDF(toSend, sPDFSubPath);
                    }
                }
            }
            else
            {
                // Regular files get a unique name only when overwrite is off, since any deletion
                // was already handled at the top of the method.
                sPDFSubPath = getCompleteFileName(f, sPDFSubPath);

                if (!bOverwrite)
                {
                    sPDFSubPath = FAFileFunctions.getUniqueName(sPDFSubPath, "");
                }

                // This is the only Word conversion that receives save options, and they are built
                // per file by getWordPDFSavingOptions.
                sPDFSubPath = MireTra.Foreign.Word.FAConvertFunctions.toPDF(f.getPath(), sPDFSubPath, getWordPDFSavingOptions(f));
            }

            // Returns the converter's result in the regular-file branch and in the batch and
            // bad-file conversions.
            return sPDFSubPath;
        }

        #endregion

        #region [Specific PDF format Functions]      

        /// <summary>
        /// Builds the word pdf save options from the variables set for the file
        /// 
        /// Only works for words!
        /// </summary>
        private Aspose.Words.Saving.PdfSaveOptions getWordPDFSavingOptions(FAFileType f)
        {
            // Each option is taken from a per-file override; options that are not set keep the
            // Aspose.Words defaults.
            Aspose.Words.Saving.PdfSaveOptions saveOptions = new Aspose.Words.Saving.PdfSaveOptions();

            //resolution
            int res = getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_int_pixel_per_inch_resolution, f, -1);
            // The fallback here is -1, so downsampling happens only when a value above 1 is found.
            // With the constructor default of 72, images are downsampled to 72 pixels per inch.
            if (res > 1)
            {
                saveOptions.DownsampleOptions.DownsampleImages = true;
                saveOptions.DownsampleOptions.Resolution = res;
            }

            saveOptions.EmbedFullFonts = getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_bool_embed_full_fonts, f, false);

            int iQuality = getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_int_jpeg_quality, f, 85);
            // Values outside 1 to 100 are ignored and leave the library's quality unchanged. For
            // example, 0 or 150 have no effect, while the default of 85 is applied.
            if (iQuality >= 1 && iQuality <= 100)
            {
                saveOptions.JpegQuality = iQuality;
            }

            string sCompliance = getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_string_compliance, f, "Pdf15");
            // The string is turned into the PdfCompliance enum by name. For example, "Pdf15"
            // selects PdfCompliance.Pdf15.
            saveOptions.Compliance = (Aspose.Words.Saving.PdfCompliance)FATypeConversionFunctions.stringValueToEnum(sCompliance, typeof(Aspose.Words.Saving.PdfCompliance));

            //encryption
            if (getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_bool_encrypt, f, false))
            {
                // The passwords are read only when encryption is requested, and both go into
                // RC4_128 encryption details.
                String sOwnerPassword = getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_string_owner_password, f, "");
                String sUserPassword = getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_string_user_password, f, "");

                Aspose.Words.Saving.PdfEncryptionDetails encryptionDetails = new Aspose.Words.Saving.PdfEncryptionDetails(sOwnerPassword, sUserPassword, Aspose.Words.Saving.PdfEncryptionAlgorithm.RC4_128);
                saveOptions.EncryptionDetails = encryptionDetails;
            }

            //text compression
            Aspose.Words.Saving.PdfTextCompression compression = getVariableOverride(MireTra.Agnostic.Lang.LANG.pdf_var_bool_compress_text, f, false) ? Aspose.Words.Saving.PdfTextCompression.Flate : Aspose.Words.Saving.PdfTextCompression.None;
            saveOptions.TextCompression = compression;

            return saveOptions;
        }

        #endregion
        
        #endregion
    }
}
