using System;

namespace MireTra.Foreign.Slides
{
    /// <summary>
    /// Class containing the reading functions for the Foreign
    /// </summary>
    public static class FAReadFunctions
    {
        /// <summary>
        /// Return the page count for the Presentation
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public static int getPageCount(String sPath)
        {
            // The page count is the slide count; hidden slides are included.
            FAAsposeLicence.setLicence();
            Aspose.Slides.Presentation pPresentation = new Aspose.Slides.Presentation(sPath);
            return pPresentation.Slides.Count;
        }

    }
}
