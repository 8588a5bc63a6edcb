using System;

namespace MireTra.Foreign.HTML
{
    /// <summary>
    /// Class containing the reading functions for the Foreign
    /// </summary>
    public static class FAReadFunctions
    {
        /// <summary>
        /// Returns the page count of the html file once converted to a pdf
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns>The page count</returns>
        public static int getPageCount(String sPath)
        {
            String sPDF= MireTra.Foreign.HTML.FAConvertFunctions.toPDF(sPath);
            //getPageCount
            int iCount = MireTra.Foreign.PDF.FAReadFunctions.getPageCount(sPDF);
            Util.deleteFile(sPDF);
            return iCount;
        }

    }
}
