/*
 * Reads a PDF's page count and one page's trim box size through Aspose.Pdf, applying the licence
 * on each call.
 */
namespace MireTra.Foreign.PDF
{
    public static class FAReadFunctions
    {
        public static int getPageCount(string sPath)
        {
            FAAsposeLicence.setLicence();

            int iCount = 0;

            Aspose.Pdf.Facades.PdfFileInfo info = new Aspose.Pdf.Facades.PdfFileInfo(sPath);
            iCount = info.NumberOfPages;
            info.Close();

            return iCount;
        }

        /// <summary>
        /// iPage is 1-based; returns {width, height} in points, about {595, 842} for an A4 portrait
        /// page.
        /// </summary>
        public static double[] getPageSize(string sPath, int iPage)
        {
            FAAsposeLicence.setLicence();

            double[] iDims = new double[0]{};

            using (Aspose.Pdf.Document doc = new Aspose.Pdf.Document(sPath))
            {
                iDims = new double[]{
                    doc.Pages[iPage].TrimBox.Width, 
                    doc.Pages[iPage].TrimBox.Height
                };

                doc.PageInfo.Height = iDims[1];
                doc.PageInfo.Width = iDims[0];
            }

            return iDims;
        }
    }
}
