// Stand-in for UWS.Configuration, the registry API of the Windows web server that hosted the
// web client. Only the members the tray calls are here. Its registry holds one application, the
// server's explorer application, which answers on the host and port where this installation's
// web client host serves the site. Host and port come from the program's appSettings
// ("UWS.Host", "UWS.Port"); without them 127.0.0.1 and 8080 are used.
using System;
using System.Collections.Generic;
using System.Configuration;

namespace UWS.Configuration
{
    /// <summary>
    /// Identifiers of the applications the web server registers for itself.
    /// </summary>
    public static class AppPoolRegistrationHelper
    {
        public static readonly Guid LegacyCassiniExplorerAppID = new Guid("3f2f7cbe-3a6c-4b59-9d4e-5b1a7c0e2d61");
    }

    /// <summary>
    /// One registered web application: where it listens and under which path.
    /// </summary>
    public class WebAppConfigEntry
    {
        public Guid ApplicationID { get; private set; }
        public int ListenPort { get; private set; }
        public string VirtualDirectory { get; private set; }

        public WebAppConfigEntry(Guid appID, int port, string virtualDirectory)
        {
            ApplicationID = appID;
            ListenPort = port;
            VirtualDirectory = virtualDirectory;
        }

        /// <summary>
        /// The address of the application on each of the given hosts, ending in "/".
        /// </summary>
        public string[] GetBrowseUrls(string[] hosts)
        {
            List<string> urls = new List<string>();
            foreach (string host in hosts)
            {
                string dir = VirtualDirectory.Trim('/');
                urls.Add(string.Format("http://{0}:{1}/{2}", host, ListenPort, dir.Length > 0 ? dir + "/" : ""));
            }
            return urls.ToArray();
        }
    }

    /// <summary>
    /// The web server's registry of applications.
    /// </summary>
    public static class Metabase
    {
        private static string Setting(string key, string fallback)
        {
            string value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        /// <summary>
        /// The host name the server answers on. The flag asks for the host used by iOS clients;
        /// this server answers on one host only.
        /// </summary>
        public static string GetDefaultHost(bool isIOS)
        {
            return Setting("UWS.Host", "127.0.0.1");
        }

        /// <summary>
        /// The registered application with this ID, or null when none is registered under it.
        /// </summary>
        public static WebAppConfigEntry FindApplication(Guid appID)
        {
            if (appID == AppPoolRegistrationHelper.LegacyCassiniExplorerAppID)
            {
                return new WebAppConfigEntry(appID, Convert.ToInt32(Setting("UWS.Port", "8080")), "/");
            }
            return null;
        }
    }
}
