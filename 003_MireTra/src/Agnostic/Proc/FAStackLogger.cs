using System;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Proc
{
    /// <summary>
    /// A specialised logger that will produce a trace file of every method
    /// being called down the stack
    /// </summary>
    public static class FAStackLogger
    {
        /// <summary>
        /// Deepest stack seen so far. disableStack does not reset it, so after re-enabling only
        /// deeper stacks are traced.
        /// </summary>
        private static int iRecordStackLength = 0;
        private static FALog stackLog = null;
        /// <summary>
        /// A value of -1 disables the depth limit.
        /// </summary>
        private static int iMaxStackException = -1;
        private static bool bLogStack = false;
        private static String sBaseLogPath = "";
        private static Int64 lLogMaximum = 10000000;

        /// <summary>
        /// Creates a stack logger that will keep track of the maximum stack length as well as creating a trace every time the max
        /// stack size increases.
        /// 
        /// Can optionally throw an exception if the maximum stack size is exceeded
        /// </summary>
        /// <param name="sBasePath"></param>
        /// <param name="lMaxLogSize"></param>
        /// <param name="iMaxStackLengthBeforeException"></param>
        public static void createStackLogger(String sBasePath, Int64 lMaxLogSize = 10000000, int iMaxStackLengthBeforeException = -1)
        {

            // Stores settings only. Nothing is logged until enableStack builds the log.
            sBaseLogPath = sBasePath;
            lLogMaximum = lMaxLogSize;
            iMaxStackException = iMaxStackLengthBeforeException;
        }

        private static void initStack(String sBasePath, Int64 lMaxLogSize)
        {
            stackLog = new FALog(sBasePath, Languages.getTextLower(LANG.func_noun_stack));
            stackLog.disableStack();
            stackLog.setMaxLogSize(lMaxLogSize);
        }

        /// <summary>
        /// stops the stack logger from tracking and causes it to delete the stack directory which is a bit of
        /// a waste of time since you're probably just going to reinitialise it but there you go.
        /// </summary>
        public static void disableStack()
        {
            if (FAStackLogger.bLogStack)
            {
                FAStackLogger.bLogStack = false;
                if (stackLog != null)
                {
                    // enableStack creates a new log afterwards; this one is discarded.
                    stackLog.disableAndCleanUp();
                    stackLog = null;
                }
            }
        }
        
        /// <summary>
        /// Enable the stack logger if it has been momentarily disabled; in other words if it was created it can't be enabled
        /// unless it is disabled.  This is just a safety check.
        /// </summary>
        public static void enableStack()
        {
            if (!FAStackLogger.bLogStack)
            {
                // The flag is set before initStack. If creating the log throws, the flag stays on
                // with no log, and testStack reports that as TypeInitializationException.
                FAStackLogger.bLogStack = true;
                FAStackLogger.initStack(FAStackLogger.sBaseLogPath, FAStackLogger.lLogMaximum);
            }
        }

        /// <summary>
        /// The heart of the stack logger. Every new maximum length of the stack will result in an update of the "max.txt" file
        /// and a new timestamped trace.
        /// </summary>
        public static void testStack()
        {
            if (FAStackLogger.bLogStack)
            {
                if (stackLog == null)
                {
                    throw new TypeInitializationException(typeof(FAStackLogger).Name, null);
                }

                // Offset 1 drops testStack's own frame, so iL counts frames from its caller down.
                int iL = FAProcessFunctions.getStackTraceSize(1);
                Boolean bEx = (FAStackLogger.iMaxStackException != -1 && FAStackLogger.iMaxStackException < iL);
                // A trace is written for each new maximum and for every call over the limit, even
                // one no deeper than the record.
                if (bEx || iL > FAStackLogger.iRecordStackLength)
                {
                    FAStackLogger.iRecordStackLength = iL;
                    // Offset 1 again leaves testStack out of the trace.
                    String[] arrStack = FAProcessFunctions.getStackTraceFunctions(1);
                    FAStackLogger.stackLog.development(LANG.dev_stack_new_max_1p, new String[] { iL.ToString() });

                    for (int iX = 0; iX < arrStack.Length; iX++)
                    {
                        FAStackLogger.stackLog.development(LANG.dev_stack_line_2p, new String[] { (iX + 1).ToString(), arrStack[iX] });
                    }

                }

                // Thrown after the trace is written, so the log holds the stack that broke the
                // limit. With a limit of 50, a 51-frame stack is logged and then throws.
                if (bEx)
                {
                    throw new FAError_StackTooLong(iL.ToString(), FAStackLogger.iMaxStackException.ToString());
                }
            }
        }
    }
}
