using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using SilentPrint;

namespace Service.Tests
{
    /// <summary>
    /// Starts the remote service in this process as Program's /r mode does (FAFlavours, OnStart with
    /// the filtered arguments), on a free port, with the licence server address at 127.0.0.1 where
    /// nothing listens. The settings file it rewrites is put back once it has started and again
    /// when it stops.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        public const string SettingsPath = "/usr/share/SilentPrint3/config.spc";
        private readonly string sSavedSettings;

        public FARemoteService_SilentPrint_Business Service { get; }
        public string BaseUrl { get; }

        public ServiceFixture()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath));
            sSavedSettings = File.Exists(SettingsPath) ? File.ReadAllText(SettingsPath) : null;
            File.WriteAllText(SettingsPath, "<settings><address>http://127.0.0.1:1/lic/</address></settings>");

            int iPort = 17183;
            while (!isFree(iPort))
            {
                iPort++;
            }

            Family.setFlavourDetails();
            Service = FAFlavours.getNewRemoteService();
            Service.OnStart(new[] { iPort.ToString() });
            // The service has read its settings and written them back with this run's port
            putBackSettings();
            BaseUrl = "http://127.0.0.1:" + iPort + "/";

            for (int i = 0; i < 100; i++)
            {
                try { Get("http_func_handshake/up"); break; }
                catch (WebException) { Thread.Sleep(100); }
            }
        }

        /// <summary>Asks again for up to 15 seconds</summary>
        public static bool WaitFor(Func<bool> test)
        {
            for (int i = 0; i < 150 && !test(); i++)
            {
                Thread.Sleep(100);
            }
            return test();
        }

        private static bool isFree(int iPort)
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, iPort);
            try { l.Start(); return true; }
            catch (SocketException) { return false; }
            finally { l.Stop(); }
        }

        public XElement Get(string sPath)
        {
            using (System.Net.WebClient w = new System.Net.WebClient())
            {
                return XDocument.Parse(w.DownloadString(BaseUrl + sPath)).Root;
            }
        }

        public XElement Post(string sPath, string sBody)
        {
            using (System.Net.WebClient w = new System.Net.WebClient())
            {
                return XDocument.Parse(w.UploadString(BaseUrl + sPath, sBody)).Root;
            }
        }

        public void Dispose()
        {
            Service.setKillTime(DateTime.Now);
            Service.OnStop();
            putBackSettings();
        }

        private void putBackSettings()
        {
            if (sSavedSettings != null)
            {
                File.WriteAllText(SettingsPath, sSavedSettings);
            }
            else
            {
                File.Delete(SettingsPath);
            }
        }
    }
}
