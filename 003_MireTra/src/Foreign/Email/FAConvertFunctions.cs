/*
 * Converts a mail file to PDF by saving it as MHTML into memory and passing that stream to the
 * Word conversion helper. It watermarks a mail by putting the text in front of its body and
 * subject.
 */
using Aspose.Email.Mail;

namespace MireTra.Foreign.Email
{
	public static class FAConvertFunctions
	{
		public static string toPDF(string sPath, string sPDFPath="", System.Drawing.Printing.PrinterSettings ps=null)
		{
			FAAsposeLicence.setLicence();
			if (sPDFPath == "")
			{
				sPDFPath = Util.getUniqueName(sPath, ".pdf");
			}
			using (var stream = new System.IO.MemoryStream())
			{
				var msg = MailMessage.Load(sPath);
				msg.Save(stream, SaveOptions.DefaultMhtml);
				sPDFPath = Word.FAConvertFunctions.msgStreamToPDF(sPath, stream, sPDFPath,ps);
			}

			return sPDFPath;
		}

		public static void wm(string sPath, string wmT)
		{
			FAAsposeLicence.setLicence();
			var msg = MailMessage.Load(sPath);
			msg.Body = wmT+"\n\r"+msg.Body;
			msg.Subject = wmT + ", " + msg.Subject;
			msg.Save(sPath);
		}

	}
}
