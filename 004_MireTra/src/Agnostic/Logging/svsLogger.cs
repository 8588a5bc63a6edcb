using MireTra.Agnostic.Logging;
using MireTra.Agnostic;
using MireTra.Native.Utility;

namespace MireTra.Agnostic.Logging
{
}
