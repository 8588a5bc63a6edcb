namespace MireTra.Native.Net.Functions.Templates
{
    using MireTra.Agnostic;
    using MireTra.Agnostic.File;
    using MireTra.Agnostic.Lang;
    using MireTra.Native.Branding;
    using MireTra.Native.Files;
    using MireTra.Native.Net.Functions.Base;
    using MireTra.Native.Tasks;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Linq;

    /// <summary>
    /// Clears task processing folders. For each task the handler reports that is not reserved, it
    /// asks the task to purge its own processing folder and records purged or not purged. It then
    /// scans the shared processing folder for subfolders whose names match no task,
    /// case-insensitively, and deletes their contents. An optional boolean argument limits task
    /// purges to inactive tasks, and a task handler is required.
    /// </summary>
    public class FAHTTPFunc_purgeTasksFolder : FAHTTP_CriticalFunction
    {
        #region Constructors (1)
        public FAHTTPFunc_purgeTasksFolder()
            : base(LANG.http_func_purge_tasks)
        {
            setRequiresInArgs(true);
            setRequiresTaskHandler(true);
        }//cons
        #endregion //constructors

        #region Protected Methods (1)
        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            XDocument retVal = new XDocument();
            XElement parent = new XElement(Languages.getTextLower(LANG.http_noun_result));
            parent.Add(new XAttribute(Languages.getText(LANG.http_noun_name), getFriendlyName()));

            int purgeCount = 0;

            bool inactiveOnly = false;

            // With no arguments, inactiveOnly defaults to true.
            if (args == null || args.Length == 0)
            {
                inactiveOnly = true;
            }
            else
            {
                args = (object[])args[0];
                // Boolean.Parse accepts "true" or "false" in any case, with surrounding
                // whitespace. Any other text throws FormatException, and a null value throws
                // ArgumentNullException.
                inactiveOnly = Boolean.Parse((string)args[0]);
            }

            // This list collects lowercased task names for the case-insensitive match against
            // folder names below.
            List<string> definedTasks = new List<string>();

            int count = t.getTaskCount();

            for (int i = 0; i < count; i++)
            {
                FATask task = t.getTask(i);
                if (!task.isReserved())
                {
                    XElement temp = new XElement(Languages.getTextLower(LANG.func_noun_task), new XAttribute(Languages.getTextLower(LANG.func_noun_name), task.getName()));
                    if (task.purgeProcessingFolder(inactiveOnly))
                    {
                        purgeCount++;
                        // Adding a string appends text, so the localized purged adjective becomes
                        // the element's content beside its name attribute.
                        temp.Add(Languages.getTextLower(LANG.func_adjective_purged));
                    }
                    else
                        temp.Add(Languages.getTextLower(LANG.func_adjective_not_purged));
                    parent.Add(temp);
                }
                // Reserved tasks are added too, even though they are not purged, so the
                // unknown-folder sweep below skips their folders.
                definedTasks.Add(task.getName().ToLower());
            }//for

            //check to see if we have any unknown folders in the processing folder

            DirectoryInfo di = new DirectoryInfo(FATask.getProcessingFolder());
            // If the processing folder does not exist, GetDirectories throws
            // DirectoryNotFoundException, and nothing here catches it.
            DirectoryInfo[] subDirs = di.GetDirectories();

            foreach (DirectoryInfo dir in subDirs)
            {
                // This element is built for every subfolder but added to the result only for
                // unknown ones.
                XElement temp = new XElement(Languages.getTextLower(LANG.func_noun_task), new XAttribute(Languages.getTextLower(LANG.func_noun_name), dir.Name));
                // A folder "invoices" matches a task "Invoices" and is left alone; a folder with
                // no matching task is purged.
                if (!definedTasks.Contains(dir.Name.ToLower()))
                {
                    try
                    {
                        // Any exception from the delete is caught and reported as not purged, so
                        // one failing folder does not stop the rest of the sweep.
                        FAFileFunctions.deleteSubFolders(dir.FullName, false);
                        temp.Add(Languages.getTextLower(LANG.func_adjective_purged));
                    }
                    catch
                    {
                        temp.Add(Languages.getTextLower(LANG.func_adjective_not_purged));
                    }
                    parent.Add(temp);
                }
            }

            retVal.Add(parent);
            return retVal;
        }//customFunction

        #endregion //fahttp overrides
    }
}
