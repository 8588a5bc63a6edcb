/*
 * Lifecycle states of a task handler, with STARTING and STOPPING between STOPPED and STARTED, plus
 * ERRORED.
 */
using MireTra.Native.IPOs;
using MireTra.Agnostic.Logging;
using MireTra.Native.Utility;
using MireTra.Agnostic;
using MireTra.Agnostic.ImportExport;
using MireTra.Native.Tasks;

namespace MireTra.Native.Tasks
{
    public enum FATaskHandlerStatus
    {
        STOPPED,
        STOPPING,
        STARTING,
        STARTED,
        ERRORED
    }
}
