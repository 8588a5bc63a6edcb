/*
 * Configures the shared stack-logger function in stop mode, so it disables stack logging.
 */
using MireTra.Agnostic.Lang;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_stopStackLogger : FAHTTPFunc_startStopStackLogger
    {
        public FAHTTPFunc_stopStackLogger()
            : base(LANG.http_func_stop_stack, false)
        {
        }
    }
}
