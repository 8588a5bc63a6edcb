/*
 * Sets the task handler's memory allocation from the first query argument, read as a byte count,
 * and reports the outcome. Without arguments it uses half of the total system RAM reported by
 * FASystemFunctions. Any earlier service error is added to the result before the report element.
 */
using MireTra.Agnostic;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Lang;
using MireTra.Native.Branding;
using MireTra.Native.Net.Functions.Base;
using System;
using System.Xml.Linq;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_setMemUsage : FAHTTP_CriticalFunction
    {
        public FAHTTPFunc_setMemUsage()
            : base(LANG.http_func_set_mem)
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
            if (FARemoteService.getError() != string.Empty)
            {
                xStatus.Add(FAHTTPFunc_getDetailedTaskStatus.getErrorMessage());
            }

            string sReportString = "";
            try
            {
                string sBytes = "";
                // args[0] must be the query argument array; if it is absent or not an object
                // array, the outer catch reports the generic not-set message.
                args = (object[])args[0];

                if (args.Length > 0)
                {
                    sBytes = (string)args[0];
                }
                else
                {
                    // Half of total RAM, truncated to a whole number; 8589934592 bytes gives
                    // 4294967296.
                    sBytes = ((ulong)(FASystemFunctions.getTotalSystemRam() * 0.5)).ToString();
                }

                try
                {
                    // UInt64.Parse rejects negatives, non-digits and values above ulong's range,
                    // and the catch below then names the rejected text alongside the exception
                    // message.
                    ulong iBytes = UInt64.Parse(sBytes);
                    t.setMemoryAllocation(iBytes);
                    sReportString = Languages.getTextFormatted(LANG.http_msg_memory_set_1p, iBytes.ToString());
                }
                catch (Exception e)
                {
                    sReportString = Languages.getTextFormatted(LANG.http_msg_memory_not_set_1p, sBytes);
                    sReportString += " " + e.Message;
                }
            }
            catch
            {
                sReportString = Languages.getTextFormatted(LANG.http_msg_memory_not_set);
            }
            finally
            {
                xStatus.Add(new XElement(Languages.getTextLower(LANG.func_noun_report), sReportString));
                xStatusDoc.Add(xStatus);
            }

            return xStatusDoc;
        }
    }
}
