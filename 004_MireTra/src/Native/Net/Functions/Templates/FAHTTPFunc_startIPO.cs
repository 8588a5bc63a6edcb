/*
 * Fixes the shared start/stop IPO function to start mode under the start-IPO name.
 */
using MireTra.Agnostic.Lang;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_startIPO : FAHTTPFunc_startStopIPO
    {
        public FAHTTPFunc_startIPO()
            : base(LANG.http_func_start_IPO, true)
        {
        }
    }
}
