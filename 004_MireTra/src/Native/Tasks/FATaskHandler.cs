using MireTra.Agnostic.Error;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Licensing;
using MireTra.Agnostic.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Threading;
using System.Xml.Linq;

namespace MireTra.Native.Tasks
{
    /// <summary>
    /// Holds the service's tasks (reserved ones included once enabled), loads and saves them as
    /// XML in the processing folder, starts and stops them, and answers the licence questions
    /// through FALicenced.
    /// </summary>
    public class FATaskHandler
    {
        protected List<FATask> lTasks = new List<FATask>();
        private List<FAReservedTask> lReservedTemplates = new List<FAReservedTask>();
        private List<string> lIncompatibleSoftware = new List<string>();
        private FATaskHandlerStatus eStatus = FATaskHandlerStatus.STOPPED;
        private bool bReservedTasksEnabled = false;
        private ulong lRamLimit = 0;
        private LogPriority lpTaskLogging = LogPriority.IMPORTANT;
        private LogPriority lpReservedTaskLogging = LogPriority.IMPORTANT;

        /// <summary>
        /// Unlicensed until a licence check passes, so the prepper is added from the first pass.
        /// </summary>
        private static bool bPrepper = true;

        /// <summary>
        /// A stop waits at most this long for the tasks' workers to finish.
        /// </summary>
        private const int iStopWaitMilliseconds = 30000;

        /// <summary>
        /// These virtual methods run from the base constructor. Overrides therefore run before the
        /// body of a derived constructor, and cannot rely on anything that body sets.
        /// </summary>
        public FATaskHandler()
        {
            load();
            loadReservedTaskTemplates();
        }

        #region Overridables

        protected virtual void load()
        {
        }

        protected virtual void loadReservedTaskTemplates()
        {
        }

        protected virtual FATask importTask(XElement n, string sNewName)
        {
            return new FATask(n, sNewName);
        }

        public virtual FATask getTaskTemplate(string sName)
        {
            return new FATask(sName);
        }

        public virtual string getTaskTemplateName()
        {
            return typeof(FATask).Name;
        }

        public virtual FATask getTaskTemplateWithPathSuffix(string sName, string sSuffix, bool bIncrementOptionals = false)
        {
            return getTaskTemplate(sName);
        }

        /// <summary>
        /// Checks run before tasks are started or added; a restricted handler adds its limits.
        /// </summary>
        protected virtual void checkStartConditions(bool bIgnoreRunning)
        {
            // When ignored, the incompatible-software check is skipped entirely. startTask always
            // passes true.
            if (bIgnoreRunning)
            {
                return;
            }

            foreach (string s in lIncompatibleSoftware)
            {
                // GetProcessesByName matches the process name without its extension, so names must
                // be added in that form.
                if (Process.GetProcessesByName(s).Length > 0)
                {
                    throw new FAError_IncompatibleSoftwareRunning(s);
                }
            }
        }

        protected virtual void checkTaskCount(int iCount)
        {
        }

        protected virtual int getReservedTaskLimit()
        {
            // No limit by default. In updateReservedTasks, templates at an index past the limit
            // are treated as disabled, so the order of the templates decides which ones run.
            return Int32.MaxValue;
        }

        #endregion

        #region Licence

        protected void establishLicence(SecureString pid, SecureString salt)
        {
            FALicenced.establish(pid, salt);
        }

        protected void loadLicence()
        {
            FALicenced.loadLicence();
        }

        /// <summary>
        /// Reloads a licence that was replaced, then checks it (the server is asked at most once a
        /// day). Any failure counts as unlicensed.
        /// </summary>
        public static void dailyCheck()
        {
            try
            {
                FALicenced.doReload();
                // checkLicence returning true means licensed, which turns the prepper off.
                bPrepper = !FALicenced.checkLicence();
            }
            catch
            {
                // Any exception, including one thrown by the reload, leaves the handler
                // unlicensed.
                bPrepper = true;
            }
        }

        /// <summary>
        /// True while unlicensed: every task then puts its prepper output first.
        /// </summary>
        public static bool prepper()
        {
            return bPrepper;
        }

        public void setServerAddress(string s)
        {
            FALicenced.setServerAddress(s);
        }

        public void setCredentials(string sEmail, SecureString sPass)
        {
            FALicenced.setCredentials(sEmail, sPass);
        }

        public string getLicenceEmail()
        {
            return FALicenced.getLicenceEmail();
        }

        public string getLicenceExpiry()
        {
            return FALicenced.getLicenceExpiry();
        }

        public string getLicenceData()
        {
            return FALicenced.getLicenceData();
        }

        public void setLicenceData(string s)
        {
            FALicenced.setLicenceData(s);
        }

        public string getLicenceMessage()
        {
            return FALicenced.getLicenceMessage();
        }

        public string getLicenceStatus()
        {
            return FALicenced.getLicenceStatus();
        }

        public void activateLicence()
        {
            FALicenced.activateLicence();
        }

        public void deactivateLicence()
        {
            FALicenced.deactivateLicence();
        }

        #endregion

        #region Import/Export

        protected void addIncompatibleSoftware(string sProcessName)
        {
            lIncompatibleSoftware.Add(sProcessName);
        }

        /// <summary>
        /// Adds the task unless one of the same name is held. Returns whether it was added.
        /// </summary>
        protected bool addTask(FATask t, bool bSaveAfterAdd)
        {
            if (t == null)
            {
                throw new FAError_TaskImportNull();
            }

            // Names are compared ignoring case, so "Job" and "job" clash.
            if (getIndexOfTask(t.getName()) >= 0)
            {
                return false;
            }

            if (!t.isReserved())
            {
                // The count includes the new task, and reserved tasks never count. If this throws,
                // nothing has changed yet.
                checkTaskCount(getNonReservedTaskCount() + 1);
            }

            t.setLoggingPriorityLevel(t.isReserved() ? lpReservedTaskLogging : lpTaskLogging);
            lock (lTasks)
            {
                lTasks.Add(t);
            }
            // Adding a task reshares the memory allocation among all tasks.
            applyMemoryAllocation();

            if (bSaveAfterAdd)
            {
                t.exportToXML("");
            }

            return true;
        }

        /// <summary>
        /// Takes one task element, or an element holding task elements.
        /// </summary>
        public void importFromXML(XElement n, bool bSaveAfterImport = false)
        {
            if (n == null)
            {
                throw new FAError_TaskImportNull();
            }

            string sTask = Languages.getTextLower(LANG.func_noun_task);
            // Element names come from the current language, so the XML must use its lower-case
            // words.
            List<XElement> lTaskElements = new List<XElement>(n.Elements(sTask));

            // An element that is itself a task, or that holds no task children, is imported as one
            // task.
            if (n.Name.LocalName == sTask || lTaskElements.Count == 0)
            {
                lTaskElements.Clear();
                lTaskElements.Add(n);
            }

            foreach (XElement x in lTaskElements)
            {
                XElement xName = x.Element(Languages.getTextLower(LANG.func_noun_name));
                // A task without a name element passes an empty name, which leaves the name in its
                // XML unchanged.
                importFromXML(x, xName == null ? "" : xName.Value, bSaveAfterImport);
            }
        }

        /// <summary>
        /// The task is built under the new name, whatever name its XML holds.
        /// </summary>
        public void importFromXML(XElement n, string sNewName, bool bSaveAfterImport = false)
        {
            if (n == null)
            {
                throw new FAError_TaskImportNull();
            }

            // The copy keeps the caller's XML unchanged when the name is overwritten.
            XElement x = new XElement(n);
            XElement xName = x.Element(Languages.getTextLower(LANG.func_noun_name));

            if (xName != null && sNewName != null && sNewName != "")
            {
                xName.Value = sNewName;
            }

            FATask t;

            try
            {
                t = importTask(x, sNewName);
            }
            catch (FAError_BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new FAError_TaskImportException(sNewName, e.Message, e.StackTrace);
            }

            // A task that clashes by name after being built is thrown away and not held.
            if (!addTask(t, bSaveAfterImport))
            {
                throw new FAError_NonUniqueName(t.getName());
            }
        }

        /// <summary>
        /// Loads every task config found in the task folders below xPath (the processing folder
        /// when empty). A config that fails to load is skipped; the first failure is rethrown once
        /// the others are loaded.
        /// </summary>
        public void loadAllTasksFromXML(string xPath)
        {
            if (xPath == null || xPath == "")
            {
                xPath = FATask.getProcessingFolder();
            }

            DirectoryInfo oFolder = new DirectoryInfo(xPath);

            if (!oFolder.Exists)
            {
                return;
            }

            Exception eFirst = null;

            foreach (DirectoryInfo oTask in oFolder.GetDirectories())
            {
                // The path is <task folder>/<config word>/<config word in lower case>.spc. The
                // folder takes the word as getText returns it, and the file name takes its
                // lower-case form.
                string sConfig = Path.Combine(Path.Combine(oTask.FullName, Languages.getText(LANG.func_noun_config)), Languages.getTextLower(LANG.func_noun_config) + ".spc");

                if (!System.IO.File.Exists(sConfig))
                {
                    continue;
                }

                try
                {
                    XElement x = XDocument.Load(sConfig).Root;
                    XElement xName = x.Element(Languages.getTextLower(LANG.func_noun_name));

                    // Tasks already held are skipped silently rather than failing as duplicates.
                    if (xName != null && getIndexOfTask(xName.Value) >= 0)
                    {
                        continue;
                    }

                    importFromXML(x, xName == null ? "" : xName.Value, false);
                }
                catch (Exception e)
                {
                    if (eFirst == null)
                    {
                        eFirst = e;
                    }
                }
            }

            if (eFirst != null)
            {
                throw eFirst;
            }
        }

        /// <summary>
        /// Validates every task against its type; a task that fails is marked errored and the
        /// first failure is rethrown once all are checked.
        /// </summary>
        public void processAllTaskTypes()
        {
            // The existing count is checked first, so a restricted handler can fail here before
            // any task type is processed.
            checkTaskCount(getNonReservedTaskCount());

            Exception eFirst = null;

            foreach (FATask t in getAllTasks())
            {
                try
                {
                    t.processTaskType();
                }
                catch (Exception e)
                {
                    t.setErrored();
                    if (eFirst == null)
                    {
                        eFirst = e;
                    }
                }
            }

            if (eFirst != null)
            {
                throw eFirst;
            }
        }

        public void saveAllTasksToXML()
        {
            foreach (FATask t in getAllTasks())
            {
                // Reserved and deleted tasks are never written.
                if (!t.isReserved() && !t.isDeleted())
                {
                    t.exportToXML("");
                }
            }
        }

        public void addReservedTaskTemplate(params FAReservedTask[] t)
        {
            foreach (FAReservedTask r in t)
            {
                // Null templates and repeats, as judged by Equals, are skipped.
                if (r != null && !lReservedTemplates.Contains(r))
                {
                    lReservedTemplates.Add(r);
                }
            }
        }

        #endregion

        #region Tasks

        public FATaskHandlerStatus getStatus()
        {
            return eStatus;
        }

        public int getIndexOfTask(string sTaskName)
        {
            lock (lTasks)
            {
                for (int i = 0; i < lTasks.Count; i++)
                {
                    if (String.Equals(lTasks[i].getName(), sTaskName, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        public int getTaskCount()
        {
            // This count includes reserved tasks.
            return lTasks.Count;
        }

        private int getNonReservedTaskCount()
        {
            int iCount = 0;

            foreach (FATask t in getAllTasks())
            {
                if (!t.isReserved())
                {
                    iCount++;
                }
            }

            return iCount;
        }

        public FATask getTask(int index)
        {
            // Indices are positions in the list, so they shift once a task is deleted or a
            // reserved task is removed.
            return lTasks[index];
        }

        public FATask[] getAllTasks()
        {
            lock (lTasks)
            {
                return lTasks.ToArray();
            }
        }

        public FATask getTaskByName(string name)
        {
            int i = getIndexOfTask(name);
            return i >= 0 ? lTasks[i] : null;
        }

        public string[] getAllTaskNames()
        {
            List<string> lNames = new List<string>();

            foreach (FATask t in getAllTasks())
            {
                lNames.Add(t.getName());
            }

            return lNames.ToArray();
        }

        /// <summary>
        /// Purges the task's processing folder on its next pass.
        /// </summary>
        public bool clearUpTaskByName(string name)
        {
            FATask t = getTaskByName(name);

            // Reserved tasks cannot be cleared or deleted by name.
            if (t == null || t.isReserved())
            {
                return false;
            }

            return t.purgeProcessingFolder(false);
        }

        /// <summary>
        /// Takes the task out of the handler and sets it for deletion; its worker finishes the
        /// deletion. Returns the task, or null when no task has that name.
        /// </summary>
        public FATask deleteTaskByName(string name, bool bCleanUp)
        {
            FATask t = getTaskByName(name);

            if (t == null || t.isReserved())
            {
                return null;
            }

            lock (lTasks)
            {
                // The task is removed before it is set for deletion, so a lookup by name no longer
                // finds it while its worker finishes. Memory is then reshared among the tasks that
                // remain.
                lTasks.Remove(t);
            }

            t.setForDeletion(bCleanUp);
            applyMemoryAllocation();
            return t;
        }

        public void setReservedTasksEnabled(bool e)
        {
            // This takes effect on the next start, through updateReservedTasks.
            bReservedTasksEnabled = e;
        }

        #endregion

        #region Start/Stop

        public void startAllTasks(bool bIgnore = false)
        {
            startTasks(getAllTasks(), bIgnore);
        }

        public void startAllTasks(string[] sTaskNames, bool bIgnore = false)
        {
            List<FATask> l = new List<FATask>();

            foreach (string s in sTaskNames)
            {
                FATask t = getTaskByName(s);

                if (t == null)
                {
                    // An unknown name throws before anything starts and before the status changes.
                    throw new FAError_TaskNotRecognised(s);
                }

                l.Add(t);
            }

            startTasks(l.ToArray(), bIgnore);
        }

        public void startAllTasks(int[] i, bool bIgnore = false)
        {
            List<FATask> l = new List<FATask>();

            foreach (int x in i)
            {
                // An index out of range throws before anything starts.
                l.Add(getTask(x));
            }

            startTasks(l.ToArray(), bIgnore);
        }

        /// <summary>
        /// Every task is tried; one that fails is marked errored and the first failure is rethrown
        /// once the rest are started. Enabled reserved tasks are set up over the other tasks and
        /// started with them; disabled ones are taken out.
        /// </summary>
        private void startTasks(FATask[] tasks, bool bIgnore)
        {
            eStatus = FATaskHandlerStatus.STARTING;

            try
            {
                // If the checks or the reserved update fail, the status becomes ERRORED and no
                // task is started.
                checkStartConditions(bIgnore);
                updateReservedTasks();
            }
            catch
            {
                eStatus = FATaskHandlerStatus.ERRORED;
                throw;
            }

            List<FATask> lToStart = new List<FATask>(tasks);

            // Held reserved tasks always start alongside the requested ones, even for a
            // single-task start. Contains keeps a task from being started twice.
            foreach (FATask t in getAllTasks())
            {
                if (t.isReserved() && !lToStart.Contains(t))
                {
                    lToStart.Add(t);
                }
            }

            Exception eFirst = null;

            foreach (FATask t in lToStart)
            {
                try
                {
                    t.start();
                }
                catch (Exception e)
                {
                    t.setErrored();
                    if (eFirst == null)
                    {
                        eFirst = e;
                    }
                }
            }

            if (eFirst != null)
            {
                eStatus = FATaskHandlerStatus.ERRORED;
                throw eFirst;
            }

            eStatus = FATaskHandlerStatus.STARTED;
        }

        private void updateReservedTasks()
        {
            // This list is taken before the loop, so reserved tasks are set up over non-reserved
            // tasks only.
            List<FATask> lNormal = new List<FATask>();

            foreach (FATask t in getAllTasks())
            {
                if (!t.isReserved())
                {
                    lNormal.Add(t);
                }
            }

            for (int i = 0; i < lReservedTemplates.Count; i++)
            {
                FAReservedTask r = lReservedTemplates[i];
                bool bHeld = lTasks.Contains(r);

                if (bReservedTasksEnabled && i < getReservedTaskLimit())
                {
                    // Only a stopped reserved task is re-initialised, so a running one keeps the
                    // task list it started with.
                    if (r.isStopped())
                    {
                        r.initialise(lNormal.ToArray());
                    }

                    if (!bHeld)
                    {
                        // As a reserved task it skips the count check and receives the reserved
                        // logging level.
                        addTask(r, false);
                    }
                }
                else if (bHeld)
                {
                    // The task is stopped before it is taken out of the list.
                    r.stop(true);
                    lock (lTasks)
                    {
                        lTasks.Remove(r);
                    }
                }
            }
        }

        public void stopAllTasks()
        {
            eStatus = FATaskHandlerStatus.STOPPING;

            foreach (FATask t in getAllTasks())
            {
                // The stop is only requested here, with no waiting for the workers.
                t.stop();
            }

            eStatus = FATaskHandlerStatus.STOPPED;
        }

        /// <summary>
        /// Tasks still holding files refuse the stop and keep running.
        /// </summary>
        public void stopAndWaitForAllNonBusyTasks()
        {
            eStatus = FATaskHandlerStatus.STOPPING;
            List<FATask> lStopping = new List<FATask>();

            foreach (FATask t in getAllTasks())
            {
                t.stopIgnoreBusy();

                // Only tasks that accepted the stop are waited for. Busy tasks keep running.
                if (t.isSetToStop())
                {
                    lStopping.Add(t);
                }
            }

            waitForTasks(lStopping.ToArray(), false);
            eStatus = FATaskHandlerStatus.STOPPED;
        }

        public void stopAndWaitForAllTasks(bool bDisableIPOs)
        {
            eStatus = FATaskHandlerStatus.STOPPING;
            waitForTasks(getAllTasks(), bDisableIPOs);
            eStatus = FATaskHandlerStatus.STOPPED;
        }

        /// <summary>
        /// A task refuses a stop while its start is still pending, so the stop is repeated until
        /// each worker has finished or the wait runs out.
        /// </summary>
        private void waitForTasks(FATask[] tasks, bool bDisableIPOs)
        {
            // A 30000 ms limit with 100 ms pauses gives about 300 rounds at most. When the time
            // runs out the method returns without error, and tasks may still be running.
            DateTime dtEnd = DateTime.UtcNow.AddMilliseconds(iStopWaitMilliseconds);
            bool bAllStopped = false;

            while (!bAllStopped && DateTime.UtcNow < dtEnd)
            {
                bAllStopped = true;

                foreach (FATask t in tasks)
                {
                    if (!t.isStopped())
                    {
                        // The stop is requested again in every round until the task reports it has
                        // stopped.
                        t.stop(bDisableIPOs);
                        bAllStopped = false;
                    }
                }

                if (!bAllStopped)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void startTask(int i)
        {
            // Passing true skips the incompatible-software check. Held reserved tasks also start.
            startAllTasks(new int[] { i }, true);
        }

        public void stopTask(int i)
        {
            getTask(i).stop();
        }

        #endregion

        #region Memory and logging

        /// <summary>
        /// The allocation is shared out evenly between the tasks. Zero leaves each task at its
        /// own default.
        /// </summary>
        public void setMemoryAllocation(ulong m)
        {
            lRamLimit = m;
            applyMemoryAllocation();
        }

        private void applyMemoryAllocation()
        {
            FATask[] tasks = getAllTasks();

            // A zero allocation, or having no tasks, changes nothing.
            if (lRamLimit == 0 || tasks.Length == 0)
            {
                return;
            }

            foreach (FATask t in tasks)
            {
                // The share uses integer division: 1000 shared between 3 tasks gives 333 each, and
                // the remaining 1 is unused.
                t.setTotalMemoryLimit(lRamLimit / (ulong)tasks.Length);
            }
        }

        public ulong getRamLimit()
        {
            return lRamLimit;
        }

        public void setTaskLogging(LogPriority lp)
        {
            lpTaskLogging = lp;

            foreach (FATask t in getAllTasks())
            {
                // Reserved tasks keep the reserved level.
                if (!t.isReserved())
                {
                    t.setLoggingPriorityLevel(lp);
                }
            }
        }

        public void setReservedTaskLogging(LogPriority lp)
        {
            lpReservedTaskLogging = lp;

            // Templates that are not currently held are also updated, so they carry this level
            // when they are added.
            foreach (FAReservedTask r in lReservedTemplates)
            {
                r.setLoggingPriorityLevel(lp);
            }
        }

        #endregion
    }
}
