/*
 * Wraps System.Diagnostics calls for counting local or remote processes by name, launching a child
 * process, finding the current executable, and inspecting the call stack. The methods are static
 * and share no state. The yes/no checks just call their count counterparts. getStackTraceSize and
 * getStackTraceFunctions skip frames the same way, so with the same offset the size matches the
 * number of lines listed.
 */
using System;
using System.Diagnostics;
using MireTra.Agnostic.File;
using System.Collections.Generic;
using MireTra.Agnostic.Branding;

namespace MireTra.Agnostic
{
    /// <summary>
    /// Static class exposing functions relating to local and remotely running
    /// Operating system processes
    /// </summary>
    public class FAProcessFunctions
    {

        /// <summary>
        /// Checks if a local process is running by name
        /// </summary>
        /// <param name="sProcessName"></param>
        /// <returns></returns>
        public static bool isLocalProcessRunning(String sProcessName)
        {
            return FAProcessFunctions.countLocalProcessRunning(sProcessName) > 0;
        }

        /// <summary>
        /// Counts how many instances of a process are running
        /// </summary>
        /// <param name="sProcessName"></param>
        /// <returns></returns>
        public static int countLocalProcessRunning(String sProcessName)
        {
            // Process.GetProcessesByName expects a name without its extension. Replace removes
            // every ".exe", so "tool.exe" becomes "tool" and "a.exe.exe" becomes "a".
            sProcessName = sProcessName.Replace(".exe", "");

            Process[] arrP = Process.GetProcessesByName(sProcessName);
            return arrP.Length;
        }

        /// <summary>
        /// Checks if a remote process is running by name
        /// </summary>
        /// <param name="sProcessName"></param>
        /// <returns></returns>
        public static bool isRemoteProcessRunning(String sProcessName, String sComputerNameOrIP)
        {
            return FAProcessFunctions.countRemoteProcessRunning(sProcessName, sComputerNameOrIP) > 0;
        }

        /// <summary>
        /// Counts how many instances of a process are running
        /// </summary>
        /// <param name="sProcessName"></param>
        /// <returns></returns>
        public static int countRemoteProcessRunning(String sProcessName, String sComputerNameOrIP)
        {
            sProcessName = sProcessName.Replace(".exe", "");

            // This is the same lookup as the local count, run against the named machine, with the
            // name stripped the same way.
            Process[] arrP = Process.GetProcessesByName(sProcessName, sComputerNameOrIP);
            return arrP.Length;
        }

        /// <summary>
        /// fires off an executable
        /// </summary>
        /// <param name="sExecutablePath"></param>
        /// <param name="args"></param>
        public static int launchExecutableWithArgs(String sExecutablePath, bool bAsync = false, params String[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo(sExecutablePath);
            String sArgs = "";
            // Arguments are joined with one space after each and no quoting, so {"-a", "b c"}
            // becomes "-a b c ", which the child sees as three arguments.
            foreach (String s in args)
            {
                sArgs = sArgs + s + " ";
            }
            psi.Arguments = sArgs;
            // UseShellExecute must be false for the standard stream redirections below to be
            // allowed.
            psi.UseShellExecute = false;
            psi.ErrorDialog = false;
            psi.RedirectStandardError = true;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.CreateNoWindow = true;
            psi.WindowStyle = ProcessWindowStyle.Hidden;

            int iExitResult = -1;

            using (Process p = Process.Start(psi))
            {
                // In async mode the process is started and left running. The using block only
                // releases the Process object, and the method returns -1.
                if (!bAsync)
                {
                    // Closing stdin and starting async reads on both output pipes keeps the child
                    // from blocking on a full pipe before it exits. No data handlers are attached
                    // here, so the lines read are discarded.
                    p.StandardInput.Close();
                    p.BeginOutputReadLine();
                    p.BeginErrorReadLine();
                    p.WaitForExit();
                    iExitResult = p.ExitCode;
                }
            }

            return iExitResult;
        }

        public static String getExecutableName()
        {
            return System.IO.Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName);
        }

        /// <summary>
        /// Adds the build number minus one, as days, to the fixed base date in the code. It then
        /// returns whether the local time now is still before that day. For example, build number 1
        /// gives the base date itself.
        /// </summary>
        public static bool marw()
        {
            int iBN = FAFileFunctions.getBuildNumber();
            DateTime dAfterCompile = new DateTime(2000, 1, 1);
            dAfterCompile = dAfterCompile.AddDays(iBN-1);
            return DateTime.Now < dAfterCompile;
        }


        /// <summary>
        /// get the directory of the executable
        /// </summary>
        /// <returns></returns>
        public static String getCurrentExecutableDirectory()
        {
            return System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
        }

        /// <summary>
        /// get the plain full path of the executable
        /// </summary>
        /// <returns></returns>
        public static String getCurrentExecutablePath()
        {
            return System.IO.Path.GetFullPath(Process.GetCurrentProcess().MainModule.FileName);
        }

        /// <summary>
        /// Frame 0 is this method and frame 1 is its caller. The loop counts how many deeper frames
        /// run the caller's method, so the out value is the caller's recursion depth (1 if it does
        /// not recur). The return value is the whole frame count.
        /// </summary>
        public static int getMethodCountInStackTrace(out int iMethodCount)
        {
            StackTrace sTrace = new StackTrace();
            IntPtr recurringMethodHandle = sTrace.GetFrame(1).GetMethod().MethodHandle.Value;
            iMethodCount = 1;
            for (int iX = 2; iX < sTrace.FrameCount; iX++)
            {
                if (sTrace.GetFrame(iX).GetMethod().MethodHandle.Value == recurringMethodHandle)
                {
                    iMethodCount++;
                }
            }
            return sTrace.FrameCount;
        }

        public static String[] getStackTraceFunctions(int iOffset = 0)
        {
            // Skipping one frame leaves this method out. iOffset then drops that many further
            // frames, so an offset of 1 starts the listing at the caller's caller. The true flag
            // is what makes file names and line numbers available.
            StackTrace sTrace = new StackTrace(1, true);

            Queue<String> qOfStrings = new Queue<string>();
            for (int i = 0; i < sTrace.FrameCount; i++)
            {
                if (i >= iOffset)
                {
                    System.Diagnostics.StackFrame f = sTrace.GetFrame(i); 
                    String strInfo = f.GetMethod().ToString();
                    if (f.GetFileName() != "")
                    {
                        strInfo = strInfo + " at " + f.GetFileName() + " : " + f.GetFileLineNumber();
                    }
                    qOfStrings.Enqueue(strInfo);
                }
            }
            return qOfStrings.ToArray();
        }

        /// <summary>
        /// Counts the frames above this method, minus iOffset. FAStackLogger.testStack passes 1, so
        /// the value matches the listing it then takes with getStackTraceFunctions(1).
        /// </summary>
        public static int getStackTraceSize(int iOffset=0)
        {
            StackTrace sTrace = new StackTrace(1, false);
            return sTrace.FrameCount - iOffset;
        }
    }
}
