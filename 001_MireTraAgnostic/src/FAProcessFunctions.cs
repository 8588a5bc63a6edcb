/*
 * Static process helpers that count processes by name on this or another machine, read the running
 * executable's name, folder and path, and inspect the current call stack. The stack helpers skip
 * their own frame so that results describe the caller. FAStackLogger calls getStackTraceSize and
 * getStackTraceFunctions with an offset of 1 so that its own frame is skipped as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Diagnostics;
using System.IO;

namespace MireTra.Agnostic
{
	public class FAProcessFunctions
	{
	#region Running Local Processes

		public static bool isLocalProcessRunning(string sProcessName)
		{
			return countLocalProcessRunning(sProcessName) > 0;
		}
		/// <summary>
		/// Removes every ".exe" occurrence, since GetProcessesByName matches names without the
		/// extension.
		/// </summary>
		public static int countLocalProcessRunning(string sProcessName)
		{
			sProcessName = sProcessName.Replace(".exe", "");
			Process[] procs = Process.GetProcessesByName(sProcessName);
			return procs.Length;
		}
		public static bool isRemoteProcessRunning(string sProcessName, string sComputerNameOrIP)
		{
			return countRemoteProcessRunning(sProcessName, sComputerNameOrIP) > 0;
		}
		public static int countRemoteProcessRunning(string sProcessName, string sComputerNameOrIP)
		{
			sProcessName = sProcessName.Replace(".exe", "");
			Process[] procs = Process.GetProcessesByName(sProcessName, sComputerNameOrIP);
			return procs.Length;
		}

		public static string getExecutableName()
		{
			return Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName);
		}

		public static bool marw()
		{
			int iBuild = MireTra.Agnostic.File.FAFileFunctions.getBuildNumber();
			DateTime dt = new DateTime(2000, 01, 01);
			dt = dt.AddDays(iBuild + 30);
			return dt < DateTime.Now;
		}

		public static string getCurrentExecutableDirectory()
		{
			return Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
		}

		public static string getCurrentExecutablePath()
		{
			return Path.GetFullPath(Process.GetCurrentProcess().MainModule.FileName);
		}

		/// <summary>
		/// Frame 1 is the caller of this method. The loop counts how many frames further up run the
		/// same method, starting at 1 for the caller itself, so a method nested three deep in
		/// itself gets 3. The return value is the total frame count, including this method's own
		/// frame.
		/// </summary>
		public static int getMethodCountInStackTrace(out int iMethodCount)
		{
			StackTrace st = new StackTrace();
			IntPtr i = st.GetFrame(1).GetMethod().MethodHandle.Value;
			iMethodCount = 1;
			// The calling method itself is already counted
			for(int iTemp = 2; iTemp < st.FrameCount; iTemp++)
			{
				if(st.GetFrame(iTemp).GetMethod().MethodHandle.Value == i)
					iMethodCount++;
			}
			return st.FrameCount;
		}

		/// <summary>
		/// Starting the trace at frame 1 excludes this method, and iOffset drops that many more
		/// frames from the top. The file name and line number are appended only when symbols supply
		/// them.
		/// </summary>
		public static string[] getStackTraceFunctions(int iOffset = 0)
		{
			StackTrace st = new StackTrace(1, true);
			Queue<string> qStrs = new Queue<string>();

			for(int iTemp = 0; iTemp < st.FrameCount; iTemp++)
			{
				if(iTemp < iOffset)
					continue;

				StackFrame sf = st.GetFrame(iTemp);
				string s = sf.GetMethod().ToString();
				if(!string.IsNullOrEmpty(sf.GetFileName()))
					s = s + " at " + sf.GetFileName() + " : " + sf.GetFileLineNumber();
				qStrs.Enqueue(s);
			}
			return qStrs.ToArray();
		}

		public static int getStackTraceSize(int iOffset = 0)
		{
			StackTrace st = new StackTrace(1);
			return st.FrameCount - iOffset;
		}

	#endregion
	}
}
