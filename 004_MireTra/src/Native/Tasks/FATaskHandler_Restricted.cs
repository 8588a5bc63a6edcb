using MireTra.Agnostic.Error;
using System.Diagnostics;

namespace MireTra.Native.Tasks
{
    /// <summary>
    /// A task handler held to the limits of its licence type: how many tasks it takes, how many
    /// copies of the program may run at once and how many reserved tasks it keeps.
    /// </summary>
    public class FATaskHandler_Restricted : FATaskHandler
    {
        private int iMaxTasks;
        private int iMaxInstances;
        private int iMaxReservedTasks;

        public FATaskHandler_Restricted(int iMaxTasks, int iMaxInstances, int iMaxReservedTasks)
        {
            this.iMaxTasks = iMaxTasks;
            this.iMaxInstances = iMaxInstances;
            this.iMaxReservedTasks = iMaxReservedTasks;
        }

        protected override void checkTaskCount(int iCount)
        {
            if (iCount > iMaxTasks)
            {
                throw new FAError_Licence_Type_Missmatch_Task_Count();
            }
        }

        protected override int getReservedTaskLimit()
        {
            return iMaxReservedTasks;
        }

        protected override void checkStartConditions(bool bIgnoreRunning)
        {
            base.checkStartConditions(bIgnoreRunning);

            if (bIgnoreRunning)
            {
                return;
            }

            Process pThis = Process.GetCurrentProcess();

            if (Process.GetProcessesByName(pThis.ProcessName).Length > iMaxInstances)
            {
                throw new FAError_SoftwareAlreadyRunning(pThis.ProcessName);
            }
        }
    }
}
