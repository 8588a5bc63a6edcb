using System;

namespace MireTra.Foreign.Slides
{
    /// <summary>
    /// Class to act as an gateway for the Aspose Foreign Functions
    /// No use if Aspose Functions cannot function
    /// </summary>
    public static class FAAsposeLicence
    {
        /// <summary>
        /// Loaded once per process; a failed load is not retried.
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
                Aspose.Slides.License l = new Aspose.Slides.License();
                l.SetLicense("Aspose.Total.lic");
            }
        }
    }
}
