/*
 * Turns the stack logger on or off, depending on the mode fixed at construction, and reports the
 * outcome under a stack element. It needs neither arguments nor a task handler and ignores bHTML.
 * Any exception is recorded as the service error, and failure is reported.
 */
using MireTra.Agnostic.Branding;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Proc;
using MireTra.Native.Branding;
using MireTra.Native.Net.Functions.Base;
using MireTra.Native.Tasks;
using System;
using System.Xml.Linq;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_startStopStackLogger : FAHTTP_CriticalFunction
    {
        private bool bStart = true;

        public FAHTTPFunc_startStopStackLogger(string sFuncName, bool start)
            : base(sFuncName)
        {
            this.bStart = start;
            setRequiresInArgs(false);
            setRequiresTaskHandler(false);
        }

        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            XDocument xStatusDoc = new XDocument();
            XElement xStatus = new XElement(Languages.getText(LANG.http_noun_result));
            // The result is named after the flavour's display name, not this function's friendly
            // name.
            string funcName = MireTra_Flavour_Detail.getDisplayName();
            xStatus.Add(new XAttribute(Languages.getText(LANG.http_noun_name), funcName));
            string sReportString = "";

            try
            {
                if (bStart)
                {
                    FAStackLogger.enableStack();
                }
                else
                {
                    FAStackLogger.disableStack();
                }
                // Reached only when enabling or disabling did not throw.
                sReportString = Languages.getTextLower(bStart ? LANG.func_adjective_started : LANG.func_adjective_stopped);
            }
            catch (Exception e)
            {
                // The error is stored service-wide, so getError and later status reports show it.
                FARemoteService.setError(e.Message, e.StackTrace);
                sReportString = Languages.getTextLower(LANG.func_adjective_failed);
            }

            xStatus.Add(new XElement(Languages.getTextLower(LANG.func_noun_stack), sReportString));
            xStatusDoc.Add(xStatus);
            return xStatusDoc;
        }
    }
}
