/*
 * Reports total and currently available physical memory in bytes, reading a new
 * Microsoft.VisualBasic.Devices.ComputerInfo on each call.
 */
using System.Management;
using Microsoft.VisualBasic.Devices;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Proc;

namespace MireTra.Agnostic
{
    public static class FASystemFunctions
    {
        public static ulong getTotalSystemRam()
        {
            return new ComputerInfo().TotalPhysicalMemory;
        }
        public static ulong getAvailableSystemRam()
        {
            return new ComputerInfo().AvailablePhysicalMemory;
        }
    }
    
  
}
