/*
 * Stops every task through the task handler, then returns a freshly built handler status from
 * FAHTTPFunc_getStatus.statusPoll, bypassing that function's cache.
 */
using MireTra.Agnostic;
using MireTra.Agnostic.Lang;
using MireTra.Native.Branding;
using MireTra.Native.Net.Functions.Base;
using System.Xml.Linq;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_stop : FAHTTP_CriticalFunction
    {
        public FAHTTPFunc_stop()
            : base(LANG.http_func_stop)
        {
            setRequiresInArgs(true);
            setRequiresTaskHandler(true);
        }

        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            // Stopping runs before the poll, so the returned status is read after the stop call.
            t.stopAllTasks();
            return FAHTTPFunc_getStatus.statusPoll(ref t, bHTML);
        }
    }
}
