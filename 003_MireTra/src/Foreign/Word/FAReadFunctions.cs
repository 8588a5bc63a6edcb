/*
 * Loads a document with Aspose.Words, after applying the licence, and returns its PageCount.
 */
using MireTra.Agnostic;

namespace MireTra.Foreign.Word
{
    public static class FAReadFunctions
    {
        public static int getPageCount(string sPath)
        {
            FAAsposeLicence.setLicence();

            Aspose.Words.Document word = new Aspose.Words.Document(sPath);

            return word.PageCount;
        }
    }
}
