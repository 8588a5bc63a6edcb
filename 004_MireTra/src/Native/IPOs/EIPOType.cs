/*
 * Classifies a stage as input, process or output, with INPUT as value 0.
 */
using MireTra.Native.Net.Functions.Base;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic;
using MireTra.Native.Utility;
using MireTra.Agnostic.ImportExport;
using MireTra.Agnostic.Variables;

namespace MireTra.Native.IPOs
{
    public enum EIPOType
    {
        INPUT,
        PROCESS,
        OUTPUT
    }
}
