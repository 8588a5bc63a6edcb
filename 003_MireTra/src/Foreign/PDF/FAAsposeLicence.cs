/*
 * Applies the Aspose.Pdf licence from the file "Aspose.Total.lic" at most once; the static flag
 * turns every later call into a no-op.
 */
namespace MireTra.Foreign.PDF
{
    public static class FAAsposeLicence
    {
        static bool bSet = false;
        public static void setLicence()
        {
            if (!bSet)
            {
                bSet = true;

                Aspose.Pdf.License license = new Aspose.Pdf.License();
                license.SetLicense("Aspose.Total.lic");
            }
        }
    }
}
