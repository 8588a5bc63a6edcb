using MireTra.Native.Net.Functions.Base;
using MireTra.Native.Branding;
using MireTra.Agnostic;
using MireTra.Agnostic.Lang;
using MireTra.Native.Tasks;

using System.Windows.Forms;
using System.Xml.Linq;

namespace MireTra.Native.Net.Functions.Templates
{
    /// <summary>
    /// Function getTasks
    /// </summary>
    public class FAHTTPFunc_getTasks : FAHTTP_Conditional_Cached_Function
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public FAHTTPFunc_getTasks()
            : base(LANG.http_func_tasks_get, 2)
        {
            // Ensure the user provides the required parameters.
            setRequiresInArgs(true);
            setRequiresTaskHandler(true);
        }

        /// <summary>
        /// The function to execute.
        /// </summary>
        /// <returns></returns>
        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            // The real arguments arrive wrapped as a single string array in the first slot.
            args = (object[])args[0];

            return getTaskStatus(ref t, bHTML, (string[])args);
        }

        /// <summary>
        /// Generates a status report for a given task, in either HTML or XML.
        /// </summary>
        /// <param name="tasks">The FATaskHandler to get the status from.</param>
        /// <param name="bXHTMLOutput">Whether to display it as HTML or not.</param>
        /// <param name="sTaskNames">The tasks to get the status of.</param>
        /// <returns>The status 'report' as an XDocument.</returns>
        public static XDocument getTaskStatus(ref FATaskHandler_Flavour_Interface tasks, bool bXHTMLOutput, params string[] sTaskNames)
        {
            XDocument returnDoc = new XDocument();

            // HTML output uses a body root so the result can be shown as a page, and XML output
            // uses the lower-case result noun.
            XElement root = new XElement(bXHTMLOutput ? "body" : Languages.getTextLower(LANG.http_noun_result));
            string sTableName = Languages.getText(LANG.http_func_status);
            root.Add(new XAttribute(Languages.getText(LANG.http_noun_name), sTableName));

            // Remote error reporting.
            if (FARemoteService.getError() != "")
            {
                // A recorded remote service error is placed before any task details so it is the
                // first thing shown.
                root.Add(FAHTTPFunc_getDetailedTaskStatus.getErrorMessage());
            }

            // As we are displaying HTML, have a page title as well.
            if (bXHTMLOutput)
            {
                root.Add(new XElement("h2", sTableName));
            }

            // If the user failed to ask for any tasks...
            if (sTaskNames == null || sTaskNames.Length == 0)
            {
                // Get the status of all tasks.
                sTaskNames = tasks.getAllTaskNames();
            }

            // For each task the user asked...
            foreach (string sTaskName in sTaskNames)
            {
                // Unknown names are skipped silently rather than reported.
                FATask t = tasks.getTaskByName(sTaskName);

                // If the task exists...
                if (t != null)
                {
                    // What we're outputting.
                    string sTaskStatus;
                    // Only errored or ok is reported, and running state is given separately below.
                    bool isErrored = t.isErrored();

                    // Determine the error status...
                    if (isErrored)
                    {
                        sTaskStatus = Languages.getTextFormatted(LANG.func_adjective_errored);
                    }
                    else
                    {
                        sTaskStatus = Languages.getTextFormatted(LANG.func_adjective_ok);
                    }

                    // Display the tasks' details.
                    if (!t.isReserved())
                    {
                        if (bXHTMLOutput)
                        {
                            root.Add(new XElement("h3", t.getName()));
                            root.Add(new XElement("p", Languages.getTextCapitalised(LANG.func_verb_running) + ": " + FATypeConversionFunctions.boolToString(t.isTaskStarted())));
                            root.Add(new XElement("p", Languages.getTextCapitalised(LANG.func_noun_reserved) + ": " + FATypeConversionFunctions.boolToString(t.isReserved())));
                            root.Add(new XElement("p", Languages.getTextCapitalised(LANG.http_noun_status) + ": " + sTaskStatus));
                        }
                        else
                        {
                            // Element names are lower-cased localised nouns, so the XML tags
                            // depend on the current language.
                            XElement currentTask = new XElement(Languages.getTextLower(LANG.func_noun_task),
                                new XElement(Languages.getTextLower(LANG.func_noun_name), t.getName()),
                                new XElement(Languages.getTextLower(LANG.func_verb_running), FATypeConversionFunctions.boolToString(t.isTaskStarted())),
                                new XElement(Languages.getTextLower(LANG.func_noun_reserved), FATypeConversionFunctions.boolToString(t.isReserved())),
                                new XElement(Languages.getTextLower(LANG.http_noun_status), sTaskStatus));

                            root.Add(currentTask);
                        }
                    }
                }
            }

            returnDoc.Add(root);
            return returnDoc;
        }
    }
}
