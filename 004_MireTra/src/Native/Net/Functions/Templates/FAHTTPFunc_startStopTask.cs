/*
 * Critical function that starts or stops each task named in args[0], depending on the flag fixed
 * at construction, then returns the status document for those names from
 * FAHTTPFunc_getTasks.getTaskStatus. Names the handler cannot find, with an index below zero, are
 * skipped silently.
 */
using MireTra.Agnostic.Lang;
using MireTra.Native.Branding;
using MireTra.Native.Net.Functions.Base;
using MireTra.Native.Tasks;
using System;
using System.Xml.Linq;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_startStopTask : FAHTTP_CriticalFunction
    {
        /// <summary>
        /// Fixed per instance, so the same class serves as a start function in one instance and a
        /// stop function in another, each with its own name.
        /// </summary>
        private Boolean bStart;

        public FAHTTPFunc_startStopTask(String sFuncName, Boolean start) : base(sFuncName) {
            bStart = start;
            setRequiresInArgs(true);
            setRequiresTaskHandler(true);
        }

        protected override XDocument customFunction(Boolean bHTML, ref FATaskHandler_Flavour_Interface t, params Object[] args)
        {
            stopStartTask(bHTML, ref t, bStart, (String[])args[0]);
            return FAHTTPFunc_getTasks.getTaskStatus(ref t, bHTML, (String[])args[0]);
        }

        public void stopStartTask(Boolean bXHTMLOutput, ref FATaskHandler_Flavour_Interface tasks, Boolean bStart, params String[] sTaskNames)
        {
            foreach (String sTaskName in sTaskNames)
            {
                int index = tasks.getIndexOfTask(sTaskName);
                if (index >= 0)
                {
                    if (bStart)
                    {
                        tasks.startTask(index);
                    }
                    else
                    {
                        tasks.stopTask(index);
                    }
                }
            }
        }
    }
}
