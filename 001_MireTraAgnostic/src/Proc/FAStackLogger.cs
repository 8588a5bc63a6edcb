/*
 * A process-wide stack-depth monitor. createStackLogger stores the log path, size cap and optional
 * depth limit, enableStack opens a dedicated log, and each testStack call measures its caller's
 * stack depth. A new record depth, or a depth over the limit, writes every frame to that log, and
 * exceeding the limit then throws FAError_StackTooLong. disableStack closes the log, and new
 * settings take effect only at the next enableStack.
 */
using System;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Error;

namespace MireTra.Agnostic.Proc
{
	public static class FAStackLogger
	{
		/// <summary>
		/// The deepest stack seen so far. It is never reset, even when logging is disabled and then
		/// re-enabled.
		/// </summary>
		static int iRecordStackLength = 0;
		static FALog stackLog = null;
		// By default -1 will never trigger
		static int iMaxStackException = -1;
		static bool bLogStack = false;
		static string sBaseLogPath = "";
		static long lLogMaximum = 10000000L;

		public static void createStackLogger(string sBasePath, long lMaxLogSize = 10000000L, int iMaxStackLengthBeforeException = -1)
		{
			sBaseLogPath = sBasePath;
			lLogMaximum = lMaxLogSize;
			iMaxStackException = iMaxStackLengthBeforeException;
		}

		private static void initStack(string sBasePath, long lMaxLogSize)
		{
			stackLog = new FALog(sBasePath, Languages.getTextLower(LANG.func_noun_stack));
			stackLog.disableStack();
			stackLog.setMaxLogSize(lMaxLogSize);
		}
		public static void disableStack()
		{
			if(bLogStack)
			{
				bLogStack = false;
				if(stackLog!= null)
				{
					stackLog.disableAndCleanUp();
					stackLog = null;
				}
			}
		}
		public static void enableStack()
		{
			if(!bLogStack)
			{
				bLogStack = true;
				initStack(sBaseLogPath, lLogMaximum);
			}
		}
		public static void testStack()
		{
			if(bLogStack)
			{
				if(stackLog == null)
					throw new TypeInitializationException(typeof(FAStackLogger).Name, null);
				// An offset of 1 drops testStack's own frame, so depth is measured from its
				// caller.
				int iStackLength = FAProcessFunctions.getStackTraceSize(1);

				// With a limit of 50, a depth of 51 both logs the frames and then throws.
				bool bStackLengthException = (iMaxStackException != -1 && iMaxStackException < iStackLength);
				// Only act if it's a new maximum or the limit is exceeded
				if(bStackLengthException || iStackLength > iRecordStackLength)
				{
					iRecordStackLength = iStackLength;
					string[] sArr = FAProcessFunctions.getStackTraceFunctions(1);
					stackLog.development(LANG.dev_stack_new_max_1p, iStackLength.ToString());
					for(int iTemp = 0; iTemp < sArr.Length; iTemp++)
					{
						string sLine = (iTemp+1).ToString();
						stackLog.development(LANG.dev_stack_line_2p, sLine, sArr[iTemp]);
					}
				}

				if(bStackLengthException)
					throw new FAError_StackTooLong(iStackLength.ToString(), iMaxStackException.ToString());
			}
		}
	}
}
