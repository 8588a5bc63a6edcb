/*
 * Kinds of function: Critical, Cached, ConditionalCached or Once, with Critical as value 0.
 */
using MireTra.Agnostic.Logging;
using MireTra.Native.IPOs;
using MireTra.Native.Utility;
using MireTra.Agnostic;
using MireTra.Agnostic.Variables;

namespace MireTra.Native.Net.Functions.Base
{
    public enum FAFunctionType
    {
        Critical,
        Cached,
        ConditionalCached,
        Once
    }
}
