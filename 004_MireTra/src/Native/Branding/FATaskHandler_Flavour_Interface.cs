/*
 * Wraps one FATaskHandler, given to the constructor, behind a flat set of methods for importing,
 * loading and saving tasks, starting and stopping them, querying tasks and templates, licensing
 * and memory and logging settings. Every method forwards its arguments to that handler and returns
 * its result unchanged, and the class keeps no state of its own besides the handler reference.
 * Only loadAllTasksFromXML makes two calls, loading and then processing task types. Some wrappers
 * reach handler methods under different names, so a change to the handler's API must be matched
 * here by call, not by name.
 */
using MireTra.Agnostic.Logging;
using MireTra.Native.Tasks;
using System.Security;
using System.Xml.Linq;

namespace MireTra.Native.Branding
{
    public class FATaskHandler_Flavour_Interface
    {
        /// <summary>
        /// Set once in the constructor and never reassigned in this class; every method depends on
        /// it.
        /// </summary>
        private FATaskHandler faTasks;

        public FATaskHandler_Flavour_Interface(FATaskHandler tHandler)
        {
            faTasks = tHandler;
        }

        #region Import/Export Interface

        public void importFromXML(XElement n, bool bSaveAfterImport = false)
        {
            faTasks.importFromXML(n, bSaveAfterImport);
        }

        /// <summary>
        /// Same as the overload above, but passes sNewName through to the handler as well.
        /// </summary>
        public void importFromXML(XElement n, string sNewName, bool bSaveAfterImport = false)
        {
            faTasks.importFromXML(n, sNewName, bSaveAfterImport);
        }

        /// <summary>
        /// Task types are processed only after the load returns, so the processing step sees the
        /// tasks just read from xPath.
        /// </summary>
        public void loadAllTasksFromXML(string xPath)
        {
            faTasks.loadAllTasksFromXML(xPath);
            faTasks.processAllTaskTypes();
        }

        public void addReservedTaskTemplate(params FAReservedTask[] t)
        {
            faTasks.addReservedTaskTemplate(t);
        }

        #endregion

        #region Main thread control interface

        /// <summary>
        /// OnStart and OnContinue make the same call with the same flag, so resuming runs exactly
        /// the start path.
        /// </summary>
        public void OnStart(bool bIgnore = false)
        {
            faTasks.startAllTasks(bIgnore);
        }

        /// <summary>
        /// Pausing calls stopAllTasks, while OnStop calls stopAndWaitForAllTasks(false); keep them
        /// apart if callers rely on the difference.
        /// </summary>
        public void OnPause()
        {
            faTasks.stopAllTasks();
        }

        public void OnContinue(bool bIgnore = false)
        {
            faTasks.startAllTasks(bIgnore);
        }

        public void OnStop()
        {
            // Makes the same call as stopAndWaitForAllTasks below, so the two are interchangeable.
            faTasks.stopAndWaitForAllTasks(false);
        }

        /// <summary>
        /// Takes no path, unlike loadAllTasksFromXML, so the handler decides where the tasks are
        /// saved.
        /// </summary>
        public void saveAllTasksToXML()
        {
            faTasks.saveAllTasksToXML();
        }

        #endregion

        #region FATaskHandler Get Set for outside core

        public FATaskHandlerStatus getStatus()
        {
            return faTasks.getStatus();
        }

        public int getIndexOfTask(string sTaskName)
        {
            // The index returned here is what getTask, startTask and stopTask take.
            return faTasks.getIndexOfTask(sTaskName);
        }

        public int getTaskCount()
        {
            return faTasks.getTaskCount();
        }

        public FATask getTask(int index)
        {
            return faTasks.getTask(index);
        }

        public FATask[] getAllTasks()
        {
            return faTasks.getAllTasks();
        }

        public FATask getTaskByName(string name)
        {
            return faTasks.getTaskByName(name);
        }

        public string[] getAllTaskNames()
        {
            return faTasks.getAllTaskNames();
        }

        public bool clearUpTaskByName(string name)
        {
            return faTasks.clearUpTaskByName(name);
        }

        public FATask deleteTaskByName(string name, bool bCleanUp)
        {
            // bCleanUp is passed straight through; the removed task, as returned by the handler,
            // goes back to the caller.
            return faTasks.deleteTaskByName(name, bCleanUp);
        }

        public FATask getTaskTemplate(string name)
        {
            return faTasks.getTaskTemplate(name);
        }

        public string getTaskTemplateName()
        {
            return faTasks.getTaskTemplateName();
        }

        /// <summary>
        /// Forwards to getTaskTemplateWithPathSuffix, so the suffix goes to the handler's
        /// path-suffix variant.
        /// </summary>
        public FATask getTaskTemplateWithSuffix(string name, string sSuffix, bool bIncrementOptionals = false)
        {
            return faTasks.getTaskTemplateWithPathSuffix(name, sSuffix, bIncrementOptionals);
        }

        public void setReservedTasksEnabled(bool e)
        {
            faTasks.setReservedTasksEnabled(e);
        }

        public void setServerAddress(string s)
        {
            faTasks.setServerAddress(s);
        }

        public void setCredentials(string email, SecureString pass)
        {
            // The SecureString is handed over as the same object, not copied or converted here.
            faTasks.setCredentials(email, pass);
        }

        public string getLicenceEmail()
        {
            return faTasks.getLicenceEmail();
        }

        public string getLicenceExpiry()
        {
            return faTasks.getLicenceExpiry();
        }

        public string getLicenceData()
        {
            return faTasks.getLicenceData();
        }

        public void setLicenceData(string s)
        {
            faTasks.setLicenceData(s);
        }

        public string getLicenceMessage()
        {
            return faTasks.getLicenceMessage();
        }

        public string getLicenceStatus()
        {
            return faTasks.getLicenceStatus();
        }

        public void activateLicence()
        {
            faTasks.activateLicence();
        }

        public void deactivateLicence()
        {
            faTasks.deactivateLicence();
        }

        public void startAllTasks(bool bIgnore = false)
        {
            faTasks.startAllTasks(bIgnore);
        }

        /// <summary>
        /// Three overloads choose the tasks to start: all of them, a list of names, or a list of
        /// indices.
        /// </summary>
        public void startAllTasks(string[] sTaskNames, bool bIgnore = false)
        {
            faTasks.startAllTasks(sTaskNames, bIgnore);
        }

        public void startAllTasks(int[] i, bool bIgnore = false)
        {
            faTasks.startAllTasks(i, bIgnore);
        }

        public void stopAllTasks()
        {
            faTasks.stopAllTasks();
        }

        public void stopAndWaitForAllNonBusyTasks()
        {
            faTasks.stopAndWaitForAllNonBusyTasks();
        }

        public void stopAndWaitForAllTasks()
        {
            faTasks.stopAndWaitForAllTasks(false);
        }

        public void startTask(int i)
        {
            faTasks.startTask(i);
        }

        public void stopTask(int i)
        {
            faTasks.stopTask(i);
        }

        public void setMemoryAllocation(ulong m)
        {
            faTasks.setMemoryAllocation(m);
        }

        /// <summary>
        /// Reads getRamLimit, not a getter named after setMemoryAllocation, so the value may differ
        /// from what was last set.
        /// </summary>
        public ulong getMemoryAllocation()
        {
            return faTasks.getRamLimit();
        }

        public void setTaskLogging(LogPriority lp)
        {
            faTasks.setTaskLogging(lp);
        }

        /// <summary>
        /// Reserved tasks have their own log priority, separate from setTaskLogging.
        /// </summary>
        public void setReservedTaskLogging(LogPriority lp)
        {
            faTasks.setReservedTaskLogging(lp);
        }

        #endregion
    }
}
