/*
 * Reads total and currently available physical memory through the Visual Basic ComputerInfo class.
 */
using Microsoft.VisualBasic.Devices;

namespace MireTra.Agnostic
{
	public static class FASystemFunctions
	{
		#region RAM

		public static ulong getTotalSystemRam()
		{
			return new ComputerInfo().TotalPhysicalMemory;
		}

		public static ulong getAvailableSystemRam()
		{
			return new ComputerInfo().AvailablePhysicalMemory;
		}
		#endregion
	}
}
