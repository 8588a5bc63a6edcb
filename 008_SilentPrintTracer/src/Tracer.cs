/*
 * Static file logger gated by a numeric level. Init stores the log path, maps "off", "error" and
 * "full" to levels 0, 1 and 2, and rotates an oversized file. Trace writes only at level 2; Error
 * writes at level 1 or above. Each write takes m_Lock, appends one line built by Format, and then
 * calls CheckLogFileSize while still holding the lock. Init should run first, because the path
 * starts empty.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Threading;
using System.Web.SessionState;
using System.Runtime.InteropServices;

namespace SilentPrintTracer
{
	public class Tracer
	{
		/// <summary>
		/// 0 writes nothing, 1 writes errors only, 2 writes everything.
		/// </summary>
		public static int nTraceLevel = 0;
		private static string strLogFilePath = "";
		private static Object m_Lock = new Object();

		[DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId")]
		private static extern IntPtr GetCurrentThreadId();
	
		public static string Init(string stLevel, string strFilePath)
		{
			string strErr="";

			try
			{
				Monitor.Enter(m_Lock);

				strLogFilePath = strFilePath;
				
				if (!string.IsNullOrEmpty(stLevel))
				{
					// Any other value leaves the previous level unchanged.
					switch (stLevel.ToLower())
					{
						case "off":
							nTraceLevel = 0;
							break;
						case "error":
							nTraceLevel = 1;
							break;
						case "full":
							nTraceLevel = 2;
							break;
					}
				}

				FileInfo fi = new FileInfo(strLogFilePath); 

				if (fi.Exists && fi.Length > 10000000) //10MB
				{
					// rename to the current date and time
					
					string strFileNewName = strLogFilePath.Replace(Path.GetExtension(strLogFilePath), " " + DateTime.Now.ToString("u").Replace("Z", "").Replace(':', '.')) + Path.GetExtension(strLogFilePath);

					// For example, with the path C:\logs\app.log and the "u" time 2010-09-07
					// 09:42:41Z, the file becomes C:\logs\app 2010-09-07 09.42.41.log.
					File.Move(strFilePath, strFileNewName);

					// Make sure that the number of back-up files =< 10

					DirectoryInfo di = new DirectoryInfo(Path.GetDirectoryName(strLogFilePath));
				
					// The pattern matches the live file as well as every renamed backup that
					// shares its base name.
					FileInfo[] filesInfo = di.GetFiles(Path.GetFileNameWithoutExtension(strLogFilePath) + "*");

					if (filesInfo.Length > 10) // one is the 'live' file, so 9
					{
						// Sort by file name = date so the 'oldest first'
						
						Array.Sort(filesInfo, 
							delegate(FileInfo f1, FileInfo f2)
								{ 
									return f1.Name.CompareTo(f2.Name); 
								} 
							);

						// After the ordinal name sort, the first entry is the lowest name. Only
						// one file is removed per rotation.
						filesInfo[0].Delete();
					}
				}
			}
			catch (Exception ex)
			{
				// The message goes back to the caller. An empty string means success.
				strErr = ex.Message;
			}
			finally
			{
				Monitor.Exit(m_Lock);
			}
			return strErr;
		}

		/// <summary>
		/// Has no lock of its own and relies on its callers holding m_Lock. Any failure is ignored.
		/// </summary>
		public static void CheckLogFileSize()
		{
			try
			{
				FileInfo fi = new FileInfo(strLogFilePath); 

				if (fi.Exists && fi.Length > 10000000) //10MB
				{
					// rename to the current date and time
					
					string strFileNewName = strLogFilePath.Replace(Path.GetExtension(strLogFilePath), " " + DateTime.Now.ToString("u").Replace("Z", "").Replace(':', '.')) + Path.GetExtension(strLogFilePath);

					File.Move(strLogFilePath, strFileNewName);

					// Make sure that the number of back-up files =< 10

					DirectoryInfo di = new DirectoryInfo(Path.GetDirectoryName(strLogFilePath));
				
					FileInfo[] filesInfo = di.GetFiles(Path.GetFileNameWithoutExtension(strLogFilePath) + "*");

					if (filesInfo.Length > 10) // one is the 'live' file, so 9
					{
						// Sort by file name = date so the 'oldest first'
						
						Array.Sort(filesInfo, 
							delegate(FileInfo f1, FileInfo f2)
								{ 
									return f1.Name.CompareTo(f2.Name); 
								} 
							);

						filesInfo[0].Delete();
					}
				}
			}
			catch
			{
			}
		}

		public static void Trace(string strMessage)
		{
			// Trace messages are only written at level 2.
			if (nTraceLevel < 2)
			{
				return;
			}
			try
			{
				Monitor.Enter(m_Lock);
				File.AppendAllText(strLogFilePath, Format("TRACE ", strMessage));
			}
			catch
			{
			}
			finally
			{
				// The size check runs even when the append failed, and it runs before the lock is
				// released.
				CheckLogFileSize();
				Monitor.Exit(m_Lock);
			}
		}

		private static string Format(string _sPrefix, string _sMsg)
		{
			StringBuilder thisMsg = new StringBuilder();
			try
			{
				// format -
				//09/07/2010 09:42:41.593 T2E09 INFO ABC.UsageStatistics GetMaster() - SQL=SELECT * FROM epmBilling_Registration WHERE (Item=@Item), @Item=Statistics.Usage

				// date
				DateTime dt = DateTime.Now;
				// The line begins with the short date, then the time with milliseconds, then the
				// managed thread id as four hex digits. For example, thread 10 gives "T000A".
				thisMsg.Append(String.Format("{5} {0:D2}:{1:D2}:{2:D2}.{3:D3} T{4:X4} ", dt.Hour, dt.Minute, dt.Second, dt.Millisecond, Thread.CurrentThread.ManagedThreadId,dt.ToShortDateString()));
				thisMsg.Append(_sPrefix);

				// Method Info
				StackFrame frame = new StackFrame(2, false); 
				// Frame 2 skips Format and the public Trace or Error method, so the log names the
				// code that called the logger.
				thisMsg.Append(frame.GetMethod().ReflectedType.FullName  + "." + frame.GetMethod().Name);

				// message
				thisMsg.Append(" - " + _sMsg);
				thisMsg.Append("\r\n");
			}
			catch (Exception x)
			{
				// On failure, the line holds the prefix plus the exception text, with no trailing
				// newline.
				thisMsg.Append(_sPrefix + x.ToString());
			}
			return thisMsg.ToString();
		}

		public static void Trace(HttpSessionState _Session)
		{
			if (nTraceLevel < 2)
			{
				return;
			}
			try
			{
				Monitor.Enter(m_Lock);

				StringBuilder sb = new StringBuilder("() - Session");
				
				for (int ii = 0; ii < _Session.Keys.Count; ++ii)
				{
					string strItem = _Session.Keys.Get(ii);
					// Line breaks inside a value become "||" so each entry stays on one line. A
					// null value throws here, and the whole entry is then dropped by the empty
					// catch.
					sb.Append("[" + strItem + "=" + _Session[strItem].ToString().Replace("\r\n", "||") + "]");
				}
				sb.Append(".");

				File.AppendAllText(strLogFilePath, Format("TRACE ", sb.ToString()));
			}
			catch
			{
			}
			finally
			{
				CheckLogFileSize();
				Monitor.Exit(m_Lock);
			}
		}

		public static void Error(string _sMsg)
		{
			// Error messages are written at level 1 or 2.
			if (nTraceLevel < 1)
			{
				return;
			}
			try
			{
				Monitor.Enter(m_Lock);
				File.AppendAllText(strLogFilePath, Format("ERROR ", _sMsg));
			}
			catch
			{
			}
			finally
			{
				CheckLogFileSize();
				Monitor.Exit(m_Lock);
			}
		}

		public static void Error(Exception _Ex)
		{
			if (nTraceLevel < 1)
			{
				return;
			}
			try
			{
				Monitor.Enter(m_Lock);
				// The full exception text, including its stack trace, follows the " **" marker.
				File.AppendAllText(strLogFilePath, Format("EXCEP ", " **" + _Ex.ToString()));
			}
			catch
			{
			}
			finally
			{
				CheckLogFileSize();
				Monitor.Exit(m_Lock);
			}
		}
	}
}
