/*
 * Fixes the shared start/stop IPO function to stop mode under the stop-IPO name.
 */
using MireTra.Agnostic.Lang;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_stopIPO : FAHTTPFunc_startStopIPO
    {
        public FAHTTPFunc_stopIPO()
            : base(LANG.http_func_stop_IPO, false)
        {
        }
    }
}
