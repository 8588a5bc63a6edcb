/*
 * Prints each queued file to a Windows printer, choosing a route from the file's extension once
 * batch and bad files have been picked out. Plain text, batch summary sheets and bad-file reports
 * are drawn page by page through PrintDocument events. These handlers share the font, brush,
 * leftover text, page counter and first/last-page flags: each BeginPrint handler resets them and
 * each PrintPage handler carries them from one page to the next. Images are drawn onto one page
 * with optional scaling, while HTML, word-processor, slide, spreadsheet, CAD, PSD, TIFF, email and
 * PDF files are passed to library print calls with a prepared PrinterSettings. HTML,
 * word-processor and PDF jobs can be split into first, middle and last page ranges fed from
 * different paper trays, and every route brackets its work with printingStarting and
 * printingComplete.
 */
using MireTra.Agnostic;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Printing;
using MireTra.Agnostic.Variables;
using MireTra.Native.Files;
using MireTra.Native.Tasks;
using MireTra.Native.Variables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

namespace MireTra.Native.IPOs.Outputs.Printing
{
    //This type of output renders any type of continuous stylesheet text, or combination of both
    //It should be able to render any type of supported file in that way
    public class FAOutput_PrinterCombi : FAOutput_PrinterBase
    {
        /// <summary>
        /// Set at the end of each text or bad-file page and read by TextQueryPageSettings for the
        /// next page. bFirstPage starts true and is set back to true when a document finishes, so
        /// the next file starts again on the first-page tray.
        /// </summary>
        private bool bFirstPage = true;
        private bool bLastPage;
        /// <summary>
        /// Page counter for the current text, bad-file or batch document, passed to
        /// printingSpooling as each page starts and reset to zero when the document ends.
        /// </summary>
        private int lLastPage;
        /// <summary>
        /// Opened by TextBeginPrint and closed on the last text page; BadSheetBeginPrint sets it to
        /// null, so TextPrintPage then draws only from sRemainingTextToPrint.
        /// </summary>
        private StreamReader streamToPrint;
        /// <summary>
        /// Rebuilt from sFontName and iFontSize by setTextPrinterSettings and again at the start of
        /// every text page; batch pages use whatever font the last setTextPrinterSettings call left
        /// here.
        /// </summary>
        private Font printFont;
        private SolidBrush bTextColour = new SolidBrush(System.Drawing.Color.FromKnownColor(KnownColor.Black));
        private string sFontName = "Arial";
        private int iFontSize = 10;
        /// <summary>
        /// Text already read or built but not yet drawn, such as the tail of a wrapped line, a
        /// batch header or a bad-file report. It carries over to the next loop pass or the next
        /// page, and each BeginPrint handler resets it so nothing leaks between documents.
        /// </summary>
        private string sRemainingTextToPrint = "";

        #region Constructors

        /// <summary>
        /// Sets up a new printer output and registers the defaults that per-file variables can
        /// override through getVariableOverride later on. iFileLimit defaults to Int32.MaxValue and
        /// goes to the base class unchanged.
        /// </summary>
        public FAOutput_PrinterCombi(string name, string printerName, FATask t, int iFileLimit = Int32.MaxValue)
            : base(name, printerName, t, iFileLimit)
        {
            // Every name in eFileTypesSupportedPrinting is accepted, so the switch in processFile
            // sees only extensions drawn from that enum.
            populateFileTypesAccepted(FATypeConversionFunctions.getAllEnumNames(typeof(eFileTypesSupportedPrinting)));

            // Adds a match on the batch-file flag being true, joined with OR, so batch files are
            // matched here as well as files picked up by the extension list.
            addFileMatch(new FAVariableMatch(new FAVariable(LANG.func_var_bool_batch_file, "true", FAVariableType.BOOL), FAMatchLogic.EQUALS, FAGroupLogic.OR));

            // Text defaults are Arial at 10 in black; setTextPrinterSettings reads them at print
            // time and passes the colour name to Color.FromName.
            addVariable(new FAVariable(LANG.func_var_string_font_family, "Arial", FAVariableType.STRING));
            addVariable(new FAVariable(LANG.func_var_int_font_size, "10", FAVariableType.INT));
            addVariable(new FAVariable(LANG.func_var_string_font_colour, "black", FAVariableType.STRING));

            addVariable(new FAVariable(LANG.func_var_bool_print_text_ansi, "false", FAVariableType.BOOL));

            addVariable(new FAVariable(LANG.func_var_bool_batch_sheet_print_file_list, true));
            addVariable(new FAVariable(LANG.func_var_bool_batch_sheet_print_file_sizes, true));
            addVariable(new FAVariable(LANG.func_var_bool_batch_sheet_print_file_lengths, true));
            addVariable(new FAVariable(LANG.func_var_bool_batch_sheet_print_start_end_duration_time, true));
            addVariable(new FAVariable(LANG.func_var_string_batch_sheet_header_text, getName() + " " + Languages.getText(LANG.func_noun_batch)));
            addVariable(new FAVariable(LANG.func_var_batch_sheet_first_sheet_only, "true", FAVariableType.BOOL));

            addVariable(new FAVariable(LANG.func_var_print_batch_id, "true", FAVariableType.BOOL));

            addVariable(new FAVariable(LANG.func_var_bool_print_separate_tiff_layers, "true", FAVariableType.BOOL));

            // PDF and CAD defaults are written here; processPDF reads the zero-margin flag, and
            // the HTML custom margins of 20 are read by processHTML.
            addVariable(new FAVariable(LANG.func_var_print_pdf_margin_set_zero, true));
            setVariable(new FAVariable(LANG.pdf_var_bool_html_custom_margins, true));
            setVariable(new FAVariable(LANG.pdf_var_int_html_custom_margins_top, 20));
            setVariable(new FAVariable(LANG.pdf_var_int_html_custom_margins_bottom, 20));
            setVariable(new FAVariable(LANG.pdf_var_int_html_custom_margins_left, 20));
            setVariable(new FAVariable(LANG.pdf_var_int_html_custom_margins_right, 20));
            addVariable(new FAVariable(LANG.func_var_print_pdf_autoresize, false));
            addVariable(new FAVariable(LANG.func_var_print_pdf_center_y, false));
            addVariable(new FAVariable(LANG.func_var_print_pdf_center_x, false));
            addVariable(new FAVariable(LANG.func_var_print_pdf_match_paper_size, false));
            setVariable(new FAVariable(LANG.pdf_var_cad_background_color, "WHITE"));
            setVariable(new FAVariable(LANG.pdf_var_cad_pen_color, "BLACK"));
            setVariable(new FAVariable(LANG.pdf_var_cad_width_pixels, 0));
            setVariable(new FAVariable(LANG.pdf_var_cad_height_pixels, 0));
            // Plain-text margins are held in millimetres; setTextPrinterSettings converts them to
            // printer units.
            setVariable(new FAVariable(LANG.func_var_int_txt_margin_top_mm, 25));
            setVariable(new FAVariable(LANG.func_var_int_txt_margin_bottom_mm, 25));
            setVariable(new FAVariable(LANG.func_var_int_txt_margin_left_mm, 25));
            setVariable(new FAVariable(LANG.func_var_int_txt_margin_right_mm, 25));

            setVariable(new FAVariable(LANG.func_var_string_batch_sheet_source, ""));
            setVariable(new FAVariable(LANG.output_print_pdf_separate_proc, false));

            // The default worksheet of -1 fails the positive-value test in processCells, so by
            // default a whole workbook is printed.
            setVariable(new FAVariable(LANG.func_var_int_print_worksheet, "-1", FAVariableType.INT));

            // Email margins default to 20 on the left and 0 on the other sides; printWholeEmail
            // applies them when the custom-margin flag is true.
            setVariable(new FAVariable(LANG.pdf_var_bool_msg_custom_margins, true));
            setVariable(new FAVariable(LANG.pdf_var_int_msg_custom_margins_left, 20));
            setVariable(new FAVariable(LANG.pdf_var_int_msg_custom_margins_right, 0));
            setVariable(new FAVariable(LANG.pdf_var_int_msg_custom_margins_top, 0));
            setVariable(new FAVariable(LANG.pdf_var_int_msg_custom_margins_bottom, 0));

            // Passes true to setOrderExpected.
            setOrderExpected(true);
        }

        /// <summary>
        /// Rebuilds the output from its saved XML; the variables come from the element through the
        /// base constructor rather than the defaults above.
        /// </summary>
        public FAOutput_PrinterCombi(XElement e) : base(e)
        {

        }
        #endregion

        protected override void processFile(BackgroundWorker worker, DoWorkEventArgs e)
        {
            // Logs the file's extension variable before any routing happens.
            information(LANG.output_printer_file_type_1p, new string[] { getCurrentFile().getVariableByName(LANG.func_var_file_extension).getValue() });

            // Batch files are checked first and get a printed summary sheet instead of their
            // content, so the extension switch never sees them.
            if (getCurrentFile().isBatchFile())
            {
                this.processBatchFile(worker, e);
                return;
            }

            // Bad files print a text report from getFormattedDataString rather than the file
            // itself.
            if (getCurrentFile().isBadFile())
            {
                this.processBadFile(worker, e);
                return;
            }

            //Work out how to print the file
            string sExtension = getCurrentFile().getCurrentFileExtension();

            // Drops a leading dot so, for example, ".pdf" becomes "pdf" and matches the enum name.
            if (sExtension.StartsWith(".")) sExtension = sExtension.Substring(1);

            // The bare extension is converted by name into eFileTypesSupportedPrinting, and the
            // enum value chooses the print route below.
            eFileTypesSupportedPrinting eFileType = (eFileTypesSupportedPrinting)FATypeConversionFunctions.stringValueToEnum(sExtension, typeof(eFileTypesSupportedPrinting));

            switch (eFileType)
            {
                case eFileTypesSupportedPrinting.pdf:
                    this.processPDF(worker, e);
                    break;
                case eFileTypesSupportedPrinting.doc:
                case eFileTypesSupportedPrinting.rtf:
                case eFileTypesSupportedPrinting.docx:
                case eFileTypesSupportedPrinting.odt:
                    this.processWord(worker, e);
                    break;
                case eFileTypesSupportedPrinting.htm:
                case eFileTypesSupportedPrinting.html:
                case eFileTypesSupportedPrinting.xhtml:
                    this.processHTML(worker, e);
                    break;
                case eFileTypesSupportedPrinting.jpg:
                case eFileTypesSupportedPrinting.jpeg:
                case eFileTypesSupportedPrinting.png:
                case eFileTypesSupportedPrinting.gif:
                case eFileTypesSupportedPrinting.bmp:
                    this.processImage(worker, e);
                    break;
                case eFileTypesSupportedPrinting.tif:
                case eFileTypesSupportedPrinting.tiff:
                    this.processTiff(worker, e);
                    break;
                case eFileTypesSupportedPrinting.msg:
                    this.processEmail(worker, e);
                    break;
                case eFileTypesSupportedPrinting.ppt:
                case eFileTypesSupportedPrinting.pptx:
                case eFileTypesSupportedPrinting.odp:
                    this.processSlides(worker, e);
                    break;
                case eFileTypesSupportedPrinting.xls:
                case eFileTypesSupportedPrinting.xlsx:
                case eFileTypesSupportedPrinting.ods:
                    this.processCells(worker, e);
                    break;
                case eFileTypesSupportedPrinting.dwg:
                case eFileTypesSupportedPrinting.dxf:
                    this.processCAD(worker, e);
                    break;
                case eFileTypesSupportedPrinting.psd:
                    this.processPSD(worker, e);
                    break;
                // txt and any enum value not listed above print as plain text through processText.
                case eFileTypesSupportedPrinting.txt:
                default:
                    this.processText(worker, e);
                    break;
            }

        }
        #region Plain Text Printing
        //Handles all plain text printing
        protected void processText(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                // Matches the configured output name, lower-cased, against the installed printers
                // to get the name that is actually used.
                string printerName = FAPrintFunctions.getPrinterName(PrinterSettings.InstalledPrinters, this.getOutput().ToLower());

                PrintDocument pd = setTextPrinterSettings(getCurrentFile(), printerName);

                // StandardPrintController spools the job with no on-screen print-progress dialog.
                pd.PrintController = new StandardPrintController();

                // BeginPrint opens the file stream, each PrintPage draws one page, and
                // QueryPageSettings picks the paper tray before each page.
                pd.BeginPrint += new PrintEventHandler(TextBeginPrint);
                pd.PrintPage += new PrintPageEventHandler(TextPrintPage);
                pd.QueryPageSettings += new QueryPageSettingsEventHandler(TextQueryPageSettings);

                // Marks the start of the job; TextPrintPage calls printingComplete once the last
                // page is drawn.
                printingStarting();

                pd.Print();
            }
            catch
            {
                throw;
            }
        }

        //Advanced printing settings overridden for this type of print
        protected PrintDocument setTextPrinterSettings(FAFileType f, string sPrinterName)
        {
            PrintDocument pd = new PrintDocument();

            //Set up global printer variables
            FAPrinterSettings ps = setPrinterSettings(f, sPrinterName);
            pd.PrinterSettings = ps;
            pd.DocumentName = ps.document_spooler_name;

            // Font family, size and colour are read through getVariableOverride with the file's
            // own values and the output's variables passed in, then stored in fields that the page
            // handlers reuse.
            sFontName = getVariableOverride(LANG.func_var_string_font_family, getCurrentFile(), getVariableByName(LANG.func_var_string_font_family));
            iFontSize = getVariableOverride(LANG.func_var_int_font_size, getCurrentFile(), getVariableByName(LANG.func_var_int_font_size).getValueAsInt());
            string sFontColour = getVariableOverride(LANG.func_var_string_font_colour, getCurrentFile(), getVariableByName(LANG.func_var_string_font_colour));
            // sFontName and iFontSize are stored as well, because TextPrintPage rebuilds printFont
            // from them on every page.
            printFont = new Font(sFontName, iFontSize);
            bTextColour = new SolidBrush(System.Drawing.Color.FromName(sFontColour));

            // The text margins are given in millimetres and converted to the hundredths of an inch
            // that System.Drawing.Printing reads for Margins.
            pd.DefaultPageSettings.Margins.Top = PrinterUnitConvert.Convert(getVariableOverride(LANG.func_var_int_txt_margin_top_mm, getCurrentFile(), 25) * 10, PrinterUnit.TenthsOfAMillimeter, PrinterUnit.Display);
            // For the 25 mm default: 25 * 10 = 250 tenths of a millimetre, which converts to about
            // 98 hundredths of an inch; the same conversion is applied to each of the four sides.
            pd.DefaultPageSettings.Margins.Bottom = PrinterUnitConvert.Convert(getVariableOverride(LANG.func_var_int_txt_margin_bottom_mm, getCurrentFile(), 25) * 10, PrinterUnit.TenthsOfAMillimeter, PrinterUnit.Display);
            pd.DefaultPageSettings.Margins.Left = PrinterUnitConvert.Convert(getVariableOverride(LANG.func_var_int_txt_margin_left_mm, getCurrentFile(), 25) * 10, PrinterUnit.TenthsOfAMillimeter, PrinterUnit.Display);
            pd.DefaultPageSettings.Margins.Right = PrinterUnitConvert.Convert(getVariableOverride(LANG.func_var_int_txt_margin_right_mm, getCurrentFile(), 25) * 10, PrinterUnit.TenthsOfAMillimeter, PrinterUnit.Display);

            return pd;
        }

        //Handles printing of plain text files
        protected void TextBeginPrint(object sender, PrintEventArgs e)
        {
            Encoding textEncoding;

            // When the ANSI flag is on, the file is read as code page 1252; otherwise its encoding
            // is detected, with UTF-8 passed as the fallback.
            if (getVariableOverride(LANG.func_var_bool_print_text_ansi, getCurrentFile(), true))
            {
                textEncoding = Encoding.GetEncoding(1252);
            }
            else
            {
                textEncoding = FAFileFunctions.getFileEncoding(getCurrentFile().getPath(), Encoding.UTF8);
            }

            // Clears leftover text from any earlier document so the first page starts with the
            // file's first line.
            sRemainingTextToPrint = "";

            // The reader stays open across every PrintPage call and is closed only when
            // TextPrintPage finds no more text.
            streamToPrint = new StreamReader(getCurrentFile().getPath(), textEncoding);
        }

        /// <summary>
        /// Runs before each page of a text, bad-file or batch document and chooses its tray from
        /// the flags that the previous page left behind. The first, last or middle tray is looked
        /// up by name and applied only when it differs from the main tray. Nothing changes when
        /// pSources is null.
        /// </summary>
        protected void TextQueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            if (pSources != null)
            {
                if (bFirstPage)
                {
                    string firstPageTray = getVariableOverride(LANG.func_var_string_print_paper_source_first, getCurrentFile(), getVariableByName(LANG.func_var_string_print_paper_source_main));
                    if (firstPageTray != this.sMainPaperTray)
                    {
                        e.PageSettings.PaperSource = FAPrintFunctions.getPaperSource(pSources, firstPageTray, this.sMainPaperTray);
                    }
                }
                else if (bLastPage)
                {
                    string lastPageTray = getVariableOverride(LANG.func_var_string_print_paper_source_last, getCurrentFile(), getVariableByName(LANG.func_var_string_print_paper_source_main));
                    if (lastPageTray != this.sMainPaperTray)
                    {
                        e.PageSettings.PaperSource = FAPrintFunctions.getPaperSource(pSources, lastPageTray, this.sMainPaperTray);
                    }
                }
                else
                {
                    string middlePageTray = getVariableOverride(LANG.func_var_string_print_paper_source_middle, getCurrentFile(), getVariableByName(LANG.func_var_string_print_paper_source_main));
                    if (middlePageTray != this.sMainPaperTray)
                    {
                        e.PageSettings.PaperSource = FAPrintFunctions.getPaperSource(pSources, middlePageTray, this.sMainPaperTray);
                    }
                }
            }
        }

        /// <summary>
        /// Draws one page of text, reading source lines and splitting any that do not fit. Any part
        /// that is not drawn is kept in sRemainingTextToPrint, and e.HasMorePages is set from what
        /// is left over.
        /// </summary>
        protected void TextPrintPage(object sender, PrintPageEventArgs e)
        {
            float fltLinesPerPage = 0;
            int iCountRows = 0;
            string sLine = null;

            // The font is rebuilt each page from the stored name and size, and its height sets the
            // line pitch used below.
            printFont = new Font(sFontName, iFontSize);
            float fltHeight = printFont.GetHeight(e.Graphics);

            // Row cap for the page. With a 1000-unit-high margin area and a 16.1-unit line,
            // Math.Floor(62.1) gives 62 rows. Each source line or fragment counts as one row,
            // however many lines it wraps onto.
            fltLinesPerPage = (int)Math.Floor(e.MarginBounds.Height / fltHeight);

            // Increments the page counter before reporting it, so the first page is reported as 1.
            printingSpooling(lLastPage = lLastPage + 1);

            int charactersOnPage = 0;
            int linesPrinted = 0;

            StringFormat sf = StringFormat.GenericTypographic;
            sf.Trimming = StringTrimming.Word;

            Rectangle rect = e.MarginBounds;

            // Takes leftover text first, then the next line from the stream, and reads nothing
            // when the stream is null. The loop ends at the row cap or when no line is available;
            // sLine stays null only in that last case.
            while ((iCountRows < fltLinesPerPage) && ((sLine = sRemainingTextToPrint.Length > 0 ? sRemainingTextToPrint : streamToPrint != null ? streamToPrint.ReadLine() : null) != null))
            {
                sRemainingTextToPrint = "";

                // MeasureString reports in charactersOnPage how much of the line fits in the space
                // left below rect.Y, which is how a line too long for the page is split.
                SizeF sizeF = e.Graphics.MeasureString(sLine, printFont, rect.Size, sf, out charactersOnPage, out linesPrinted);

                // When less than one line height remains, the whole line is kept for the next page
                // and nothing more is drawn here.
                if (rect.Height < fltHeight)
                {
                    sRemainingTextToPrint = sLine;
                    break;
                }
                else
                {
                    // Splits the line at the last character that fits. For a 500-character line
                    // where 320 fit, characters 320 onward are kept and the first 320 are drawn.
                    if (charactersOnPage < sLine.Length)
                    {
                        sRemainingTextToPrint = sLine.Remove(0, charactersOnPage);
                        sLine = sLine.Substring(0, charactersOnPage > sLine.Length ? sLine.Length : charactersOnPage);
                    }
                    e.Graphics.DrawString(sLine, printFont, bTextColour, rect, sf);

                    // Moves the drawing area down by the measured height of the drawn text, or by
                    // at least one line height for short or empty lines, truncated to whole units.
                    int iTakenLines = sizeF.Height > fltHeight ? (int)sizeF.Height : (int)fltHeight;
                    rect.Height -= iTakenLines;
                    rect.Y += iTakenLines;
                }

                iCountRows++;
            }

            // sLine is non-null whenever the loop stopped for the row cap or the height check, so
            // another page is requested in those cases as well as when leftover text remains.
            if (sLine != null || sRemainingTextToPrint.Length > 0)
            {
                bFirstPage = false;
                // Flags the next page as the last when the reader is at its end or is null, so
                // TextQueryPageSettings can feed it from the last-page tray.
                bLastPage = streamToPrint == null || streamToPrint.EndOfStream;
                e.HasMorePages = true;
            }
            else
            {
                // The document has ended: the counter and tray flags go back to their start values
                // and the reader is closed, so the next file starts clean.
                this.lLastPage = 0;
                bFirstPage = true;
                bLastPage = false;
                if (streamToPrint != null) streamToPrint.Close();
                e.HasMorePages = false;

                printingComplete();
            }
        }

        //Prints a float number of lines of a text to a page - wrapping them if over the width of the page
        protected string printTextToPageWordWrap(PrintPageEventArgs e, string sText, ref float fFromTheTop)
        {
            // Draws sText once, starting fFromTheTop below the top of the margin area. It moves
            // fFromTheTop down by the height used and returns the part of sText that did not fit.
            // Callers keep calling it with the returned text until it comes back empty.
            int charactersOnPage = 0;
            int linesPrinted = 0;

            StringFormat sf = StringFormat.GenericTypographic;
            sf.Trimming = StringTrimming.Word;

            // An offset larger than the margin height is replaced with MarginBounds.Top before the
            // drawing area is worked out.
            if (fFromTheTop > e.MarginBounds.Height)
            {
                fFromTheTop = e.MarginBounds.Top;
            }

            // The drawing area is the margin box with its top moved down by the offset and its
            // height cut by the same amount, so text already drawn on this page is not
            // overwritten.
            Rectangle rect = e.MarginBounds;
            rect.Height -= (int)fFromTheTop;
            rect.Y += (int)fFromTheTop;

            float fltHeight = printFont.GetHeight(e.Graphics);

            SizeF sizeF = e.Graphics.MeasureString(sText, printFont, rect.Size, sf, out charactersOnPage, out linesPrinted);

            e.Graphics.DrawString(sText, printFont, bTextColour, rect, sf);
            // Advances by at least one line height. With a 16-unit line and a string that wraps to
            // three lines, fFromTheTop grows by about 48.
            fFromTheTop += sizeF.Height > fltHeight ? sizeF.Height : fltHeight;

            // Removes exactly the characters MeasureString reported as fitting; an empty result
            // tells the caller this text is done.
            return sText.Remove(0, charactersOnPage);
        }

        #endregion

        #region Batch Sheet Functions
        /// <summary>
        /// Batch-sheet progress across pages: whether the header is fully drawn and whether the
        /// file list is finished. BatchSheetBeginPrint resets both.
        /// </summary>
        private bool bPrintedList = false;
        private bool bPrintedHeader = false;

        /// <summary>
        /// Batch-sheet options read once per sheet in BatchSheetBeginPrint and used on every page
        /// of that sheet.
        /// </summary>
        private bool bPrintTimes;
        private bool bPrintList;
        private bool bPrintSizes;
        private bool bPrintLengths;

        /// <summary>
        /// Image scaling mode, set by setImagePrinterSettings and read by ImagePrintPage; it keeps
        /// its last value between files.
        /// </summary>
        private FAScaling eScale = FAScaling.SCALE_PRESERVE_RATIO;

        /// <summary>
        /// Prints a summary sheet for a batch file using the text font and margins, with its own
        /// tray, the batch ID as the spooler name, and the shared tray handler.
        /// </summary>
        protected void processBatchFile(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                string printerName = FAPrintFunctions.getPrinterName(PrinterSettings.InstalledPrinters, this.getOutput().ToLower());

                PrintDocument pd = setTextPrinterSettings(getCurrentFile(), printerName);

                // A batch-sheet source that is empty or equal to the localised word for default
                // leaves the printer's tray as it is; any other name is looked up among the
                // printer's paper sources, with the printer's default source passed as the
                // fallback.
                string sSourceTray = getVariableOverride(LANG.func_var_string_batch_sheet_source, getCurrentFile(), "");
                if (sSourceTray != "" && sSourceTray.ToLower() != Languages.getTextLower(LANG.func_noun_default))
                    pd.DefaultPageSettings.PaperSource = FAPrintFunctions.getPaperSource(pd.PrinterSettings.PaperSources, sSourceTray, pd.PrinterSettings.DefaultPageSettings.PaperSource);

                pd.PrintController = new StandardPrintController();
                pd.DocumentName = getCurrentFile().getID();

                pd.BeginPrint += new PrintEventHandler(BatchSheetBeginPrint);
                pd.PrintPage += new PrintPageEventHandler(BatchSheetPrintPage);
                // Batch pages share TextQueryPageSettings, so the first/middle/last tray choice
                // uses the same flags as text pages.
                pd.QueryPageSettings += new QueryPageSettingsEventHandler(TextQueryPageSettings);

                printingStarting();

                pd.Print();
            }
            catch
            {
                throw;
            }
        }

        protected void BatchSheetBeginPrint(object sender, PrintEventArgs e)
        {
            ((FABatchFile)getCurrentFile()).setEndBatchVariables();

            // Logs the formatting step for the sheet.
            information(LANG.file_log_formatting_page);

            bPrintList = getVariableOverride(LANG.func_var_bool_batch_sheet_print_file_list, getCurrentFile(), true);
            bPrintSizes = getVariableOverride(LANG.func_var_bool_batch_sheet_print_file_sizes, getCurrentFile(), true);
            bPrintLengths = getVariableOverride(LANG.func_var_bool_batch_sheet_print_file_lengths, getCurrentFile(), true);
            bPrintTimes = getVariableOverride(LANG.func_var_bool_batch_sheet_print_start_end_duration_time, getCurrentFile(), true);

            // Both progress flags start false, so the first page builds and draws the header
            // before any file names.
            bPrintedList = bPrintedHeader = false;

            sRemainingTextToPrint = "";

            // The file list always starts from the first file in the batch.
            iFileListIndex = 0;
        }

        /// <summary>
        /// Index of the next batch file to list; BatchSheetPrintPage stores it when a page fills,
        /// so the next page continues from there.
        /// </summary>
        private int iFileListIndex;

        //Handles the printing of the whole of a batch sheet
        protected void BatchSheetPrintPage(object sender, PrintPageEventArgs e)
        {
            float fltLinesPerPage = 0;
            float y = 0.0F;
            // Starts from the index saved by the previous page, or 0 on the first page.
            int iCountFilesPrinted = iFileListIndex; //Continues the file list from where the previous page stopped

            Rectangle rect = e.MarginBounds;

            rect = e.MarginBounds;
            // Estimated number of lines per page, left unrounded, used only to decide whether to
            // add the truncation marker.
            fltLinesPerPage = rect.Height / this.printFont.GetHeight(e.Graphics);

            printingSpooling(lLastPage = lLastPage + 1);

            // When the first-sheet-only flag is true, the sheet ends after this page whatever is
            // left undrawn.
            bool bFirstPageOnly = getVariableOverride(LANG.func_var_batch_sheet_first_sheet_only, getCurrentFile(), true);

            FABatchFile batch = (FABatchFile)getCurrentFile();
            int iFileCount = batch.getFileCount();

            // The header is built once, the first time sRemainingTextToPrint is empty; on later
            // pages any unfinished part of it is drawn before the file list.
            if (!bPrintedHeader)
            {
                //This is the first print of this sheet, print the header
                //If printing gets too long then printing should continue on the next page
                //The header must appear once and only once
                if (sRemainingTextToPrint == "")
                {
                    // Header text defaults to the localised words for batch and file, joined with
                    // no space, unless a header variable is set.
                    sRemainingTextToPrint = getVariableOverride(LANG.func_var_string_batch_sheet_header_text, getCurrentFile(), Languages.getTextCapitalised(LANG.func_noun_batch) + Languages.getTextCapitalised(LANG.func_noun_file));

                    // Appends the batch ID in brackets, for example "Batch  (1234)", when the ID
                    // flag is on.
                    if (getVariableOverride(LANG.func_var_print_batch_id, getCurrentFile(), true))
                    {
                        sRemainingTextToPrint += "  (" + getCurrentFile().getID() + ")";
                    }

                    if (bPrintTimes)
                    {
                        // Start and end times each combine a date variable with its matching time
                        // variable read through getVariableSafe.
                        DateTime startDateTime = getCurrentFile().getVariableSafe(LANG.func_var_file_creation_date, FAVariableType.DATE).getValueAsDate(getCurrentFile().getVariableSafe(LANG.func_var_file_creation_time, FAVariableType.TIME).getValueAsTime());
                        DateTime endDateTime = getCurrentFile().getVariableSafe(LANG.func_var_batch_end_date, FAVariableType.DATE).getValueAsDate(getCurrentFile().getVariableSafe(LANG.func_var_batch_end_time, FAVariableType.TIME).getValueAsTime());
                        // Elapsed time is stored as whole seconds. For 3725 seconds the header
                        // reads 0 days, 1 hours, 2 minutes, 5 seconds.
                        TimeSpan elapsed = TimeSpan.FromSeconds(getCurrentFile().getVariableSafe(LANG.func_var_batch_time_to_complete, FAVariableType.INT).getValueAsInt());

                        // Each header item ends with "\n\r\n\r", and the truncation check below
                        // counts these pairs as extra lines.
                        sRemainingTextToPrint = string.Format("{0}\n\r\n\r{1}: {2}\n\r\n\r{3}: {4}\n\r\n\r{5}: {6}\n\r\n\r", sRemainingTextToPrint, Languages.getText(LANG.func_noun_started), startDateTime.ToShortDateString() + " " + startDateTime.ToLongTimeString(), Languages.getText(LANG.func_noun_ended), endDateTime.ToShortDateString() + " " + endDateTime.ToLongTimeString(), Languages.getText(LANG.func_noun_elapsed), elapsed.Days + " " + Languages.getText(LANG.func_noun_days) + ", " + elapsed.Hours + " " + Languages.getText(LANG.func_noun_hours) + ", " + elapsed.Minutes + " " + Languages.getText(LANG.func_noun_minutes) + ", " + elapsed.Seconds + " " + Languages.getText(LANG.func_noun_seconds));

                        if (bFirstPageOnly)
                        {
                            // With a 60-line page, 4 counted breaks and 70 files, 74 exceeds 60,
                            // so a truncated marker in upper case is added because only one page
                            // will print.
                            int iAddedLineBreaks = FAFormatter.countInstancesOfStringInString(sRemainingTextToPrint, "\n\r");
                            if ((iFileCount + iAddedLineBreaks) > fltLinesPerPage)
                            {
                                sRemainingTextToPrint += string.Format("--{0}--\n\r\n\r", Languages.getTextUpper(LANG.func_verb_truncated));
                            }
                        }
                    }
                }

                // Draws as much of the header as fits from the top of the page; y then tells the
                // file list where to start.
                sRemainingTextToPrint = printTextToPageWordWrap(e, sRemainingTextToPrint, ref y);

                // The header counts as printed only when none of it is left over; otherwise the
                // next page finishes it.
                bPrintedHeader = (sRemainingTextToPrint.Length == 0);
            }

            //If the header of the list has already been printed then print the lines with the file names
            if (bPrintedHeader && !bPrintedList)
            {
                //It prints as many files as it can fit on the page
                while (bPrintList && (y < e.MarginBounds.Height) && (iCountFilesPrinted < iFileCount))
                {
                    string sString_For_Printing;

                    // An empty leftover means the current file has not been started, so a new
                    // entry is built; otherwise the wrapped tail of the current entry is drawn
                    // first.
                    if (sRemainingTextToPrint.Length == 0)
                    {
                        string size = "";
                        if (bPrintSizes) size = string.Format("{0}: {1}", Languages.getText(LANG.func_noun_bytes), batch.getFileSizeByIndex(iCountFilesPrinted));

                        string length = "";
                        if (bPrintLengths) length = string.Format("{0}: {1}", Languages.getText(LANG.func_noun_pages), batch.getFileLengthByIndex(iCountFilesPrinted));

                        // Each entry reads "name -- Pages: n -- Bytes: m", using the localised
                        // nouns; a part that is switched off leaves its slot empty, as in "name --
                        // -- ".
                        sString_For_Printing = String.Format("{0} -- {1} -- {2}", batch.getFileNameByIndex(iCountFilesPrinted), length, size);
                    }
                    else sString_For_Printing = sRemainingTextToPrint;

                    // Draws the entry below the previous one and keeps any part that did not fit
                    // so it can continue lower down or on the next page.
                    sRemainingTextToPrint = printTextToPageWordWrap(e, sString_For_Printing, ref y);

                    // The index moves on only once an entry is fully drawn, so a wrapped entry is
                    // never skipped or repeated.
                    if (sRemainingTextToPrint.Length == 0) iCountFilesPrinted++;
                }

                // The list is finished when listing is off or every file has been drawn.
                if (!bPrintList || iCountFilesPrinted >= iFileCount) bPrintedList = true;
            }

            //If it is still printing, print some more
            if (bFirstPageOnly || bPrintedHeader && bPrintedList)
            {
                // Resets the page counter for the next document before reporting that the sheet is
                // complete.
                this.lLastPage = 0;
                e.HasMorePages = false;

                printingComplete();
            }
            else
            {
                //Stays on the next page til the list is printed
                e.HasMorePages = true;
                // Saves where the list stopped so the next page picks up at the same file.
                iFileListIndex = iCountFilesPrinted;
            }
        }

        #endregion
        #region Bad File Printing
        /// <summary>
        /// Prints a bad-file report using the text settings. It reuses TextPrintPage, whose reader
        /// is null here, so only the prepared report text is drawn and wrapped.
        /// </summary>
        protected void processBadFile(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                string printerName = FAPrintFunctions.getPrinterName(PrinterSettings.InstalledPrinters, this.getOutput().ToLower());

                PrintDocument pd = setTextPrinterSettings(getCurrentFile(), printerName);

                pd.PrintController = new StandardPrintController();
                pd.DocumentName = getCurrentFile().getID();

                pd.BeginPrint += new PrintEventHandler(BadSheetBeginPrint);
                pd.PrintPage += new PrintPageEventHandler(TextPrintPage);
                pd.QueryPageSettings += new QueryPageSettingsEventHandler(TextQueryPageSettings);

                printingStarting();

                pd.Print();
            }
            catch
            {
                throw;
            }
        }

        protected void BadSheetBeginPrint(object sender, PrintEventArgs e)
        {
            information(LANG.file_log_formatting_page);

            // Loads the whole report into the leftover-text field, which TextPrintPage takes
            // before it tries the null stream.
            sRemainingTextToPrint = ((FABadFile)getCurrentFile()).getFormattedDataString();

            iFileListIndex = 0;

            // Clears the reader so TextPrintPage neither reads nor closes a stream from an earlier
            // file.
            streamToPrint = null;
        }
        #endregion
        #region Image Printing

        /// <summary>
        /// Prints one image file on one page, with orientation chosen per page and scaling from
        /// eScale.
        /// </summary>
        protected void processImage(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                string printerName = FAPrintFunctions.getPrinterName(PrinterSettings.InstalledPrinters, this.getOutput().ToLower());

                PrintDocument pd = setImagePrinterSettings(getCurrentFile(), printerName);

                pd.PrintController = new StandardPrintController();

                pd.BeginPrint += new PrintEventHandler(ImageBeginPrint);
                pd.PrintPage += new PrintPageEventHandler(ImagePrintPage);
                // QueryPageSettings sets the orientation before the page is laid out, so
                // MarginBounds in ImagePrintPage reflects the chosen orientation.
                pd.QueryPageSettings += new QueryPageSettingsEventHandler(ImageQueryPageSettings);

                printingStarting();

                pd.Print();
            }
            catch
            {
                throw;
            }
        }

        //Advanced printing settings overridden for this type of print
        protected PrintDocument setImagePrinterSettings(FAFileType f, string sPrinterName)
        {
            // Builds the PrintDocument from the shared printer settings and stores the scaling
            // mode, read through getVariableOverride, in eScale for ImagePrintPage.
            PrintDocument pd = new PrintDocument();

            //Set up global printer variables
            FAPrinterSettings ps = setPrinterSettings(f, sPrinterName);
            pd.PrinterSettings = ps;
            pd.DocumentName = ps.document_spooler_name;

            //Set up Image related printer settings
            eScale = (FAScaling)getVariableOverride(LANG.func_var_enum_scale, getCurrentFile(), (Enum)getVariableByName(LANG.func_var_enum_scale).getValueAsScale());

            return pd;
        }

        protected void ImageBeginPrint(object sender, PrintEventArgs e)
        {
        }

        /// <summary>
        /// With orientation set to AUTO, the page is landscape only when the image is wider than it
        /// is tall; a square image prints in portrait.
        /// </summary>
        private void ImageQueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            FAOrientation fao_orientation = (FAOrientation)getVariableOverride(LANG.func_var_enum_orientation, getCurrentFile(), (Enum)FAOrientation.AUTO);

            if (fao_orientation == FAOrientation.FORCE_LANDSCAPE) e.PageSettings.Landscape = true;
            else if (fao_orientation == FAOrientation.FORCE_PORTRAIT) e.PageSettings.Landscape = false;
            else
            {
                // Opens the image only to read its size, and the using block releases it straight
                // away.
                using (Image image = Image.FromFile(getCurrentFile().getPath()))
                {
                    e.PageSettings.Landscape = image.Size.Width > image.Size.Height;
                }
            }
        }

        protected void ImagePrintPage(object sender, PrintPageEventArgs e)
        {
            // Images always spool as a single page.
            printingSpooling(1);

            // Reopens the image for drawing and releases it when the page is done.
            using (Image image = Image.FromFile(getCurrentFile().getPath()))
            {
                //Set Page Orientation
                FAOrientation fao_orientation = (FAOrientation)getVariableOverride(LANG.func_var_enum_orientation, getCurrentFile(), (Enum)FAOrientation.AUTO);

                switch (fao_orientation)
                {
                    case FAOrientation.FORCE_LANDSCAPE:
                        e.PageSettings.Landscape = true;
                        break;
                    case FAOrientation.FORCE_PORTRAIT:
                        e.PageSettings.Landscape = false;
                        break;
                    default:
                    case FAOrientation.AUTO:
                        if (image.Size.Width > image.Size.Height)
                        {
                            e.PageSettings.Landscape = true;
                        }
                        else
                        {
                            e.PageSettings.Landscape = false;
                        }
                        break;
                }

                // SCALE_NONE draws at the image's own size from the left edge of the page at the
                // top margin, so a large image can run off the page.
                if (eScale == FAScaling.SCALE_NONE)
                {
                    //Just prints the image without resizing
                    e.Graphics.DrawImageUnscaled(image, new Point(0, e.MarginBounds.Top));

                }
                else if (eScale == FAScaling.SCALE_STRETCH)
                {
                    // SCALE_STRETCH fills the full margin width and height from the left edge of
                    // the page, which can distort the aspect ratio.
                    e.Graphics.DrawImage(image, new Rectangle(0, e.MarginBounds.Top, e.MarginBounds.Width, e.MarginBounds.Height));
                }
                else if (eScale == FAScaling.SCALE_PRESERVE_RATIO)
                {
                    // Fits the image inside the margin area less twice the hard margins on each
                    // axis, keeping its aspect ratio.
                    int c_img_w = image.Width;
                    int c_img_h = image.Height;
                    float img_resize_ratio = 1.0F;
                    // Example: with a 650 x 900 margin area and hard margins of 20 and 15, the
                    // available area is 610 wide and 870 high.
                    int available_area_height_pt = e.MarginBounds.Height - (int)(e.PageSettings.HardMarginY * 2.0F);
                    int available_area_width_pt = e.MarginBounds.Width - (int)(e.PageSettings.HardMarginX * 2.0F);

                    // Landscape images are fitted to the width first. A 3000 x 2000 image in 610 x
                    // 870 uses a ratio of 0.2033, giving 610 x 406; this is under 870 high, so no
                    // second pass runs.
                    if (c_img_w > c_img_h)
                    {
                        img_resize_ratio = (float)available_area_width_pt / (float)c_img_w;
                        c_img_h = (int)(c_img_h * img_resize_ratio);
                        c_img_w = available_area_width_pt;

                        if (c_img_h > available_area_height_pt)
                        {
                            img_resize_ratio = (float)available_area_height_pt / (float)c_img_h;
                            c_img_h = available_area_height_pt;
                            c_img_w = (int)(c_img_w * img_resize_ratio);
                        }
                    }
                    else
                    {
                        // Portrait and square images are fitted to the height first. A 1000 x 2000
                        // image uses 870 / 2000 = 0.435, giving 435 x 870, which is within 610
                        // wide. A second pass shrinks the width only if the first pass overflows.
                        img_resize_ratio = (float)available_area_height_pt / (float)c_img_h;
                        c_img_h = available_area_height_pt;
                        c_img_w = (int)(c_img_w * img_resize_ratio);

                        if (c_img_w > available_area_width_pt)
                        {
                            img_resize_ratio = (float)available_area_width_pt / (float)c_img_w;
                            c_img_w = available_area_width_pt;
                            c_img_h = (int)(c_img_h * img_resize_ratio);
                        }
                    }

                    // Drawn from the left page edge at the top margin, at the fitted size.
                    Rectangle drawRect = new Rectangle(0, e.MarginBounds.Top, c_img_w, c_img_h);
                    e.Graphics.DrawImage(image, drawRect);
                }
            }

            // An image job always ends after this one page.
            e.HasMorePages = false;
            printingComplete();
        }
        #endregion
        #region HTML Printing
        /// <summary>
        /// Prints an HTML file through the HTML library, with optional landscape, custom margins
        /// and per-range paper trays.
        /// </summary>
        protected void processHTML(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                string printerName = FAPrintFunctions.getPrinterName(PrinterSettings.InstalledPrinters, this.getOutput().ToLower());
                // Stores the resolved printer name so that later getOutput calls return the
                // installed printer's name.
                setOutput(printerName);

                printingStarting();

                PrintDocument pd = new PrintDocument();

                pd.PrinterSettings = setPrinterSettings(getCurrentFile(), getOutput());

                // Landscape is forced when the HTML landscape flag is true, and true is passed as
                // the default.
                if (getVariableOverride(LANG.pdf_var_bool_html_landscape, getCurrentFile(), true))
                {
                    pd.PrinterSettings.DefaultPageSettings.Landscape = true;
                }

                // Custom margins default to 20 on each side and are given to Margins in left,
                // right, top, bottom order.
                if (getVariableOverride(LANG.pdf_var_bool_html_custom_margins, getCurrentFile(), true))
                {
                    pd.PrinterSettings.DefaultPageSettings.Margins = new Margins(
                        getVariableOverride(LANG.pdf_var_int_html_custom_margins_left, getCurrentFile(), 20),
                        getVariableOverride(LANG.pdf_var_int_html_custom_margins_right, getCurrentFile(), 20),
                        getVariableOverride(LANG.pdf_var_int_html_custom_margins_top, getCurrentFile(), 20),
                        getVariableOverride(LANG.pdf_var_int_html_custom_margins_bottom, getCurrentFile(), 20)
                        );
                }

                // The file's page count drives the range split; a count of 1 or less always prints
                // in one call.
                int iTrayChanges = getCurrentFile().getVariableByName(LANG.func_var_file_page_count).getValueAsInt();

                bool bSimplex = FAPrintFunctions.isSimplex(pd.PrinterSettings.Duplex);

                FAVariable fOutputTray = getVariableByName(LANG.func_var_string_print_paper_source_main);
                FAFileType fBatch = this.getCurrentFile();

                string sFirstPageTray = getVariableOverride(LANG.func_var_string_print_paper_source_first, fBatch, fOutputTray);
                string sMiddlePageTray = getVariableOverride(LANG.func_var_string_print_paper_source_middle, fBatch, fOutputTray);
                string sLastPageTray = getVariableOverride(LANG.func_var_string_print_paper_source_last, fBatch, fOutputTray);

                // The job is split only when pSources is not null, there is more than one page,
                // and the first, middle and last tray names are not all the same.
                if (pSources != null && iTrayChanges > 1)
                {
                    if (!sFirstPageTray.Equals(sMiddlePageTray) || !sMiddlePageTray.Equals(sLastPageTray))
                    {
                        //Print the first sheet
                        PaperSource paperSource = FAPrintFunctions.getPaperSource(pSources, sFirstPageTray, this.sMainPaperTray);

                        if (paperSource == null)
                        {
                            throw new FAError_PrintTrayError(sFirstPageTray, sMainPaperTray);
                        }

                        pd.PrinterSettings.DefaultPageSettings.PaperSource = paperSource;
                        pd.PrinterSettings.FromPage = 1;
                        // The first range is one sheet: page 1 in simplex, pages 1 and 2 when
                        // printing both sides.
                        pd.PrinterSettings.ToPage = bSimplex ? 1 : 2;

                        information(LANG.file_log_print_first_page_1p, new string[] { sFirstPageTray });
                        getCurrentFile().information(LANG.file_log_print_first_page_1p, new string[] { sFirstPageTray });
                        this.printHTML(getCurrentFile(), pd.PrinterSettings);
                        pd.PrinterSettings = FAPrintFunctions.advanceFromPageToToPage(pd.PrinterSettings, iTrayChanges);

                        //Print the middle sheets
                        if ((bSimplex && iTrayChanges > 2) || (!bSimplex && iTrayChanges > 3))
                        {
                            // Middle pages run from the second sheet up to the page before the
                            // last sheet. For duplex with 8 pages this is 3 to 6 (even count,
                            // minus 2); for duplex with 7 pages it is 3 to 6 (odd count, minus 1);
                            // for simplex with 5 pages it is 2 to 4.
                            pd.PrinterSettings.FromPage = bSimplex ? 2 : 3;
                            pd.PrinterSettings.ToPage = (bSimplex || ((iTrayChanges % 2) != 0)) ? (iTrayChanges - 1) : (iTrayChanges - 2);

                            paperSource = FAPrintFunctions.getPaperSource(pSources, sMiddlePageTray, this.sMainPaperTray);
                            if (paperSource == null)
                            {
                                throw new FAError_PrintTrayError(sMiddlePageTray, sMainPaperTray);
                            }

                            pd.PrinterSettings.DefaultPageSettings.PaperSource = paperSource;

                            information(LANG.file_log_print_middle_pages_1p, new string[] { sMiddlePageTray });
                            getCurrentFile().information(LANG.file_log_print_middle_pages_1p, new string[] { sMiddlePageTray });
                            this.printHTML(getCurrentFile(), pd.PrinterSettings);

                            pd.PrinterSettings = FAPrintFunctions.advanceFromPageToToPage(pd.PrinterSettings, iTrayChanges);
                        }

                        //Print the last sheet
                        paperSource = FAPrintFunctions.getPaperSource(pSources, sLastPageTray, this.sMainPaperTray);
                        if (paperSource == null)
                        {
                            throw new FAError_PrintTrayError(sLastPageTray, sMainPaperTray);
                        }

                        pd.PrinterSettings.DefaultPageSettings.PaperSource = paperSource;

                        information(LANG.file_log_print_last_pages_1p, new string[] { sLastPageTray });
                        getCurrentFile().information(LANG.file_log_print_last_pages_1p, new string[] { sLastPageTray });
                        printHTML(getCurrentFile(), pd.PrinterSettings);

                        pd.PrinterSettings = FAPrintFunctions.advanceFromPageToToPage(pd.PrinterSettings, iTrayChanges);

                        printingComplete();

                        return;
                    }
                }

                // A single call prints everything when no tray split is needed.
                printHTML(getCurrentFile(), pd.PrinterSettings);

                printingComplete();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Sends the file path and settings to the HTML library's print call.
        /// </summary>
        private void printHTML(FAFileType f, PrinterSettings ps)
        {
            MireTra.Foreign.HTML.FAPrintFunctions.print(f.getPath(), ps);
        }
        #endregion
        #region Word Printing
        /// <summary>
        /// Prints word-processor files through the word library, splitting page ranges across trays
        /// as processHTML does.
        /// </summary>
        protected void processWord(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                string printerName = FAPrintFunctions.getPrinterName(PrinterSettings.InstalledPrinters, this.getOutput().ToLower());
                setOutput(printerName);

                printingStarting();

                PrintDocument pd = new PrintDocument();

                pd.PrinterSettings = setPrinterSettings(getCurrentFile(), getOutput());

                int iPageCount = getCurrentFile().getVariableByName(LANG.func_var_file_page_count).getValueAsInt();

                bool bSimplex = FAPrintFunctions.isSimplex(pd.PrinterSettings.Duplex);

                FAVariable fOutputTray = getVariableByName(LANG.func_var_string_print_paper_source_main);
                FAFileType fBatch = this.getCurrentFile();

                string sFirstPageTray = getVariableOverride(LANG.func_var_string_print_paper_source_first, fBatch, fOutputTray);
                string sMiddlePageTray = getVariableOverride(LANG.func_var_string_print_paper_source_middle, fBatch, fOutputTray);
                string sLastPageTray = getVariableOverride(LANG.func_var_string_print_paper_source_last, fBatch, fOutputTray);
                bool bFixPageSizingIssues = getVariableOverride(LANG.func_var_bool_aspose_word_fix, fBatch, false);

                // The split needs pSources, more than one page, and tray names that are not all
                // the same; otherwise one call prints the whole document.
                if (pSources != null && iPageCount > 1)
                {
                    if (!sFirstPageTray.Equals(sMiddlePageTray) || !sMiddlePageTray.Equals(sLastPageTray))
                    {
                        //Print the first sheet
                        pd.PrinterSettings.DefaultPageSettings.PaperSource = FAPrintFunctions.getPaperSource(pSources, sFirstPageTray, this.sMainPaperTray);
                        pd.PrinterSettings.FromPage = 1;
                        pd.PrinterSettings.ToPage = bSimplex ? 1 : 2;

                        information(LANG.file_log_print_first_page_1p, new string[] { sFirstPageTray });
                        getCurrentFile().information(LANG.file_log_print_first_page_1p, new string[] { sFirstPageTray });
                        this.printWord(getCurrentFile(), pd.PrinterSettings);
                        pd.PrinterSettings = FAPrintFunctions.advanceFromPageToToPage(pd.PrinterSettings, iPageCount);

                        //Print the middle sheets
                        if ((bSimplex && iPageCount > 2) || (!bSimplex && iPageCount > 3))
                        {
                            pd.PrinterSettings.FromPage = bSimplex ? 2 : 3;
                            // The middle range follows the same sheet arithmetic as processHTML,
                            // for example 2 to 4 for a 5-page simplex job.
                            pd.PrinterSettings.ToPage = bSimplex || ((iPageCount % 2) != 0) ? (iPageCount - 1) : (iPageCount - 2);
                            pd.PrinterSettings.DefaultPageSettings.PaperSource = FAPrintFunctions.getPaperSource(pSources, sMiddlePageTray, this.sMainPaperTray);

                            information(LANG.file_log_print_middle_pages_1p, new string[] { sMiddlePageTray });
                            getCurrentFile().information(LANG.file_log_print_middle_pages_1p, new string[] { sMiddlePageTray });
                            this.printWord(getCurrentFile(), pd.PrinterSettings);

                            pd.PrinterSettings = FAPrintFunctions.advanceFromPageToToPage(pd.PrinterSettings, iPageCount);
                        }

                        //Print the last sheet
                        pd.PrinterSettings.DefaultPageSettings.PaperSource = FAPrintFunctions.getPaperSource(pSources, sLastPageTray, this.sMainPaperTray);

                        information(LANG.file_log_print_last_pages_1p, new string[] { sLastPageTray });
                        getCurrentFile().information(LANG.file_log_print_last_pages_1p, new string[] { sLastPageTray });
                        printWord(getCurrentFile(), pd.PrinterSettings);

                        pd.PrinterSettings = FAPrintFunctions.advanceFromPageToToPage(pd.PrinterSettings, iPageCount);

                        printingComplete();

                        return;
                    }
                }

                printWord(getCurrentFile(), pd.PrinterSettings);

                printingComplete();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Sends the file path and settings to the word library's print call.
        /// </summary>
        private void printWord(FAFileType f, PrinterSettings ps)
        {
            MireTra.Foreign.Word.FAPrintFunctions.print(f.getPath(), ps);
        }
        #endregion
        #region Slides Printing
        /// <summary>
        /// Prints slide decks in one call with the resolved printer and the shared settings; no
        /// tray split is applied.
        /// </summary>
        protected void processSlides(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                string printerName = FAPrintFunctions.getPrinterName(PrinterSettings.InstalledPrinters, this.getOutput().ToLower());

                this.setOutput(printerName);

                printingStarting();

                this.printSlides(this.getCurrentFile(), setPrinterSettings(this.getCurrentFile(), getOutput()));

                this.printingComplete();
            }
            catch
            {
                throw;
            }
        }

        private void printSlides(FAFileType f, PrinterSettings ps)
        {
            printingSpooling();

            // The file is turned into a string by FAFileType's explicit string conversion before
            // it is handed to the slides library.
            MireTra.Foreign.Slides.FAPrintFunctions.print((string)((FAFileType)f), ps);
        }
        #endregion
        #region CAD Image Printing
        /// <summary>
        /// Prints CAD drawings in one call through the images library.
        /// </summary>
        protected void processCAD(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                string printerName = FAPrintFunctions.getPrinterName(PrinterSettings.InstalledPrinters, this.getOutput().ToLower());

                this.setOutput(printerName);

                printingStarting();

                this.printCAD(this.getCurrentFile(), setPrinterSettings(this.getCurrentFile(), this.getOutput()));

                this.printingComplete();
            }
            catch
            {
                throw;
            }
        }

        private void printCAD(FAFileType f, PrinterSettings ps)
        {
            printingSpooling();

            // The file is passed through the same explicit string conversion used for slides.
            MireTra.Foreign.Images.FAPrintFunctions.printCadImage((string)(FAFileType)f, ps);
        }
        #endregion
        #region PSD Printing
        /// <summary>
        /// Prints PSD images in one call through the images library.
        /// </summary>
        protected void processPSD(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                string printerName = FAPrintFunctions.getPrinterName(PrinterSettings.InstalledPrinters, this.getOutput().ToLower());

                this.setOutput(printerName);

                printingStarting();

                this.printPSD(this.getCurrentFile(), setPrinterSettings(this.getCurrentFile(), this.getOutput()));

                this.printingComplete();
            }
            catch
            {
                throw;
            }
        }

        private void printPSD(FAFileType f, PrinterSettings ps)
        {
            printingSpooling();

            MireTra.Foreign.Images.FAPrintFunctions.printPsdImage((string)(FAFileType)f, ps);
        }
        #endregion
        #region Spreadsheet Printing
        /// <summary>
        /// Prints spreadsheets, either the whole workbook or only chosen worksheet numbers.
        /// </summary>
        protected void processCells(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                string printerName = FAPrintFunctions.getPrinterName(PrinterSettings.InstalledPrinters, this.getOutput().ToLower());

                this.setOutput(printerName);

                printingStarting();

                FAPrinterSettings ps = setPrinterSettings(getCurrentFile(), getOutput());

                int iPageCount = getCurrentFile().getVariableByName(LANG.func_var_file_page_count).getValueAsInt();

                FAVariable[] vSheetsToPrint = new FAVariable[0];
                // Worksheet numbers are read from the file's variables when it has any; otherwise
                // the output's own are used. All values with that name are collected, so several
                // sheets can be listed.
                if (getCurrentFile().hasVariable(LANG.func_var_int_print_worksheet)) vSheetsToPrint = getCurrentFile().getAllVariablesWithName(LANG.func_var_int_print_worksheet);
                else if (hasVariable(LANG.func_var_int_print_worksheet)) vSheetsToPrint = getAllVariablesWithName(LANG.func_var_int_print_worksheet);

                List<int> lSheetsToPrint = new List<int>();

                foreach (var v in vSheetsToPrint)
                {
                    // Keeps only non-empty positive numbers. Values "3", "-1" and "1" become [3,
                    // 1], and duplicates are kept.
                    if (v != null && v.getValue() != "" && v.getValueAsInt() > 0) lSheetsToPrint.Add(v.getValueAsInt());
                }

                // Sorted ascending, so the example above prints sheets 1 and 3 in that order.
                lSheetsToPrint.Sort();

                // An empty list, as with the -1 default, prints the whole workbook.
                if (lSheetsToPrint.Count > 0) printCells(getCurrentFile(), ps, lSheetsToPrint.ToArray());
                else printCells(getCurrentFile(), ps);

                printingComplete();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Prints the whole workbook.
        /// </summary>
        private void printCells(FAFileType f, PrinterSettings ps)
        {
            printingSpooling();

            MireTra.Foreign.Cells.FAPrintFunctions.print(f.getPath(), ps);
        }

        /// <summary>
        /// Prints only the listed worksheet numbers.
        /// </summary>
        private void printCells(FAFileType f, PrinterSettings ps, int[] iSheetsToPrint)
        {
            printingSpooling();

            MireTra.Foreign.Cells.FAPrintFunctions.print(f.getPath(), ps, iSheetsToPrint);
        }
        #endregion
        #region TIFF Printing
        /// <summary>
        /// Prints TIFF files, either one frame per page or all frames through a single call.
        /// </summary>
        protected void processTiff(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                string printerName = FAPrintFunctions.getPrinterName(PrinterSettings.InstalledPrinters, this.getOutput().ToLower());

                this.setOutput(printerName);

                printingStarting();

                FAPrinterSettings ps = setPrinterSettings(this.getCurrentFile(), this.getOutput());
                // Page-size matching is switched off for TIFF output before the settings are
                // handed on.
                ps.pdf_match_page_size = false;

                // The per-frame flag defaults to true, as set in the constructor.
                bool bFramePerPage = getVariableOverride(LANG.func_var_bool_print_separate_tiff_layers, getCurrentFile(), true);

                this.printTiff(this.getCurrentFile(), ps, bFramePerPage);

                this.printingComplete();
            }
            catch
            {
                throw;
            }
        }

        private void printTiff(FAFileType f, FAPrinterSettings ps, bool bFramePerPage)
        {
            printingSpooling();

            // Chooses between the images library's per-frame and all-frames TIFF calls.
            if (bFramePerPage) MireTra.Foreign.Images.FAPrintFunctions.printTiffFramePerPage(f.getPath(), ps);
            else MireTra.Foreign.Images.FAPrintFunctions.printTiffAllFrames(f.getPath(), ps);
        }
        #endregion
        #region Email Printing
        /// <summary>
        /// Prints email files in one call through the email library with adjusted scaling and
        /// margins.
        /// </summary>
        protected void processEmail(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                string printerName = FAPrintFunctions.getPrinterName(PrinterSettings.InstalledPrinters, this.getOutput().ToLower());

                this.setOutput(printerName);

                printingStarting();

                this.printWholeEmail(this.getCurrentFile(), setPrinterSettings(this.getCurrentFile(), this.getOutput()));

                this.printingComplete();
            }
            catch
            {
                throw;
            }
        }

        private void printWholeEmail(FAFileType f, FAPrinterSettings ps)
        {
            printingSpooling();

            // Emails always auto-scale, and page-size matching is off.
            ps.pdf_autoscale = true;
            ps.pdf_match_page_size = false;

            // The default custom margins are 20 on the left and 0 elsewhere, in left, right, top,
            // bottom order.
            if (getVariableOverride(LANG.pdf_var_bool_msg_custom_margins, getCurrentFile(), true))
            {
                ps.DefaultPageSettings.Margins = new Margins(
                    getVariableOverride(LANG.pdf_var_int_msg_custom_margins_left, getCurrentFile(), 20),
                    getVariableOverride(LANG.pdf_var_int_msg_custom_margins_right, getCurrentFile(), 0),
                    getVariableOverride(LANG.pdf_var_int_msg_custom_margins_top, getCurrentFile(), 0),
                    getVariableOverride(LANG.pdf_var_int_msg_custom_margins_bottom, getCurrentFile(), 0)
                    );
            }

            MireTra.Foreign.Email.FAPrintFunctions.print((string)(FAFileType)f, ps);
        }
        #endregion
        #region PDF Printing
        /// <summary>
        /// Prints a PDF, optionally with zero margins and with separate trays for the first, middle
        /// and last pages.
        /// </summary>
        protected void processPDF(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                string sPrinterName = FAPrintFunctions.getPrinterName(PrinterSettings.InstalledPrinters, this.getOutput().ToLower());
                this.setOutput(sPrinterName);

                trivial(LANG.output_printer_name_1p, new string[] { getOutput() });

                printingStarting();

                FAPrinterSettings ps = setPrinterSettings(getCurrentFile(), getOutput());

                // Zero margins are applied when the flag is true, which is also the default passed
                // here.
                if (getVariableOverride(LANG.func_var_print_pdf_margin_set_zero, getCurrentFile(), true))
                {
                    ps.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                }

                int iPageCount = getCurrentFile().getVariableByName(LANG.func_var_file_page_count).getValueAsInt();
                bool bSimplex = FAPrintFunctions.isSimplex(ps.Duplex);

                string sFirstPageTray = getVariableOverride(LANG.func_var_string_print_paper_source_first, getCurrentFile(), getVariableByName(LANG.func_var_string_print_paper_source_main));
                string sMiddlePageTray = getVariableOverride(LANG.func_var_string_print_paper_source_middle, getCurrentFile(), getVariableByName(LANG.func_var_string_print_paper_source_main));
                string sLastPageTray = getVariableOverride(LANG.func_var_string_print_paper_source_last, getCurrentFile(), getVariableByName(LANG.func_var_string_print_paper_source_main));

                PaperSource paperSource = null;

                // Besides pSources and a page count over 1, PDF tray splitting also needs a
                // non-empty main tray name.
                if (this.sMainPaperTray != "" && pSources != null && iPageCount > 1)
                {
                    if (!sFirstPageTray.Equals(sMiddlePageTray) || !sMiddlePageTray.Equals(sLastPageTray))
                    {
                        //Print the first sheet
                        paperSource = FAPrintFunctions.getPaperSource(pSources, sFirstPageTray, this.sMainPaperTray);

                        if (paperSource == null)
                        {
                            throw new FAError_PrintTrayError(sFirstPageTray, sMainPaperTray);
                        }

                        // The first range is page 1 for simplex, or pages 1 and 2 for duplex, fed
                        // from the first-page tray.
                        printPartialPDFFromSource(ps, 1, bSimplex ? 1 : 2, paperSource);

                        information(LANG.file_log_print_first_page_1p, new string[] { sFirstPageTray });
                        getCurrentFile().information(LANG.file_log_print_first_page_1p, new string[] { sFirstPageTray });

                        ps = FAPrintFunctions.advanceFromPageToToPage(ps, iPageCount);

                        //Print the middle sheets
                        if ((bSimplex && iPageCount > 2) || (!bSimplex && iPageCount > 3))
                        {
                            paperSource = FAPrintFunctions.getPaperSource(pSources, sMiddlePageTray, this.sMainPaperTray);

                            if (paperSource == null)
                            {
                                throw new FAError_PrintTrayError(sMiddlePageTray, sMainPaperTray);
                            }

                            // The middle range uses the same sheet arithmetic as the other
                            // formats, for example 3 to 6 for an 8-page duplex job.
                            printPartialPDFFromSource(ps, bSimplex ? 2 : 3, bSimplex || ((iPageCount % 2) != 0) ? (iPageCount - 1) : (iPageCount - 2), paperSource);

                            information(LANG.file_log_print_middle_pages_1p, new string[] { sMiddlePageTray });
                            getCurrentFile().information(LANG.file_log_print_middle_pages_1p, new string[] { sMiddlePageTray });

                            ps = FAPrintFunctions.advanceFromPageToToPage(ps, iPageCount);
                        }

                        //Print the last sheet
                        paperSource = FAPrintFunctions.getPaperSource(pSources, sLastPageTray, this.sMainPaperTray);

                        if (paperSource == null)
                        {
                            throw new FAError_PrintTrayError(sLastPageTray, sMainPaperTray);
                        }

                        printPartialPDFFromSource(ps, ps.FromPage, ps.ToPage, paperSource);

                        information(LANG.file_log_print_last_pages_1p, new string[] { sLastPageTray });
                        getCurrentFile().information(LANG.file_log_print_last_pages_1p, new string[] { sLastPageTray });

                        ps = FAPrintFunctions.advanceFromPageToToPage(ps, iPageCount);

                        paperSource = FAPrintFunctions.getPaperSource(pSources, sLastPageTray, this.sMainPaperTray);
                        if (paperSource == null)
                        {
                            throw new FAError_PrintTrayError(sLastPageTray, sMainPaperTray);
                        }
                        ps.DefaultPageSettings.PaperSource = paperSource;

                        printPDF(getCurrentFile(), ps);

                        printingComplete();

                        return;
                    }
                }

                //Print all the sheets with the same tray
                printPDF(getCurrentFile(), ps);

                printingComplete();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the tray and page range on the shared settings object and prints it; later calls
        /// see these values until they overwrite them.
        /// </summary>
        private void printPartialPDFFromSource(FAPrinterSettings ps, int iFrom, int iTo, PaperSource pSource)
        {
            ps.DefaultPageSettings.PaperSource = pSource;
            ps.FromPage = iFrom;
            ps.ToPage = iTo;

            printPDF(getCurrentFile(), ps);
        }

        /// <summary>
        /// Prints a PDF either in this process or through a separate launcher, depending on the
        /// separate-process flag, which defaults to false.
        /// </summary>
        private void printPDF(FAFileType f, FAPrinterSettings ps)
        {
            printingSpooling();

            if (getVariableOverride(LANG.output_print_pdf_separate_proc, getCurrentFile(), false))
            {
                // An empty or null print file name is set to "empty" before the settings are
                // serialised.
                if (ps.PrintFileName == "" || ps.PrintFileName == null) ps.PrintFileName = "empty";

                // The settings file is written next to the PDF, with ".fps" added to its full
                // path.
                string sSerialisedSettingFile = f.getPath() + ".fps";

                try
                {
                    //Create a serialised file from the printer settings
                    FAFileFunctions.serialiseObjectOfTypeToPath(ps, ps.GetType(), sSerialisedSettingFile);

                    // Starts Foreign.Launcher.exe from the application's base folder, passing the
                    // PDF path and the settings path, each in double quotes.
                    FAProcessFunctions.launchExecutableWithArgs(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Foreign.Launcher.exe"), false, new string[] { "\"" + f.getPath() + "\"", "\"" + sSerialisedSettingFile + "\"" });
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                // In-process printing passes the path and settings to the PDF library's print
                // call.
                MireTra.Foreign.PDF.FAPrintFunctions.print(f.getPath(), ps);
            }
        }
        #endregion
    }
}
