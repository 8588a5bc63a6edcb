using System;

namespace MireTra.Foreign.HTML
{
    /// <summary>
    /// Class to act as an gateway for the Aspose Foreign Functions
    /// No use if Aspose Functions cannot function
    /// </summary>
    public static class FAAsposeLicence
    {
        /// <summary>
        /// Loaded once per process; it loads the PDF licence.
        /// </summary>
        private static Boolean bSet = false;
        /// <summary>
        /// Initialises the choosen licence
        /// </summary>
        public static void setLicence()
        {
            if (!bSet)
            {
                bSet = true;
                Aspose.Pdf.License l = new Aspose.Pdf.License();
                l.SetLicense("Aspose.Total.lic");
            }
        }
    }
}
