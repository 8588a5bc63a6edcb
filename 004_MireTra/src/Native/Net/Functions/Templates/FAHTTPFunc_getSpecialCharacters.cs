/*
 * Answers the special-character replacements HTTP function with an XML list of character pairs; it
 * needs no task handler or arguments. customFunction ignores its inputs and calls
 * getSpecialCharacters. That method walks the array from
 * FATypeConversionFunctions.getSpecialCharacters and pairs each entry with getSpecialReplacement
 * at the same index.
 */
using System.Xml.Linq;
using System.Windows.Forms;

using Microsoft.VisualBasic;

using System.Web;
using System.Net.Sockets;
using Ionic.Zip;

using System.IO.Compression;

using System.ServiceProcess;


using System.Management;



using System.Diagnostics.Eventing.Reader;

using System.Security.Cryptography;

using System.Security.Cryptography.X509Certificates;

using System.Net.Mail;





using Aspose.Email;
using Aspose.Email.Outlook;


using MireTra.Native.Branding;

using MireTra.Native.Net;
using MireTra.Native.Net.Functions.Base;


using MireTra.Agnostic;


using MireTra.Native.Tasks;










using MireTra.Native.IPOs;


using MireTra.Agnostic.Lang;












using MireTra.Agnostic.Security;





namespace MireTra.Native.Net.Functions.Templates {
	public class FAHTTPFunc_getSpecialCharacters : FAHTTP_OnceFunction {

		public FAHTTPFunc_getSpecialCharacters() : base(LANG.http_func_special_character_replacements) {
			setRequiresInArgs(false);
			setRequiresTaskHandler(false);
		}

		/// <summary>
		/// bHTML, t and args are not read, so the output is the same whatever the caller passes.
		/// </summary>
		protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args) {
			return getSpecialCharacters();
		}

		public XDocument getSpecialCharacters() {
			XDocument x = new XDocument();
			XElement e = new XElement(Languages.getTextLower(LANG.http_noun_result));

			string sSuchAndSuch = Languages.getText(LANG.http_func_special_character_replacements);

			e.Add( new XAttribute(Languages.getText(LANG.http_noun_name), sSuchAndSuch));

			// i tracks the position of sTemp in sArray so getSpecialReplacement(i) is read at the
			// matching index. For example, the third array entry pairs with
			// getSpecialReplacement(2). An empty array leaves the result with only its name
			// attribute.
			int i = 0;

			string[] sArray = FATypeConversionFunctions.getSpecialCharacters();

			foreach(string sTemp in sArray) {
				
				XElement eSpecialChars = new XElement(Languages.getTextLower(LANG.func_noun_character), 
					new XElement(Languages.getTextLower(LANG.func_noun_original), FATypeConversionFunctions.getSpecialReplacement(i)), 
					new XElement(Languages.getTextLower(LANG.func_noun_replacement), sTemp));
				e.Add(eSpecialChars);

				i++;
			}

			x.Add(e);

			return x;
		}

	}

}
