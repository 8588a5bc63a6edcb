/*
 * Fixes the shared start/stop task function to stop mode under the task-stop name.
 */
using MireTra.Agnostic.Lang;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_stopTask : FAHTTPFunc_startStopTask
    {
        public FAHTTPFunc_stopTask()
            : base(LANG.http_func_task_stop, false)
        {
        }
    }
}
