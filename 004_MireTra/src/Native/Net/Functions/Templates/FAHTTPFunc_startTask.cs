/*
 * Fixes the shared start/stop task function to start mode under the task-start name.
 */
using MireTra.Agnostic.Lang;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_startTask : FAHTTPFunc_startStopTask
    {
        public FAHTTPFunc_startTask()
            : base(LANG.http_func_task_start, true)
        {
        }
    }
}
