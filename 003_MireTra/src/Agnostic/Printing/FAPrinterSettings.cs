using System;
using System.Drawing.Printing;

namespace MireTra.Agnostic.Printing
{
    /// <summary>
    /// Adds document-conversion options to the standard printer settings and points new instances
    /// at the default printer.
    /// </summary>
    public class FAPrinterSettings: PrinterSettings
    {
        /// <summary>
        /// Always print comments
        /// Only works if opened in print mode
        /// Default = false
        /// </summary>
        public bool slides_print_comments = false ;
        /// <summary>
        /// Maintains aspect ratio of pages being printed
        /// Default = false
        /// </summary>
        public bool pdf_autoscale = false;
        /// <summary>
        /// Center y when autoscaling
        /// Default = true
        /// </summary>
        public bool pdf_center_y = true;
        /// <summary>
        /// Center x when autoscaling
        /// Default = true
        /// </summary>
        public bool pdf_center_x = true;
        /// <summary>
        /// Sets all pages to have margins set to 0
        /// Default = true
        /// </summary>
        public bool pdf_set_margins_0 = true;
        /// <summary>
        /// If x=-1 and y=-1 then use pdf settings
        /// </summary>
        public int x_pixels = -1;
        /// <summary>
        /// If x=-1 and y=-1 then use pdf settings
        /// </summary>
        public int y_pixels = -1;
        /// <summary>
        /// Won't print pages devoid of text
        /// Makes dual use tiff much easier
        /// Default = false
        /// </summary>
        public bool tiff_skip_blank_pages =false;
        /// <summary>
        /// Applys workaround for aspose word bug
        /// Default = false
        /// </summary>
        public bool aspose_word_formatting_fix = false;
        /// <summary>
        /// Sets page size to be that of picture. 
        /// Not tested
        /// </summary>
        public bool pdf_match_page_size = false;
        /// <summary>
        /// Converts doc if not already HTML
        /// Obsolete
        /// </summary>
        public bool html_convert_doc = false;
        /// <summary>
        /// Converts html to pdf first to deal with major alterations task as spooler converter
        /// Obsolete
        /// </summary>
        public bool html_convert_pdf_engine = false;
        /// <summary>
        /// Automatically change the y and x print chracteristics based on the current page values
        /// </summary>
        public bool print_orient_auto = true;

        public string document_spooler_name = "";
        public string pen_color = "";
        public string background_color = "";
        public string tiff_page_size = "";
        public int tiff_resolution = 300;

        /// <summary>
        /// The name is only replaced when the page settings could be read. Otherwise the base
        /// constructor's choice stays.
        /// </summary>
        public FAPrinterSettings()
        {
            if (!isPrinterSettingsNull(this))
            {
                PrinterName = getDefaultPrinterName();
            }
            // Mono leaves Duplex at 0, which is no Duplex value and cannot be serialised.
            if (!Enum.IsDefined(typeof(Duplex), Duplex)) Duplex = Duplex.Default;
        }
        /// <summary>
        /// Returns true when the settings cannot give a paper size. An InvalidPrinterException
        /// changes ps.PrinterName to the default printer and retries once, and a second failure
        /// returns true. Any other exception propagates.
        /// </summary>
        static public bool isPrinterSettingsNull(PrinterSettings ps, int iIteration = 0)
        {
            try
            {
                if (ps != null && ps.DefaultPageSettings != null && ps.DefaultPageSettings.PaperSize != null)
                {
                    return false;
                }
            }
            catch (InvalidPrinterException)
            {
                if (ps != null && iIteration == 0)
                {
                    ps.PrinterName = getDefaultPrinterName();
                    return isPrinterSettingsNull(ps, iIteration + 1);
                }
            }
            catch
            {
                throw;
            }
            return true;
        }

        /// <summary>
        /// The first installed printer flagged as default wins. With no default and
        /// bReturnAnyIfNoDefault set, the last non-empty name seen is returned. No printers, or no
        /// default with the flag cleared, gives "".
        /// </summary>
        static public string getDefaultPrinterName(bool bReturnAnyIfNoDefault = true)
        {
            new PrintingPermission(PrintingPermissionLevel.AllPrinting);
            string sOut = "";
            string sNotDefault = "";
            foreach (string sPrinterName in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
            {
                // A new PrinterSettings for each name, so IsDefaultPrinter is checked against that
                // printer.
                PrinterSettings what = new PrinterSettings();
                what.PrinterName = sPrinterName;
                if (what.IsDefaultPrinter)
                {
                    sOut = sPrinterName;
                    break;
                }
                else
                {
                    if (bReturnAnyIfNoDefault && sPrinterName != "")
                    {
                        sNotDefault = sPrinterName;
                    }
                }
            }
            if (bReturnAnyIfNoDefault && sOut == "")
            {
                sOut = sNotDefault;
            }
            return sOut;
        }
    }
}
