using System;
using System.Xml.Linq;

using MireTra.Agnostic.Branding;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Net;

using MireTra.Native.Branding;
using MireTra.Native.Net.Functions.Base;
using MireTra.Native.Net.Functions.Templates;

namespace MireTra.Native.Net
{
    /// <summary>
    /// The service's HTTP listener: the listener life of FAHTTPListener plus the registry of the
    /// HTTP function templates and the service log.
    /// </summary>
    public class FANativeHTTPListener : FAHTTPListener
    {
        /// <summary>
        /// Each listener has its own registry, while the log below is shared by all instances.
        /// </summary>
        private FAHTTP_FunctionManager fFunctions = new FAHTTP_FunctionManager();

        /// <summary>
        /// Created on first use under oLogLock, so concurrent first calls produce only one log.
        /// </summary>
        private static FALog fLog = null;
        private static readonly object oLogLock = new object();

        public FANativeHTTPListener(int familyPort)
            : base(familyPort)
        {
        }

        /// <summary>
        /// Registers every function template. A name already registered keeps its first template.
        /// </summary>
        public void initialise()
        {
            // Because a repeated name keeps its first template, calling initialise again leaves
            // the registry unchanged.
            fFunctions.addFunctions(
                new FAHTTPFunc_about(),
                new FAHTTPFunc_busy(),
                new FAHTTPFunc_handshake(),
                new FAHTTPFunc_listFunctions(),
                new FAHTTPFunc_man(),
                new FAHTTPFunc_getStatus(),
                new FAHTTPFunc_getServiceStatus(),
                new FAHTTPFunc_getDetailedTaskStatus(),
                new FAHTTPFunc_getTasks(),
                new FAHTTPFunc_start(),
                new FAHTTPFunc_stop(),
                new FAHTTPFunc_startTask(),
                new FAHTTPFunc_stopTask(),
                new FAHTTPFunc_startIPO(),
                new FAHTTPFunc_stopIPO(),
                new FAHTTPFunc_startStackLogger(),
                new FAHTTPFunc_stopStackLogger(),
                new FAHTTPFunc_clearIPOErrors(),
                new FAHTTPFunc_getError(),
                new FAHTTPFunc_setConfig(),
                new FAHTTPFunc_deleteConfig(),
                new FAHTTPFunc_clearUpConfig(),
                new FAHTTPFunc_importConfigs(),
                new FAHTTPFunc_purgeTasksFolder(),
                new FAHTTPFunc_getBlankIPO(),
                new FAHTTPFunc_getBlankIPOTriggers(),
                new FAHTTPFunc_getBlankTask(),
                new FAHTTPFunc_getBlankTaskTemplate(),
                new FAHTTPFunc_getBlankTaskTemplates(),
                new FAHTTPFunc_getTaskTemplateName(),
                new FAHTTPFunc_getIPONames(),
                new FAHTTPFunc_getAllEnums(),
                new FAHTTPFunc_getSpecialCharacters(),
                new FAHTTPFunc_getExampleFileVars(),
                new FAHTTPFunc_getInputSupportedFileTypes(),
                new FAHTTPFunc_getPrinterSupportedFileTypes(),
                new FAHTTPFunc_getAllPaperSizesByPrinter(),
                new FAHTTPFunc_getSupportedLanguages(),
                new FAHTTPFunc_setMemUsage(),
                new FAHTTPFunc_setTaskLogging(),
                new FAHTTPFunc_setReservedTaskLogging(),
                new FAHTTPFunc_setCredentials(),
                new FAHTTPFunc_setLicenceFile(),
                new FAHTTPFunc_activateLicence(),
                new FAHTTPFunc_deactivateLicence(),
                new FAHTTPFunc_getLicenceFile(),
                new FAHTTPFunc_checkLicence(),
                new FAHTTPFunc_licStatus(),
                new FAHTTPFunc_licMessage(),
                new FAHTTPFunc_getTempPasswordLicence()
            );
        }

        /// <summary>
        /// A start clears the kill time a previous stop set, so a restarted listener keeps
        /// serving.
        /// </summary>
        public override string OnStart(string[] args)
        {
            // The far-future value stands for no kill time. It is set before base.OnStart so that
            // the listener does not start under the kill time left by the last stop.
            setKillTime(new DateTime(9999, 12, 30));
            return base.OnStart(args);
        }

        #region Function registry

        /// <summary>
        /// Because t is passed by ref, whatever the function assigns to it reaches the caller.
        /// </summary>
        public XDocument executeFunction(string sFuncName, bool bHTML, ref FATaskHandler_Flavour_Interface t, object[] args)
        {
            return fFunctions.execute(sFuncName, bHTML, ref t, args);
        }

        /// <summary>
        /// This form is for functions called without a task handler.
        /// </summary>
        public XDocument executeFunction(string sFuncName, bool bHTML, params object[] args)
        {
            return fFunctions.execute(sFuncName, bHTML, args);
        }

        public bool functionLoaded(string sFuncName)
        {
            return fFunctions.contains(sFuncName);
        }

        public FAHTTP_Function[] getAllLoadedFunctions()
        {
            return fFunctions.getAllFunctions();
        }

        #endregion

        #region Logging

        /// <summary>
        /// The service log lives in the service folder, where the log archivist collects it.
        /// </summary>
        private static FALog getLog()
        {
            // The check and the creation both happen inside the lock. Otherwise two first callers
            // could each create a log.
            lock (oLogLock)
            {
                if (fLog == null)
                {
                    // The log is named after the service and written to the service's special
                    // folder.
                    fLog = new FALog(MireTra_Flavour_Detail.getServiceName(), FAFileFunctions.getSpecialFolder(MireTra_Flavour_Detail.getServiceName()), Languages.getText(LANG.func_noun_service));
                    fLog.setServiceName(MireTra_Flavour_Detail.getServiceName());
                }
                return fLog;
            }
        }

        /// <summary>
        /// These are static, so code without a listener instance can log. The first call of any of
        /// them creates the log.
        /// </summary>
        public static void information(string message, params string[] args)
        {
            getLog().information(message, args);
        }

        public static void important(string message, params string[] args)
        {
            getLog().important(message, args);
        }

        public static void warning(string message, params string[] args)
        {
            getLog().warning(message, args);
        }

        public static void error(string message, params string[] args)
        {
            getLog().error(message, args);
        }

        public static void development(string message, params string[] args)
        {
            getLog().development(message, args);
        }

        #endregion
    }
}
