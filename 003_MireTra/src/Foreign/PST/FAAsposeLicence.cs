/*
 * Applies the Aspose.Email licence from the file "Aspose.Total.lic" at most once; the static flag
 * turns every later call into a no-op.
 */
namespace MireTra.Foreign.PST
{
    public static class FAAsposeLicence
    {
        static bool bSet = false;
        public static void setLicence()
        {
            if (!bSet)
            {
                bSet = true;

                Aspose.Email.License license = new Aspose.Email.License();
                license.SetLicense("Aspose.Total.lic");
            }
        }
    }
}
