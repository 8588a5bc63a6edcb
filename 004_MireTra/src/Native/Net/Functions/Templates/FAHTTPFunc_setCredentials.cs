/*
 * Accepts licence credentials posted by a client, encrypted with the temporary password
 * FAHTTPFunc_getTempPasswordLicence issued to the same remote endpoint. The request body is
 * decrypted with that password and split at the first ':::' into a user name and a password. The
 * pair is handed to the task handler, with the password converted to a SecureString. Every
 * outcome, including exceptions, ends up as a report or error element in the returned document.
 */
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Security;
using MireTra.Native.Branding;
using MireTra.Native.Net.Functions.Base;
using System;
using System.IO;
using System.Net;
using System.Xml.Linq;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_setCredentials : FAHTTP_CriticalFunction
    {
        public FAHTTPFunc_setCredentials()
            : base(LANG.http_func_set_credentials)
        {
            setRequiresInArgs(true);
            setRequiresTaskHandler(true);
        }

        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            XDocument xStatusDoc = new XDocument();
            XElement xStatus = new XElement(bHTML ? "body" : Languages.getTextLower(LANG.http_noun_result));
            string funcName = getFriendlyName();
            xStatus.Add(new XAttribute(Languages.getText(LANG.http_noun_name), funcName));

            try
            {
                HttpListenerRequest lstnr = (HttpListenerRequest)args[1];
                // args[1] must be the HttpListenerRequest; the lookup uses the same
                // endpoint-plus-_lic key under which the temporary password was issued.
                string sTempPassword = FATemporaryPasswordManager.getPassword(lstnr.RemoteEndPoint.ToString() + "_lic");
                // An empty result means no password is held under this endpoint key, and the
                // licence-too-slow message is returned without reading the body.
                if (sTempPassword == string.Empty)
                {
                    xStatus.Add(new XElement(Languages.getTextLower(LANG.func_noun_error), Languages.getTextLower(LANG.func_msg_licence_too_slow)));
                }
                else
                {
                    string sUsernameAndPassword = "";
                    // First, Read The Request Body
                    using (StreamReader reader = new StreamReader(lstnr.InputStream, lstnr.ContentEncoding))
                    {
                        sUsernameAndPassword = reader.ReadToEnd();
                    }

                    // Fecth Our Unencrypted String
                    string unencryptedString = FASecurityFunctions.decryptStringWithPassword(sUsernameAndPassword, sTempPassword);

                    // Check If It's Null Or Empty
                    if (unencryptedString != null && unencryptedString != string.Empty)
                    {
                        // Both halves are trimmed: "user ::: secret" gives the name "user" and the
                        // password "secret". Text without ':::' makes IndexOf return -1, so
                        // Substring throws and the catch below reports the exception message.
                        t.setCredentials(unencryptedString.Substring(0, unencryptedString.IndexOf(":::")).Trim(), FASecurityFunctions.charArrayToSecureString((unencryptedString.Substring(unencryptedString.IndexOf(":::") + 3).Trim().ToCharArray())));
                        xStatus.Add(new XElement(Languages.getTextLower(LANG.func_noun_report), Languages.getTextFormatted(LANG.func_msg_licence_details_accepted)));
                    }
                    else
                    {
                        // A null or empty decryption result is reported with the bad-password
                        // message and leaves the handler's credentials untouched.
                        xStatus.Add(new XElement(Languages.getTextLower(LANG.func_noun_error), Languages.getTextLower(LANG.func_msg_licence_bad_pass)));
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a missing request in args[1] or an unreadable body, is
                // reported here with its message.
                xStatus.Add(new XElement(Languages.getTextLower(LANG.func_noun_error), Languages.getTextFormatted(LANG.func_msg_licence_exception, e.Message)));
            }
            finally
            {
                xStatusDoc.Add(xStatus);
            }

            return xStatusDoc;
        }
    }
}
