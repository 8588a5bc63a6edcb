using System.Xml.Linq;

using MireTra.Native.Net.Functions.Base;
using MireTra.Native.Branding;
using MireTra.Native.Net;
using MireTra.Native.Tasks;
using MireTra.Agnostic.Lang;

namespace MireTra.Native.Net.Functions.Templates
{
    /// <summary>
    /// Function clearIPOErrors
    /// </summary>
    public class FAHTTPFunc_clearIPOErrors : FAHTTP_CriticalFunction
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public FAHTTPFunc_clearIPOErrors()
            : base(LANG.http_func_clear_IPO_errors)
        {
            // Ensure the user provides the required parameters.
            setRequiresInArgs(true);
            setRequiresTaskHandler(true);
        }

        /// <summary>
        /// The function to execute.
        /// </summary>
        /// <param name="bHTML"></param>
        /// <param name="t"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            // The caller wraps the real arguments as a single string array in the first slot, so
            // it is unwrapped and cast before use.
            args = (object[])args[0];

            return clearIPOErrors(ref t, (string[])args);
        }

        /// <summary>
        /// Clears all errors in a given IPO as well as deciding whether
        /// it should clear all IPOs for a given task, or for a task's IPO.
        /// </summary>
        /// <param name="tasks"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private XDocument clearIPOErrors(ref FATaskHandler_Flavour_Interface tasks, params string[] args)
        {
            XDocument xd = new XDocument();

            XElement root = new XElement(Languages.getText(LANG.http_noun_result));
            string sTableName = Languages.getText(LANG.http_func_clear_IPO_errors);
            root.Add(new XAttribute(Languages.getText(LANG.http_noun_name), sTableName));

            XElement refreshedTask = new XElement(Languages.getText(LANG.func_noun_task));

            // If we were passed in the task's name...
            FATask task = null;
            // The first argument is always the task name and any further arguments are IPO names
            // within that task.
            if (args.Length > 0) 
            {
                task = tasks.getTaskByName(args[0]);

                // If we only have the task's name and the task was valid, clear its IPOs.
                if (args.Length == 1 && task != null)
                {
                    // A name with no IPO names means every IPO of the task is cleared.
                    args = task.getAllIPONames();
                }
                // Otherwise, we have the IPO names to clear.
                else
                {
                    // This branch also runs when the task name is unknown, but the loop below then
                    // clears nothing because the task is null.
                    System.Collections.Generic.List<string> newargs = new System.Collections.Generic.List<string>(args);
                    newargs.RemoveAt(0);
                    args = newargs.ToArray();
                }

                foreach (string sIPOName in args)
                {
                    if (task != null)
                        task.getIPOByName(sIPOName).clearErrors();
                }

                // An unknown task name is reported with an empty name, the same as when no
                // arguments are given.
                refreshedTask.Add(FAHTTPFunc_getDetailedTaskStatus.getDetailedTaskStatus(ref tasks, task != null ? task.getName() : ""));
            } 
            else
            {
                refreshedTask.Add(FAHTTPFunc_getDetailedTaskStatus.getDetailedTaskStatus(ref tasks, ""));
            }

            root.Add(refreshedTask);
            xd.Add(root);
            return xd;
        }
    }
}
