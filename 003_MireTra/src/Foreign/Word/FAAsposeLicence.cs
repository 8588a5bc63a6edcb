/*
 * Loads the Aspose.Words licence once; the flag is set before loading.
 */
using Aspose.Words;

namespace MireTra.Foreign.Word
{
	//static
	public static class FAAsposeLicence
	{
		private static bool bSet;

		public static void setLicence()
		{
			if (!bSet)
			{
				bSet = true;
				var license = new License();
				license.SetLicense("Aspose.Total.lic");
			}
		}
	}
}
