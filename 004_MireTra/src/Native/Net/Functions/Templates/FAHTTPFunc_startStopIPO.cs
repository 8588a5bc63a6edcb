/*
 * Starts or stops IPOs of one named task, depending on the mode fixed at construction, then
 * returns that task's detailed status. The first query argument names the task, and any further
 * arguments name the IPOs to act on. A task name on its own selects all of the task's IPOs. With
 * no arguments nothing changes, and the detailed status for an empty task name is returned.
 */
using MireTra.Agnostic.Branding;
using MireTra.Agnostic.Lang;
using MireTra.Native.Branding;
using MireTra.Native.Net.Functions.Base;
using MireTra.Native.Tasks;
using System.Collections.Generic;
using System.Xml.Linq;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_startStopIPO : FAHTTP_CriticalFunction
    {
        /// <summary>
        /// Set once by the constructor; true starts IPOs, false stops them.
        /// </summary>
        private bool bStart = true;

        public FAHTTPFunc_startStopIPO(string sFuncName, bool start)
            : base(sFuncName)
        {
            this.bStart = start;
            setRequiresInArgs(true);
            setRequiresTaskHandler(true);
        }

        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            // args[0] must be a string array at runtime; an object array holding strings would
            // fail this cast.
            args = (object[])args[0];
            return startStopIPO(ref t, bStart, (string[])args);
        }

        private XDocument startStopIPO(ref FATaskHandler_Flavour_Interface tasks, bool bStart, params string[] args)
        {
            XDocument xStatusDoc = new XDocument();
            XElement xStatus = new XElement(Languages.getText(LANG.http_noun_result));
            string funcName = getFriendlyName();
            xStatus.Add(new XAttribute(Languages.getText(LANG.http_noun_name), funcName));

            if (FARemoteService.getError() != string.Empty)
            {
                xStatus.Add(FAHTTPFunc_getDetailedTaskStatus.getErrorMessage());
            }

            XElement xTasks = new XElement(Languages.getText(LANG.func_noun_task));
            FATask task = null;

            if (args.Length > 0)
            {
                task = tasks.getTaskByName(args[0]);

                // For ["Build"], every IPO of task Build is chosen; for ["Build", "A", "B"], the
                // task name is dropped, leaving A and B.
                if (args.Length == 1 && task != null)
                {
                    args = task.getAllIPONames();
                }
                else
                {
                    List<string> iponames = new List<string>(args);
                    iponames.RemoveAt(0);
                    args = iponames.ToArray();
                }

                foreach (string iponame in args)
                {
                    // An unknown task name skips every IPO and adds no task status, so the result
                    // holds only an empty task element.
                    if (task != null)
                    {
                        if (bStart)
                        {
                            task.getIPOByName(iponame).start();
                        }
                        else
                        {
                            task.getIPOByName(iponame).stopAndWait();
                        }
                    }
                }

                if (task != null)
                {
                    xTasks.Add(FAHTTPFunc_getDetailedTaskStatus.getDetailedTaskStatus(ref tasks, task.getName()));
                }
            }
            else
            {
                xTasks.Add(FAHTTPFunc_getDetailedTaskStatus.getDetailedTaskStatus(ref tasks, ""));
            }

            xStatus.Add(xTasks);

            xStatusDoc.Add(xStatus);
            return xStatusDoc;
        }
    }
}
