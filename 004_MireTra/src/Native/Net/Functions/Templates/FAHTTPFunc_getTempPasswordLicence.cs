/*
 * Issues a temporary password keyed to the caller's remote endpoint plus the _lic suffix, the same
 * key FAHTTPFunc_setCredentials looks up to decrypt submitted credentials. args is expected to
 * hold the query argument array at index 0 and the HttpListenerRequest at index 1. The first two
 * query arguments become the iWords and iSeconds values passed to getNewPassword.
 */
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Security;
using MireTra.Native.Branding;
using MireTra.Native.Net.Functions.Base;
using System;
using System.Net;
using System.Xml.Linq;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_getTempPasswordLicence : FAHTTP_CriticalFunction
    {
        public FAHTTPFunc_getTempPasswordLicence()
            : base(LANG.http_func_get_temp_password_lic)
        {
            setRequiresInArgs(true);
            setRequiresTaskHandler(false);
        }

        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            XDocument xStatusDoc = new XDocument();
            XElement xStatus = new XElement(bHTML ? "body" : Languages.getTextLower(LANG.http_noun_result));
            string funcName = getFriendlyName();
            xStatus.Add(new XAttribute(Languages.getText(LANG.http_noun_name), funcName));
            if (FARemoteService.getError() != string.Empty)
            {
                xStatus.Add(FAHTTPFunc_getDetailedTaskStatus.getErrorMessage());
            }

            string sReportString = "";
            try
            {
                // A missing or wrongly typed element here throws into the outer catch, which
                // reports the memory-not-set message instead of a password.
                HttpListenerRequest lstnr = (HttpListenerRequest)args[1];
                args = (object[])args[0];

                string sSeconds = "";
                string sWords = "";

                if (args.Length > 0)
                {
                    sWords = (string)args[0];
                }

                if (args.Length > 1)
                {
                    sSeconds = (string)args[1];
                }

                try
                {
                    int iWords;
                    if (!Int32.TryParse(sWords, out iWords))
                    {
                        // A missing or non-numeric first argument falls back to 30, and the second
                        // falls back to 32 below; with no arguments at all the call gets 30 and
                        // 32.
                        iWords = 30;
                    }

                    int iSeconds;
                    if (!Int32.TryParse(sSeconds, out iSeconds))
                    {
                        iSeconds = 32;
                    }

                    // The key joins the client's address and port with _lic, so setCredentials has
                    // to be called from the same remote endpoint to find this password.
                    sReportString = FATemporaryPasswordManager.getNewPassword(lstnr.RemoteEndPoint.ToString() + "_lic", iWords, iSeconds, true);
                }
                catch (Exception)
                {
                    // A failure inside the password manager leaves the result element empty rather
                    // than reporting the error.
                    sReportString = "";
                }
            }
            catch
            {
                sReportString = Languages.getTextFormatted(LANG.http_msg_memory_not_set);
            }
            finally
            {
                xStatus.Add(new XElement(Languages.getTextLower(LANG.func_noun_result), sReportString));
                xStatusDoc.Add(xStatus);
            }

            return xStatusDoc;
        }
    }
}
