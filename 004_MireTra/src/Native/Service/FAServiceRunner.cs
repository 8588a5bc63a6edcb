/*
 * Entry point for the service executable. With exactly two arguments it installs ("/i") or
 * uninstalls ("/u") the assembly given as the second argument through ManagedInstallerClass,
 * starting the service after install and stopping it before uninstall. Otherwise it hands the
 * local service to ServiceBase.Run, or, when there is none, runs the remote service in-process
 * until its kill time passes. Arguments and failures are appended to a log file in the current
 * working directory.
 */
using MireTra.Agnostic.Branding;
using MireTra.Native.Net;
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;

namespace MireTra.Native.Service
{
    public static class FAServiceRunner
    {
        public static void Run(string[] args, FALocalService l = null, FARemoteService r = null)
        {
            // The relative path resolves against the process's current directory, and each entry
            // starts with "\n\r".
            File.AppendAllText("sp3service.log", "\n\rArg count: " + args.Length);
            foreach (String arg in args)
            {
                File.AppendAllText("sp3service.log", "\n\r" + arg);
            }
            // Any other argument count falls through to running a service. The switch is compared
            // in lower case, so "/I" and "/U" work too.
            if (args.Length == 2)
            {
                String file = args[1];
                if (args[0].ToLower() == "/i")
                {
                    try
                    {
                        ManagedInstallerClass.InstallHelper(new[] { file });
                        ServiceController controller = new ServiceController(MireTra_Flavour_Detail.getServiceName());
                        if (controller.Status != ServiceControllerStatus.Running)
                        {
                            controller.Start();
                            // WaitForStatus throws if the service is not running within 30
                            // seconds, and the catch below logs that exception like any other
                            // install failure.
                            controller.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 30));
                        }
                    }
                    catch (Exception e)
                    {
                        // here we are just logging to a local file
                        File.AppendAllText("sp3service.log", "\n\rName : "+ e.GetType().FullName);
                        File.AppendAllText("sp3service.log", "\n\rException: " + e.Message);
                        File.AppendAllText("sp3service.log", "\n\rStack: " + e.StackTrace);
                        // A type-load failure carries its individual causes in LoaderExceptions,
                        // so each cause's message and stack are logged with a running number.
                        if (e is ReflectionTypeLoadException)
                        {
                            int j1 = 1;
                            foreach (Exception x in ((ReflectionTypeLoadException)e).LoaderExceptions)
                            {
                                File.AppendAllText("sp3service.log", "\n\rName : " + e.GetType().FullName);
                                File.AppendAllText("sp3service.log", "\n\rException " + j1 + ": " + x.Message);
                                File.AppendAllText("sp3service.log", "\n\rStack " + j1 + ": " + x.StackTrace);
                                j1++;
                            }
                        }
                        // Walks the InnerException chain, logging a depth number starting at 1 and
                        // the loader exceptions of any type-load failure found there.
                        e = e.InnerException;
                        int x1 = 1;
                        while (e != null)
                        {
                            File.AppendAllText("sp3service.log", "\n\rException Depth: " + x1);
                            if (e is ReflectionTypeLoadException)
                            {
                                int j1 = 1;
                                foreach (Exception x in ((ReflectionTypeLoadException)e).LoaderExceptions)
                                {
                                    File.AppendAllText("sp3service.log", "\n\rName " + j1 + ": " + e.GetType().FullName);
                                    File.AppendAllText("sp3service.log", "\n\rException " + j1 + ": " + x.Message);
                                    File.AppendAllText("sp3service.log", "\n\rStack " + j1 + ": " + x.StackTrace);
                                    j1++;
                                }
                            }
                            e = e.InnerException;
                            x1++;
                        }
                    }
                }
                else if (args[0].ToLower() == "/u")
                {
                    try
                    {
                        ServiceController controller = new ServiceController(MireTra_Flavour_Detail.getServiceName());
                        // The service is stopped, with up to two and a half minutes allowed,
                        // before it is uninstalled. Any failure in this branch is swallowed with
                        // nothing logged.
                        if (controller.Status != ServiceControllerStatus.Stopped)
                        {
                            controller.Stop();
                            controller.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 2, 30));
                        }

                        ManagedInstallerClass.InstallHelper(new[] { "/u", file });
                    }
                    catch
                    {

                    }
                }
            }
            else if (l != null)
            {
                try
                {
                    File.AppendAllText("sp3service.log", "\n\rRunning Service");
                    // ServiceBase.Run blocks until the service stops. When both services are
                    // passed, only the local one runs.
                    ServiceBase.Run(l);
                }
                catch (Exception e)
                {
                    // here we are just logging to a local file
                    File.AppendAllText("sp3service.log", "\n\r" + e.Message + "\r\n" + e.StackTrace);
                }
            }
            else if (r != null)
            {
                // Arguments containing a slash or backslash, such as switches and paths, are
                // dropped; from "/x", "a\\b" and "job", only "job" reaches OnStart.
                List<string> l1 = new List<string>();
                foreach (string s in args)
                {
                    if (!s.Contains("/") && !s.Contains("\\"))
                    {
                        l1.Add(s);
                    }
                }
                r.OnStart(l1.ToArray());
                // The kill time is read again every second, so a later kill time returned mid-run
                // extends the wait.
                while (r.getKillTime() > DateTime.Now)
                {
                    Thread.Sleep(1000);
                }
                // OnStop runs once, after the kill time has passed.
                r.OnStop();
            }
        }
    }
}
