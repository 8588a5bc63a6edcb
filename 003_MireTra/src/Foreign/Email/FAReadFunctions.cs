/*
 * Reads mail files: it extracts attachments next to the message, clears them, and returns the body
 * or the headers. extractMail builds a prefix from the message's folder and base name.
 * extractAttachments saves each attachment under that prefix with a zero-padded, 1-based number.
 * Attachments that are themselves .msg files are extracted in turn and then stripped of their own
 * attachments. Attachments whose embedded name occurs in the HTML body are handled first, and a
 * small one may be swapped for a same-named attachment not found in the body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MireTra;
using Aspose.Email.Outlook;
using Aspose.Email.Mail;

namespace MireTra.Foreign.Email
{
	/// <summary>
	/// Pairs a MAPI attachment with an integer index, both given to the constructor.
	/// </summary>
	public class MAPIAttachmentWithIndex
	{
		public MapiAttachment attachment;
		public int index;

		public MAPIAttachmentWithIndex(MapiAttachment a, int i)
		{
			attachment = a;
			index = i;
		}
	}

	public static class FAReadFunctions
	{

		public static void extractMail(string sPathOfMessage, bool bClearAttachmentsAfterExtract)
		{
			MapiMessage mp = MapiMessage.FromFile(sPathOfMessage);
			extractMail(mp, sPathOfMessage);
			// Clearing reloads the file from disk and resaves it, so it runs only after extraction
			// has written the attachments.
			if (bClearAttachmentsAfterExtract) { clearAttachments(sPathOfMessage); }
		}

		public static void extractMail(MapiMessage mp, string sMSGPath)
		{
			if (mp.Attachments.Count > 0)
			{
				string sPath = System.IO.Path.GetDirectoryName(sMSGPath);
                // For example, C:\mail\a.msg gives the prefix C:\mail\a, and the caller appends an
                // underscore.
                if (!sPath.EndsWith("\\")) { sPath = sPath + "\\"; }
                sPath = sPath + System.IO.Path.GetFileNameWithoutExtension(sMSGPath);
				extractAttachments(mp, sPath + "_");
			}
		}

		public static void clearAttachments(string sMailPath)
		{
			MapiMessage mp = MapiMessage.FromFile(sMailPath);
			mp.Attachments.Clear();
			mp.Save(sMailPath);
		}

		private static bool isInBody(string sBody, string sEmbedName)
		{
			return sBody.Contains(sEmbedName);
		}

		public static void extractAttachments(MapiMessage mp, string sStartPath)
		{
			if (mp.Attachments.Count > 0)
			{
				var tAs = mp.Attachments.ToArray();

				int i = tAs.Length;
				// Pad width is the digit count of the attachment total plus one: 12 attachments
				// give width 3, so names end in 001 to 012.
				int iLength = i.ToString().Length+1;

				List<int> nLA = new List<int>();
				List<int> nNLA = new List<int>();

				for (int t = 0; t < tAs.Length; t++)
				{
					string embeddedname = "";
					// Two property tags are read; if either is nonempty it serves as the embedded
					// name, with the first one preferred.
					tAs[t].TryGetPropertyString(0x3712001FL, ref embeddedname);
					string embeddedname2 = "";
					tAs[t].TryGetPropertyString(0x3712001EL, ref embeddedname2);
					// An attachment joins the body group only if a name was found and that name
					// occurs in BodyHtml.
					if ((embeddedname != "" || embeddedname2 != "") && (embeddedname + embeddedname2).Length > 0 && isInBody(mp.BodyHtml, embeddedname != "" ? embeddedname : embeddedname2))
					{
						nLA.Add(t);
					}
					else
                    {
						nNLA.Add(t);
					}
				}
				// All attachments are saved, those whose name appears in the body first.
				foreach (int tt in nLA.Concat(nNLA).ToArray())
				{
						int ttd = tt;
						// A body-referenced attachment under 1024 bytes is replaced by the first
						// non-body attachment with the same FileName, which is then saved under
						// its own number.
						if (nLA.Contains(tt) && tAs[tt].BinaryData != null && tAs[tt].BinaryData.LongLength < 1024)
						{
							foreach (int ttp in nNLA.ToArray())
							{
								if (tAs[ttp].FileName == tAs[tt].FileName)
								{
									ttd = ttp;
									break;
								}
							}
						}
						string extension = tAs[ttd].Extension;
						// The extension is normalised to start with a dot, so pdf becomes .pdf
						// before the .msg check and the save.
						if (!extension.StartsWith("."))
						{
							extension = "." + extension;
						}
						bool isMail = extension.ToLower() == ".msg";
						Util.createSubDirectoryInPath(sStartPath);
						string startpath = sStartPath;
						var temp = (ttd + 1).ToString("D" + iLength.ToString());
						var sName = startpath + temp + extension;
						tAs[ttd].Save(sName);
                        if (isMail)
                        {
							// A saved .msg attachment is extracted next to itself and then
							// cleared, so nesting is handled recursively.
							extractMail(sName, true);
                        }
				}
			}
		}

		public static string getMailBody(string sPath)
		{
			FAAsposeLicence.setLicence();
			var mailMessage = MailMessage.Load(sPath);
			// Body is returned when the type is plain text or the body is not HTML; otherwise
			// HtmlBody is returned.
			if (mailMessage.BodyType == BodyContentType.PlainText || !mailMessage.IsBodyHtml)
			{
				return mailMessage.Body;
			}
			else
			{
				return mailMessage.HtmlBody;
			}
		}

		/// <summary>
		/// Retrieves mail headers as items of an array of strings
		/// </summary>
		/// <param name="sPath">Location of the mail file</param>
		/// <param name="attachmentNames">Not evaluated</param>
		/// <returns>Mail headers as array of strings in the form of KEY=VALUE</returns>
		public static string[] getMailHeaders(string sPath, bool attachmentNames)
		{
			FAAsposeLicence.setLicence();
			System.Collections.Generic.List<string> ret = new System.Collections.Generic.List<string>();

			MailMessage eml = MailMessage.Load(sPath);

			Aspose.Email.Mime.HeaderCollection headers = eml.Headers;
			// A header with several values yields one KEY=VALUE entry per value, in key order.
			foreach (string key in headers.AllKeys)
			{
				var values = headers.GetValues(key);
				foreach (string value in values)
				{
					ret.Add(key + "=" + value);
				}
			}
			return ret.ToArray();
		}
	}
}
