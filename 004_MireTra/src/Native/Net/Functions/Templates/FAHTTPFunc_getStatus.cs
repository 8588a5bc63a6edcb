/*
 * Reports the task handler's overall status, cached for six seconds. statusPoll builds the
 * document from the handler's status, labelled with the flavour's display name, as either an HTML
 * body with a heading and a paragraph or a result element with a status child. getStatus turns the
 * handler's status value into localised text. FAHTTPFunc_start and FAHTTPFunc_stop reuse
 * statusPoll to return the status right after acting on the handler.
 */
using MireTra.Agnostic.Branding;
using MireTra.Agnostic.Lang;
using MireTra.Native.Branding;
using MireTra.Native.Net.Functions.Base;
using MireTra.Native.Tasks;
using System.Xml.Linq;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_getStatus : FAHTTP_Conditional_Cached_Function
    {
        /// <summary>
        /// Gets the status of all tasks, caches for 6 seconds
        /// </summary>
        public FAHTTPFunc_getStatus()
            : base(LANG.http_func_status, 6)
        {
            setRequiresInArgs(true);
            // A handler is required because statusPoll calls getStatus on t without a null check.
            setRequiresTaskHandler(true);
        }

        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            return statusPoll(ref t, bHTML);
        }

        /// <summary>
        /// Public and static so start and stop can return the same status document; it builds a new
        /// document on every call, bypassing this function's cache.
        /// </summary>
        public static XDocument statusPoll(ref FATaskHandler_Flavour_Interface t, bool bXHTMLOutput)
        {
            XDocument xStatusDoc = new XDocument();
            XElement xStatus = new XElement(bXHTMLOutput ? "body" : Languages.getText(LANG.http_noun_result));
            string funcName = MireTra_Flavour_Detail.getDisplayName();
            xStatus.Add(new XAttribute(Languages.getText(LANG.http_noun_name), funcName));
            if (bXHTMLOutput)
            {
                xStatus.Add(new XElement("h2", Languages.getText(LANG.http_noun_status)));
                xStatus.Add(new XElement("p", getStatus(ref t)));
            }
            else
            {
                xStatus.Add(new XElement(Languages.getText(LANG.http_noun_status), getStatus(ref t)));
            }
            xStatusDoc.Add(xStatus);
            return xStatusDoc;
        }

        public static string getStatus(ref FATaskHandler_Flavour_Interface t)
        {
            FATaskHandlerStatus status = t.getStatus();

            switch (status)
            {
                case FATaskHandlerStatus.STARTED:
                    return Languages.getText(LANG.http_noun_status_started);
                case FATaskHandlerStatus.STARTING:
                    return Languages.getText(LANG.http_noun_status_start_received);
                case FATaskHandlerStatus.STOPPING:
                    return Languages.getText(LANG.http_noun_status_stop_received);
                case FATaskHandlerStatus.ERRORED:
                    return Languages.getText(LANG.http_noun_status_errored_received);
                // Any value not matched above, including STOPPED, falls back to the stopped label.
                case FATaskHandlerStatus.STOPPED:
                default:
                    return Languages.getText(LANG.http_noun_status_stopped);
            }
        }
    }
}
