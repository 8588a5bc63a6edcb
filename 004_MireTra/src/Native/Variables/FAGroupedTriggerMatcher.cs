using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Logging;
using MireTra.Native.Files;
using MireTra.Native.Utility;

namespace MireTra.Native.Variables
{
    /// <summary>
    /// Represents an Grouped Trigger Matcher.
    /// </summary>
    public class FAGroupedTriggerMatcher : FAGroupedVariableMatcher
    {
        #region Member Variables
        /// <summary>
        /// While this is set, every isTriggered overload returns true without checking files.
        /// </summary>
        private bool bKeepTriggering;
        #endregion Member Variables

        #region Member Functions
        /// <summary>
        /// Exports this object to an XML element
        /// </summary>
        /// <returns></returns>
        public override XElement exportToXML()
        {
            XElement xRoot = new XElement(Languages.getTextLower(LANG.func_noun_triggers));

            for(int ii = 0; ii < this.getMatcherCount(); ii++)
            {
                // Each group must be an FATriggerMatcher. Any other type makes the "as" cast
                // return null, and exportToXML then throws.
                xRoot.Add((this.getMatcher(ii) as FATriggerMatcher).exportToXML());
            }

            return xRoot;
        }

        /// <summary>
        /// Imports all variable matchers within the XML element.
        /// </summary>
        /// <param name="e">The XML element containing the matchers.</param>
        public override void importFromXML(XElement e)
        {
            // A single trigger element is accepted as one group. Otherwise every trigger child of
            // e becomes its own group.
            if (e.Name.LocalName.ToLower() == Languages.getTextLower(LANG.func_noun_trigger))
            {
                this.addMatcher(new FATriggerMatcher(e));
                return;
            }

            IEnumerable<XElement> xTriggerMatchers = e.Elements(Languages.getTextLower(LANG.func_noun_trigger));
            foreach (XElement xTM in xTriggerMatchers)
            {
                this.addMatcher(new FATriggerMatcher(xTM));
            }
        }

        /// <summary>
        /// Gets whether we should keep trigger in the future
        /// </summary>
        /// <returns></returns>
        public bool isKeepTriggering()
        {
            return this.bKeepTriggering;
        }

        /// <summary>
        /// Tells the trigger to keep triggering in the future
        /// </summary>
        public void keepTriggering()
        {
            this.bKeepTriggering = true;
        }

        /// <summary>
        /// Tells the trigger to stop triggering in the future
        /// </summary>
        public void stopTriggering()
        {
            this.bKeepTriggering = false;
        }

        /// <summary>
        /// Tests whether the grouped trigger matcher is triggered via an array of
        /// FAFile objects.
        /// </summary>
        /// <param name="aFiles">FAFile objects</param>
        /// <param name="lEstimatedSecondsUntilTrigger">An estimated amount of seconds when we can expect a variable to be
        /// triggerable.</param>
        /// <returns></returns>
        public virtual bool isTriggered(FAFileType[] aFiles, ref List<FALogLine> lTriggerLogs,
            ref long lEsimtatesSecondsUntilTrigger)
        {
            // A trigger on file variables is checked first. The path-based check only runs when it
            // does not fire.
            if (this.isKeepTriggering() || this.isTriggeredByVariable(aFiles, ref lTriggerLogs))
            {
                return true;
            }

            return this.isTriggered(FATypeConversionFunctions.convertFAFileArrayToStringArray(aFiles), ref lTriggerLogs,
                ref lEsimtatesSecondsUntilTrigger);
        }

        /// <summary>
        /// Tests whether the grouped trigger matcher is triggered via an array of
        /// file info objects.
        /// </summary>
        /// <param name="aFiles">File info objects</param>
        /// <param name="lEstimatedSecondsUntilTrigger">An estimated amount of seconds when we can expect a variable to be
        /// triggerable.</param>
        /// <returns></returns>
        public virtual bool isTriggered(FileInfo[] aFiles, ref List<FALogLine> lTriggerLogs,
            ref long lEsimtatesSecondsUntilTrigger)
        {
            if(this.isKeepTriggering())
            {
                return true;
            }

            List<string> aFilePaths = new List<string>(aFiles.Length);
            foreach(FileInfo fi in aFiles)
            {
                aFilePaths.Add(fi.FullName);
            }

            return this.isTriggered(aFilePaths.ToArray(), ref lTriggerLogs, ref lEsimtatesSecondsUntilTrigger);
        }

        /// <summary>
        /// Tests whether the grouped trigger matcher is triggered for a particular folder.
        /// </summary>
        /// <param name="sPath">The path to test.</param>
        /// <param name="bRecursive">Whether to recurse through the file structure</param>
        /// <param name="lEsimtatesSecondsUntilTrigger">An estimated amount of seconds when we can expect a variable to be
        /// triggerable.</param>
        /// <returns></returns>
        public virtual bool isTriggered(string sPath, bool bRecursive, ref List<FALogLine> lTriggerLogs,
            ref long lEsimtatesSecondsUntilTrigger)
        {
            return this.isTriggered(new DirectoryInfo(sPath), bRecursive, ref lTriggerLogs,
                ref lEsimtatesSecondsUntilTrigger);
        }

        /// <summary>
        /// Tests whether the grouped trigger matcher is triggered for a particular folder.
        /// </summary>
        /// <param name="diWatchFolder">The folder to test.</param>
        /// <param name="bRecursive">Whether to recurse through the file structure</param>
        /// <param name="lEsimtatesSecondsUntilTrigger">An estimated amount of seconds when we can expect a variable to be
        /// triggerable.</param>
        /// <returns></returns>
        public virtual bool isTriggered(DirectoryInfo diWatchFolder, bool bRecursive,
            ref List<FALogLine> lTriggerLogs, ref long lEsimtatesSecondsUntilTrigger)
        {
            if(isKeepTriggering())
            {
                return true;
            }

            string[] aFilesInWatchFolder = Directory.GetFiles(diWatchFolder.FullName, "*.*",
                bRecursive
                    ? SearchOption.AllDirectories
                    : SearchOption.TopDirectoryOnly);

            return this.isTriggered(aFilesInWatchFolder, ref lTriggerLogs, ref lEsimtatesSecondsUntilTrigger);
        }

        /// <summary>
        /// Tests whether the grouped trigger matcher is triggered via matching file
        /// variable.
        /// </summary>
        /// <param name="aFiles">Files to test against variables</param>
        /// <returns></returns>
        public virtual bool isTriggeredByVariable(FAFileType[] aFileList, ref List<FALogLine> lTriggerLogs)
        {
            // Make sure there is a file to test here
            for (int ii = 0; ii < this.getMatcherCount(); ii++)
            {
                // An empty trigger cannot fire through variables, even if its own check reports a
                // match.
                if ((this.getMatcher(ii) as FATriggerMatcher).isTriggeredByFileVariable(aFileList, ref lTriggerLogs) &&
                        !(this.getMatcher(ii) as FATriggerMatcher).isEmpty())
                {
                    return true;
                }
            }

            // Return true if we have no files in trigger.
            return getMatcherCount() == 0;
        }

        /// <summary>
        /// Tests whether there are any non-empty triggers in this matcher
        /// </summary>
        /// <returns></returns>
        public int getNonEmptyTriggerCount()
        {
            int iNotEmpty = 0;
            for (int ii = 0; ii < this.getMatcherCount(); ii++)
            {
                if (!(this.getMatcher(ii) as FATriggerMatcher).isEmpty())
                {
                    iNotEmpty++;
                }
            }

            return iNotEmpty;
        }

        /// <summary>
        /// Tests whether the grouped trigger matcher is triggered via an array
        /// of file names.
        /// </summary>
        /// <param name="aFileList">File path list to test against</param>
        /// <param name="lEstimatedSecondsUntilTrigger">An estimated amount of seconds when we can expect a variable to be
        /// triggerable.</param>
        /// <returns></returns>
        public virtual bool isTriggered(string[] aFileList, ref List<FALogLine> lTriggerLogs,
            ref long lEstimatedSecondsUntilTrigger)
        {
            if(isKeepTriggering())
            {
                return true;
            }

            // long.MaxValue stands for no estimate so far. The smallest estimate that is not
            // negative wins.
            long lLeastTimerTime = long.MaxValue;
            int iEmptyTriggers = 0;
            lTriggerLogs.Add(new FALogLine(LogPriority.TRIVIAL,
                Languages.getTextFormatted(LANG.ipo_log_trigger_groups_1p, "" + this.getMatcherCount())));
            for (int ii = 0; ii < this.getMatcherCount(); ii++)
            {
                long lSecondsUntilTrigger = -1;

                // We aren't handling blank triggers!
                if (!(this.getMatcher(ii) as FATriggerMatcher).isEmpty())
                {
                    if ((this.getMatcher(ii) as FATriggerMatcher).isTriggered(aFileList, ref lTriggerLogs,
                            ref lSecondsUntilTrigger))
                    {
                        // Firing clears the estimate, because there is nothing left to wait for.
                        lEstimatedSecondsUntilTrigger = -1;
                        lTriggerLogs.Add(new FALogLine(LogPriority.IMPORTANT,
                            Languages.getText(LANG.func_verb_triggered)));
                        return true;
                    }
                    else
                    {
                        if (lSecondsUntilTrigger > -1 && lSecondsUntilTrigger < lLeastTimerTime)
                        {
                            lLeastTimerTime = lSecondsUntilTrigger;
                        }
                    }

                    continue;
                }


                iEmptyTriggers++;
            }

            lTriggerLogs.Add(new FALogLine(LogPriority.TRIVIAL,
                Languages.getTextFormatted(LANG.var_log_matcher_empty_count_2p, "" + getMatcherCount(),
                    "" + iEmptyTriggers)));

            if (lLeastTimerTime < long.MaxValue)
            {
                lEstimatedSecondsUntilTrigger = lLeastTimerTime;
            }
            else
            {
                lEstimatedSecondsUntilTrigger = -1;
            }

            // The result is true only when every group is empty, or when there are no groups at
            // all.
            return ((getMatcherCount() - iEmptyTriggers) == 0);
        }

        /// <summary>
        /// Add blank triggers 
        /// </summary>
        public virtual void addBlankTriggers()
        {
            // This adds one group pre-filled with blank triggers, followed by two empty groups.
            FATriggerMatcher f = new FATriggerMatcher();
            f.addBlankTriggers();
            this.addMatcher(f);
            this.addMatcher(new FATriggerMatcher());
            this.addMatcher(new FATriggerMatcher());
        }

        /// <summary>
        /// adds a variable match to the trigger matcher specified.
        /// </summary>
        /// <param name="iIndex">The trigger matcher to add the variable matches to.</param>
        /// <param name="faM">The variable matches to add to the group.</param>
        public override void addMatch(int iIndex, params FAVariableMatch[] faM)
        {
            // Padding uses FATriggerMatcher so that the casts elsewhere in this class succeed.
            while (iIndex > this.lVariableGroups.Count - 1)
            {
                this.lVariableGroups.Add(new FATriggerMatcher());
            }

            this.lVariableGroups[iIndex].addMatch(faM);
        }
        #endregion Member Functions
    }
}
