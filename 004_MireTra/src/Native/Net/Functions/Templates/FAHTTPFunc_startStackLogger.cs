/*
 * Configures the shared stack-logger function in start mode, so it enables stack logging.
 */
using MireTra.Agnostic.Lang;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_startStackLogger : FAHTTPFunc_startStopStackLogger
    {
        public FAHTTPFunc_startStackLogger()
            : base(LANG.http_func_start_stack, true)
        {
        }
    }
}
