using System;
using Aspose.Imaging.ImageOptions;

namespace MireTra.Foreign.Images
{
    /// <summary>
    /// Class to act as an gateway for the Aspose Foreign Functions
    /// No use if Aspose Functions cannot function
    /// </summary>
    public static class FAAsposeLicence
    {
        /// <summary>
        /// Guards against loading the licence more than once; it is set before loading, so a failed
        /// load is not retried.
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
                Aspose.Imaging.License l = new Aspose.Imaging.License();
                l.SetLicense("Aspose.Total.lic");
            }
        }
    }
}
