/*
 * Prints a mail by converting it to a temporary PDF with the same printer settings, printing that
 * PDF, then deleting it.
 */
using System.Drawing.Printing;
using MireTra.Foreign.Word;
using MireTra.Foreign.PDF;

namespace MireTra.Foreign.Email
{
	public static class FAPrintFunctions
	{
		public static void print(string sPath, PrinterSettings ps)
		{
			FAAsposeLicence.setLicence();
			var pdfPath = FAConvertFunctions.toPDF(sPath, ps: ps);
			PDF.FAPrintFunctions.print(pdfPath, ps);
			Util.deleteFile(pdfPath);
		}
	}
}
