/*
 * Decides whether a watched set of files should fire a trigger, using condition matches kept in
 * the FAVariableMatcher base. Each set…Trigger method adds one condition: day of week, day of
 * month, date, time, countdown, file count, name, total size or a file age. Each condition carries
 * its own group logic. The isTriggered overloads turn FAFileType arrays, FileInfo arrays or a
 * folder listing into a path array for the string[] overload. That overload evaluates every
 * configured condition against one captured clock reading and the files, then combines the
 * results. On success it stores the firing instant in two bookkeeping matches, which later
 * countdown, time-of-day and day-of-month checks read back, so results depend on earlier calls on
 * the same instance. isTriggeredByFileVariable is a separate path that tests each file's processed
 * variables instead.
 */
using MireTra.Agnostic.Variables;
using MireTra.Native.Files;
using MireTra.Agnostic.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using MireTra.Agnostic.Lang;
using System.Xml.Linq;
using MireTra.Agnostic;
using System.IO;
using MireTra.Native.Utility;

namespace MireTra.Native.Variables
{
    /// <summary>
    /// Conditions share the base match list with the last-triggered time and date entries, which
    /// isEmpty and the string[] isTriggered do not count as conditions.
    /// </summary>
    public class FATriggerMatcher : FAVariableMatcher
    {
        /// <summary>
        /// Seeds the last trigger at 1000-01-01 01:01:01 local, so the first evaluation sees a
        /// firing that lies far in the past: triggeredToday is false and the day-of-month check
        /// treats today as not yet fired.
        /// </summary>
        public FATriggerMatcher() : base()
        {
            setLastTrigger(new DateTime(1000,1,1,1,1,1, DateTimeKind.Local));
        }
        /// <summary>
        /// No last-trigger seed here; if the XML lacks those entries, setBlankLastTriggered
        /// supplies defaults at evaluation time.
        /// </summary>
        public FATriggerMatcher(XElement e)
            : base()
        {
            importFromXML(e);
        }

        #region getners and setters
        /// <summary>
        /// Values are written unpadded, e.g. 09:05:03 on 2014-01-31 becomes "9:5:3" and
        /// "2014_1_31", the same shape isTriggered writes after a successful firing.
        /// </summary>
        private void setLastTrigger( DateTime dt)
        {
            setMatch(new FAVariableMatch[]{new FAVariableMatch(new FAVariable(LANG.func_var_time_last_triggered,
                    dt.Hour+":"+ dt.Minute+":"+ dt.Second,
                    FAVariableType.TIME), FAMatchLogic.LESSER_THAN_OR_EQUAL)});
            setMatch(new FAVariableMatch[]{new FAVariableMatch(new FAVariable(LANG.func_var_date_last_triggered,
                dt.Year+"_"+dt.Month+"_"+dt.Day, 
                FAVariableType.DATE), FAMatchLogic.LESSER_THAN_OR_EQUAL)});
        }
        #endregion
        #region setkeychains
        /// <summary>
        /// The day is stored by its enum name and compared with EQUALS against the current
        /// DayOfWeek.
        /// </summary>
        public void setDayOfWeekTrigger(DayOfWeek day, FAGroupLogic andOr)
        {
            setMatch(new FAVariableMatch[]{
                new FAVariableMatch(new FAVariable(LANG.func_var_day_of_week, 
                    MireTra.Agnostic.FATypeConversionFunctions.enumValueNameToString(day), 
                    FAVariableType.DAYOFWEEK), 
                FAMatchLogic.EQUALS, andOr)});
        }

        /// <summary>
        /// Stored as an int string; the string[] isTriggered reads it back with getValueAsInt and
        /// compares it to now.Day itself instead of calling isMatch.
        /// </summary>
        public void setDayOfMonthTrigger(int day, FAGroupLogic andOr)
        {
            
                setMatch(new FAVariableMatch[]{new FAVariableMatch(new FAVariable(LANG.func_var_day_of_month, day.ToString(), FAVariableType.INT), FAMatchLogic.EQUALS, andOr)});
        }
        /// <summary>
        /// Stored as "year_month_day" unpadded, e.g. 2014, 1, 31 gives "2014_1_31", and compared
        /// with GREATER_THAN_OR_EQUAL against today's date.
        /// </summary>
        public void setDateTrigger(int year, int month, int day, FAGroupLogic andOr)
        {
            setMatch(new FAVariableMatch[]{
                new FAVariableMatch(new FAVariable(LANG.func_var_date,
                    year+"_"+month+"_"+day, 
                    FAVariableType.DATE), 
                FAMatchLogic.GREATER_THAN_OR_EQUAL, andOr)});
        }
        /// <summary>
        /// Stored as "hour:minute:second" unpadded; the time check also requires that the trigger
        /// has not fired earlier on the current day.
        /// </summary>
        public void setTimeTrigger(int hour, int minute, int second, FAGroupLogic andOr)
        {
            setMatch(new FAVariableMatch[]{
                new FAVariableMatch(new FAVariable(LANG.func_var_time,
                    hour + ":" + minute + ":" + second,
                    FAVariableType.TIME),
                FAMatchLogic.GREATER_THAN_OR_EQUAL, andOr)});
        }

        /// <summary>
        /// Compared against the whole seconds elapsed since the stored last-trigger instant.
        /// </summary>
        public void setCountDownTrigger(long seconds, FAGroupLogic andOr)
        {
            setMatch(new FAVariableMatch[]{new FAVariableMatch(new FAVariable(LANG.func_var_countdown, seconds.ToString(), FAVariableType.LONGINT), FAMatchLogic.GREATER_THAN_OR_EQUAL, andOr)});
        }
        /// <summary>
        /// Compared against the number of paths passed to isTriggered, not against files found on
        /// disk.
        /// </summary>
        public void setFileLimitTrigger(int iAmount, FAGroupLogic andOr)
        {
            setMatch(new FAVariableMatch[]{new FAVariableMatch(new FAVariable(LANG.func_var_file_limit, iAmount.ToString(), FAVariableType.INT), FAMatchLogic.GREATER_THAN_OR_EQUAL, andOr)});
        }
        /// <summary>
        /// Compared with CONTAINS against each full path in turn; the first path that satisfies it
        /// satisfies the whole condition.
        /// </summary>
        public void setFileNameTrigger(String sPattern, FAGroupLogic andOr)
        {
            setMatch(new FAVariableMatch[]{new FAVariableMatch(new FAVariable(LANG.func_var_file_name, sPattern, FAVariableType.STRING), FAMatchLogic.CONTAINS, andOr)});
        }
        /// <summary>
        /// Age is taken from each existing file's LastAccessTime; one qualifying file is enough.
        /// </summary>
        public void setLastReadTimeTrigger(long iSeconds, FAGroupLogic andOr)
        {
            setMatch(new FAVariableMatch[]{new FAVariableMatch(new FAVariable(LANG.func_var_time_after_last_read, iSeconds.ToString(), FAVariableType.LONGINT), FAMatchLogic.GREATER_THAN_OR_EQUAL, andOr)});
        }
        /// <summary>
        /// Age is taken from each existing file's LastWriteTime; one qualifying file is enough.
        /// </summary>
        public void setLastWriteTimeTrigger(long iSeconds, FAGroupLogic andOr)
        {
            setMatch(new FAVariableMatch[]{new FAVariableMatch(new FAVariable(LANG.func_var_time_after_last_write, iSeconds.ToString(), FAVariableType.LONGINT), FAMatchLogic.GREATER_THAN_OR_EQUAL, andOr)});
        }
        /// <summary>
        /// Age is taken from each existing file's CreationTime; one qualifying file is enough.
        /// </summary>
        public void setCreatedTimeTrigger(long iSeconds, FAGroupLogic andOr)
        {
            setMatch(new FAVariableMatch[]{new FAVariableMatch(new FAVariable(LANG.func_var_time_after_create, iSeconds.ToString(), FAVariableType.LONGINT), FAMatchLogic.GREATER_THAN_OR_EQUAL, andOr)});
        }
        /// <summary>
        /// Compared against a running total of the sizes of the existing files, not against any
        /// single file.
        /// </summary>
        public void setFileSizeTrigger(long iBytes, FAGroupLogic andOr)
        {
            setMatch(new FAVariableMatch[]{new FAVariableMatch(new FAVariable(LANG.func_var_size_bytes, iBytes.ToString(), FAVariableType.LONGINT), FAMatchLogic.GREATER_THAN_OR_EQUAL, andOr)});
        }

        /// <summary>
        /// Adds one sample condition of each of the eleven kinds, all with OR logic, so under
        /// isTriggered's combination rule any single passing condition fires the trigger.
        /// </summary>
        public void addBlankTriggers()
        {
            setDayOfWeekTrigger(DayOfWeek.Friday, FAGroupLogic.OR);
            setDayOfMonthTrigger(1, FAGroupLogic.OR);
            setDateTrigger(2014, 1, 31, FAGroupLogic.OR);
            setTimeTrigger(13, 45, 50, FAGroupLogic.OR);
            setCountDownTrigger(600, FAGroupLogic.OR);
            setFileLimitTrigger(100, FAGroupLogic.OR);
            setFileNameTrigger("*.eob", FAGroupLogic.OR);
            setFileSizeTrigger(10000000, FAGroupLogic.OR);
            setLastReadTimeTrigger(100, FAGroupLogic.OR);
            setLastWriteTimeTrigger(100, FAGroupLogic.OR);
            setCreatedTimeTrigger(100, FAGroupLogic.OR);
        }
        #endregion

        /// <summary>
        /// Combines per-variable results for a single file: TRUE or FALSE when the file exposes a
        /// processed variable with the condition's name, NULL when it does not, except for
        /// DEALBREAKER conditions.
        /// </summary>
        private bool fileMatch(FAFileType fComp, ref List<FALogLine> lTriggerLogs)
        {
            // With no conditions, every file counts as a match.
            if (aVarMatches.Count == 0)
            {
                return true;
            }
            FAMatch[] aMatches = new FAMatch[aVarMatches.Count];
            int iNullCount = 0;
            for (int i = 0; i < aVarMatches.Count; i++)
            {
                FAVariable v = fComp.getProcessedVariableByName(aVarMatches[i].getName());
                if (v != null)
                {
                    aMatches[i] = (aVarMatches[i].isMatch(v, ref lTriggerLogs) ? FAMatch.TRUE : FAMatch.FALSE);
                }
                else 
                {
                    // A DEALBREAKER whose variable is missing fails outright; any other missing
                    // variable becomes NULL and does not count as a failure.
                    if (aVarMatches[i].getGroupLogic() == FAGroupLogic.DEALBREAKER)
                    {
                        aMatches[i] = FAMatch.FALSE;
                    }
                    else
                    {
                        aMatches[i] = FAMatch.NULL;
                    }
                }
                // iNullCount counts FALSE results here; NULL results are not counted.
                if (aMatches[i] == FAMatch.FALSE)
                {
                    iNullCount++;
                }
            }
            // When every condition came out FALSE, the file is rejected before group logic is
            // considered.
            if (iNullCount == aVarMatches.Count)
            {
                return false;
            }
            // Second pass: a FALSE under DEALBREAKER or AND rejects the file at once, while FALSE
            // results under OR are only counted.
            iNullCount = 0;
            int findex = 0;
            for (int i = 0; i < aVarMatches.Count; i++)
            {
                if (aVarMatches[i].getGroupLogic() == FAGroupLogic.DEALBREAKER)
                {
                    if (aMatches[i] == FAMatch.FALSE)
                    {
                        return false;
                    }
                }
                else if (aVarMatches[i].getGroupLogic() == FAGroupLogic.AND)
                {
                    if (aMatches[i] == FAMatch.FALSE)
                    {
                        return false;
                    }
                }
                else if (aVarMatches[i].getGroupLogic() == FAGroupLogic.OR)
                {
                    if (aMatches[i] == FAMatch.FALSE)
                    {
                        iNullCount++;
                    }
                }
                findex++;
            }
            // Passes if at least one entry is not a failed OR. Example: three OR conditions giving
            // FALSE, FALSE and NULL leave findex 3 and iNullCount 2, so the file passes. An AND
            // whose variable is missing (NULL) also passes.
            return findex > iNullCount;
        }

        /// <summary>
        /// Stops at the first file that passes; an empty array returns false. Logs from every file
        /// tried so far stay in lTriggerLogs.
        /// </summary>
        public bool isTriggeredByFileVariable(FAFileType[] spFiles, ref List<FALogLine> lTriggerLogs)
        {
            for (int i = 0; i < spFiles.Length; i++)
            {
                if (fileMatch(spFiles[i], ref lTriggerLogs))
                {
                    return true;
                }
            }
            return false;
        }

        public bool isTriggered(FAFileType[] spFiles, ref List<FALogLine> lTriggerLogs, ref long lEsimtatesSecondsUntilTrigger)
        {
            // Converts the files to a path array and evaluates that.
            return isTriggered(MireTra.Native.Utility.FATypeConversionFunctions.convertFAFileArrayToStringArray(spFiles), ref lTriggerLogs, ref lEsimtatesSecondsUntilTrigger);
        }
        /// <summary>
        /// Evaluates the files by their FullName paths.
        /// </summary>
        public bool isTriggered(FileInfo[] aFiles, ref List<FALogLine> lTriggerLogs, ref long lEsimtatesSecondsUntilTrigger)
        {
            List<String> lFiles = new List<String>(aFiles.Length);
            foreach (FileInfo fi in aFiles)
            {
                lFiles.Add(fi.FullName);
            }
            return isTriggered(lFiles.ToArray(), ref lTriggerLogs, ref lEsimtatesSecondsUntilTrigger);
        }
        public bool isTriggered(String sPath, bool bRecursive, ref List<FALogLine> lTriggerLogs, ref long lEsimtatesSecondsUntilTrigger)
        {
            // Treats sPath as the folder to list.
            return isTriggered(new DirectoryInfo(sPath), bRecursive, ref lTriggerLogs, ref lEsimtatesSecondsUntilTrigger);
        }
        public bool isTriggered(DirectoryInfo diWatchFolder, bool bRecursive, ref List<FALogLine> lTriggerLogs, ref long lEsimtatesSecondsUntilTrigger)
        {
            // Lists every file name through the "*.*" pattern, descending into subfolders only
            // when bRecursive is set; an unlisted folder path makes Directory.GetFiles throw.
            String[] aFiles = System.IO.Directory.GetFiles(diWatchFolder.FullName, "*.*", bRecursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            return isTriggered(aFiles, ref lTriggerLogs, ref lEsimtatesSecondsUntilTrigger);
        }

        /// <summary>
        /// Empty means either no matches at all or only the two last-triggered bookkeeping entries.
        /// </summary>
        public bool isEmpty()
        {
            if (getMatchCount() == 0)
            {
                return true;
            }
            if (getMatchCount() == 2 && hasMatch(LANG.func_var_time_last_triggered) && hasMatch(LANG.func_var_date_last_triggered))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills lTriggerLogs and lEsimtatesSecondsUntilTrigger as side outputs. Each check that
        /// fails and computes an estimate overwrites the previous one, so the value left is from
        /// the last such check in the order below.
        /// </summary>
        public bool isTriggered(string[] aFileList, ref List<FALogLine> lTriggerLogs, ref long lEsimtatesSecondsUntilTrigger)
        {
            // -1 means no estimate was produced.
            lEsimtatesSecondsUntilTrigger = -1;
            if (aFileList == null || aFileList.Length == 0)
            {
                return false;
            }
            // With only bookkeeping entries present, the trigger fires at once and the
            // last-trigger entries are not updated. With zero matches this branch is skipped:
            // nothing below is evaluated, iFalse and iAnd both stay 0, and the method returns
            // false.
            if (getMatchCount() == 2 && hasMatch(LANG.func_var_time_last_triggered) && hasMatch(LANG.func_var_date_last_triggered))
            {
                lTriggerLogs.Add(new FALogLine(LogPriority.TRIVIAL, Languages.getText(LANG.var_log_matcher_empty)));
                return true;
            }
            // iAnd counts every evaluated condition whatever its group logic. The local
            // aVarMatches hides the base field and stays index-aligned with aMatches for the final
            // loop.
            int iAnd = 0;
            List<FAMatch> aMatches = new List<FAMatch>();
            List<FAVariableMatch> aVarMatches = new List<FAVariableMatch>();
            // A single clock reading keeps every check consistent. The countdown and day-of-month
            // checks below call getMatch on the last-triggered entries, which
            // setBlankLastTriggered guarantees exist.
            DateTime now = DateTime.Now;
            //make sure the last triggered variables exist
            setBlankLastTriggered();
            //count limit
            FAVariableMatch v = null;
            if ((v = getMatch(LANG.func_var_file_limit)) != null)
            {
                aVarMatches.Add(v);
                iAnd++;
                // The current path count is wrapped as a variable, using the configured
                // condition's logic, and tested against the configured limit.
                FAVariableMatch cureent_count = new FAVariableMatch(new FAVariable(LANG.func_var_file_limit, aFileList.Length.ToString(), FAVariableType.INT), v.getLogic());
                aMatches.Add(cureent_count.isMatch(v.getVariable(), ref lTriggerLogs) ? FAMatch.TRUE : FAMatch.FALSE);
            }
            if ((v = getMatch(LANG.func_var_countdown)) != null)
            {
                aVarMatches.Add(v);
                iAnd++;
                DateTime dtCheck = new DateTime();
                // The last firing instant is the stored time placed on the stored date.
                dtCheck = getMatch(LANG.func_var_time_last_triggered).getValueAsTime(getMatch(LANG.func_var_date_last_triggered).getValueAsDate());
                TimeSpan ts = new TimeSpan(now.Ticks - dtCheck.Ticks);
                // Elapsed time is truncated to whole seconds before the comparison.
                FAVariableMatch matchCountdown = new FAVariableMatch(new FAVariable(LANG.func_var_countdown, ((long)ts.TotalSeconds).ToString(), FAVariableType.LONGINT), v.getLogic());
                if (matchCountdown.isMatch(v.getVariable(), ref lTriggerLogs))
                {
                    aMatches.Add(FAMatch.TRUE);
                }
                else 
                {
                    if (ts.TotalSeconds > 0)
                    {
                        lEsimtatesSecondsUntilTrigger = ((long)ts.TotalSeconds + 1);
                    }
                    aMatches.Add(FAMatch.FALSE);
                }
            }
            //name contains 
            if ((v = getMatch(LANG.func_var_file_name)) != null)
            {
                aVarMatches.Add(v);
                iAnd++;
                FAMatch match = FAMatch.FALSE;
                // Copies the configured match and swaps in each path as its value, so the
                // configured pattern is the other operand of each test.
                FAVariableMatch current_filename_match = new FAVariableMatch(v);
                foreach (String s in aFileList)
                {
                    current_filename_match.setValue(s);
                    if (current_filename_match.isMatch(v.getVariable(), ref lTriggerLogs))
                    {
                        match = FAMatch.TRUE;
                        break;
                    }
                }
                aMatches.Add(match);
            }
            //filesize
            if ((v = getMatch(LANG.func_var_size_bytes)) != null)
            {
                aVarMatches.Add(v);
                iAnd++;
                FAMatch match = FAMatch.FALSE;
                // The total grows file by file and is tested after each one. For example, with a
                // 10000000-byte condition and files of 6000000 and 5000000 bytes, the total is
                // tested at 6000000 and then at 11000000.
                FAVariableMatch current_size_match = new FAVariableMatch(new FAVariable(LANG.func_var_size_bytes, 0.ToString(), FAVariableType.LONGINT), v.getLogic());
                long lFileSize = 0;
                foreach (String s in aFileList)
                {
                    FileInfo fi = new FileInfo(s);
                    // Paths that no longer exist are skipped and add nothing to the total.
                    if (fi != null && fi.Exists)
                    {
                        lFileSize += fi.Length;
                        current_size_match.setValue(lFileSize.ToString());
                        if (current_size_match.isMatch(v.getVariable(), ref lTriggerLogs))
                        {
                            match = FAMatch.TRUE;
                            break;
                        }
                    }
                }
                aMatches.Add(match);
                
            }
            //files last modified
            if ((v = getMatch(LANG.func_var_time_after_last_write)) != null)
            {
                aVarMatches.Add(v);
                iAnd++;
                FAMatch match = FAMatch.FALSE;
                foreach (String s in aFileList)
                {
                    FileInfo fi = new FileInfo(s);
                    if (fi != null && fi.Exists)
                    {
                        // Age is measured from the shared now; the first file whose age satisfies
                        // the condition ends the loop.
                        TimeSpan tsModtime = new TimeSpan(now.Ticks - fi.LastWriteTime.Ticks);
                        FAVariableMatch currentModModMatch = new FAVariableMatch(new FAVariable(LANG.func_var_time_after_last_write, tsModtime.TotalSeconds.ToString(), FAVariableType.LONGINT), v.getLogic());
                        if (currentModModMatch.isMatch(v.getVariable(), ref lTriggerLogs))
                        {
                            match = FAMatch.TRUE;
                            break;
                        }
                    }
                }
                aMatches.Add(match);
            }
            
            //files last access
            if ((v = getMatch(LANG.func_var_time_after_last_read)) != null)
            {
                aVarMatches.Add(v);
                iAnd++;
                FAMatch match = FAMatch.FALSE;
                foreach (String s in aFileList)
                {

                    FileInfo fi = new FileInfo(s);
                    if (fi != null && fi.Exists)
                    {
                        // Same per-file scan as the write check, using the last access time.
                        TimeSpan tsModtime = new TimeSpan(now.Ticks - fi.LastAccessTime.Ticks);
                        FAVariableMatch currentAccessModMatch = new FAVariableMatch(new FAVariable(LANG.func_var_time_after_last_read, tsModtime.TotalSeconds.ToString(), FAVariableType.LONGINT), v.getLogic());
                        if (currentAccessModMatch.isMatch(v.getVariable(), ref lTriggerLogs))
                        {
                            match = FAMatch.TRUE;
                            break;
                        }
                    }
                }
                aMatches.Add(match);
            }
            //files last creation
            if ((v = getMatch(LANG.func_var_time_after_create)) != null)
            {
                aVarMatches.Add(v);
                iAnd++;
                FAMatch match = FAMatch.FALSE;
                foreach (String s in aFileList)
                {
                    FileInfo fi = new FileInfo(s);
                    if (fi != null && fi.Exists)
                    {
                        // Same per-file scan, using the creation time.
                        TimeSpan tsCreation = new TimeSpan(now.Ticks - fi.CreationTime.Ticks);
                        FAVariableMatch currentModCreationMatch = new FAVariableMatch(new FAVariable(LANG.func_var_time_after_create, tsCreation.TotalSeconds.ToString(), FAVariableType.LONGINT), v.getLogic());
                        if (currentModCreationMatch.isMatch(v.getVariable(), ref lTriggerLogs))
                        {
                            match = FAMatch.TRUE;
                            break;
                        }
                    }
                }
                aMatches.Add(match);
            }
            //time
            if ((v = getMatch(LANG.func_var_time)) != null)
            {
                iAnd++;
                aVarMatches.Add(v);
                FAVariableMatch match = new FAVariableMatch(new FAVariable(LANG.func_var_time, now, FAVariableType.TIME), v.getLogic());
                // The triggeredToday gate limits time-of-day firing to at most once per calendar
                // day, even while the comparison keeps holding.
                if (match.isMatch(v.getVariable(), ref lTriggerLogs) && !triggeredToday())
                {
                    aMatches.Add(FAMatch.TRUE);
                }
                else 
                {
                    aMatches.Add(FAMatch.FALSE);
                    // The estimate is the seconds until the configured time: later today when the
                    // target is still ahead, otherwise through the end of today and into tomorrow.
                    DateTime target = v.getValueAsTime(now);
                    TimeSpan ts;
                    if (target > now)
                    {
                        ts = new TimeSpan(target.Ticks - now.Ticks);
                    }
                    else 
                    {
                        DateTime dDayEnd = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
                        DateTime dDayStart = new DateTime(now.Year, now.Month, now.Day, 0, 0, 1);
                        // Example: at 14:00:00 with a target of 13:45:50, the time to 23:59:59 is
                        // 35999 s and the time from 00:00:01 to the target is 49549 s. That makes
                        // 85548 s, stored below as 85549.
                        ts = new TimeSpan(dDayEnd.Ticks - now.Ticks + (target.Ticks - dDayStart.Ticks));
                    }
                    lEsimtatesSecondsUntilTrigger = ((long)ts.TotalSeconds+1);
                }
            }
            //date
            if ((v = getMatch(LANG.func_var_date)) != null)
            {
                iAnd++;
                aVarMatches.Add(v);
                // The current date is compared with the configured date using the configured
                // logic.
                FAVariableMatch match = new FAVariableMatch(new FAVariable(LANG.func_var_date, now, FAVariableType.DATE), v.getLogic());
                if (match.isMatch(v.getVariable(), ref lTriggerLogs))
                {
                    aMatches.Add(FAMatch.TRUE);
                }
                else 
                {
                    aMatches.Add(FAMatch.FALSE);
                    DateTime target = v.getValueAsDate(now);
                    TimeSpan ts;
                    if (target > now)
                    {
                        ts = new TimeSpan(target.Ticks - now.Ticks);
                    }
                    else if (target == now)
                    {
                        ts = new TimeSpan(1, 0, 0);
                    }
                    else 
                    {
                       ts= new TimeSpan(now.Ticks - target.Ticks);
                    }
                    lEsimtatesSecondsUntilTrigger = ((long)ts.TotalSeconds+1);
                }
                
            }
            // day of the week
            if ((v = getMatch(LANG.func_var_day_of_week)) != null)
            {
                iAnd++;
                aVarMatches.Add(v);
                // The current weekday is compared with the configured one using the configured
                // logic.
                FAVariableMatch match = new FAVariableMatch(new FAVariable(LANG.func_var_day_of_week, now.DayOfWeek, FAVariableType.DAYOFWEEK), v.getLogic());
                if (match.isMatch(v.getVariable(), ref lTriggerLogs))
                {
                    aMatches.Add(FAMatch.TRUE);
                }
                else 
                {
                    aMatches.Add(FAMatch.FALSE);
                    int target = (int)v.getValueAsDay();
                    int dtCurrent = (int)now.DayOfWeek;
                    TimeSpan ts;
                    // Numbers follow DayOfWeek, Sunday 0 to Saturday 6. For tomorrow's weekday,
                    // the estimate is the hours left today from now.Hour. Example: Thursday (4) at
                    // 15:xx with a Friday (5) target gives 9 h, stored as 32401.
                    if (target == dtCurrent + 1)
                    {
                        ts = new TimeSpan(24 - now.Hour, 0, 0);
                    }
                    else if (target > dtCurrent)
                    {
                        // A later weekday this week counts whole days. Example: Tuesday (2) to
                        // Friday (5) is 3 days, stored as 259201.
                        ts =  new TimeSpan(target - dtCurrent, 0, 0, 0);
                    }
                    else if (target == dtCurrent)
                    {
                        ts = new TimeSpan(1, 0, 0);
                    }
                    else
                    {
                        // An earlier weekday wraps around into the next week using the largest
                        // DayOfWeek value reported by getMaxEnumValue.
                        int iMax = MireTra.Agnostic.FATypeConversionFunctions.getMaxEnumValue(typeof(DayOfWeek))-dtCurrent;
                        ts = new TimeSpan(iMax+target, 0, 0, 0);
                    }
                    lEsimtatesSecondsUntilTrigger = (long)ts.TotalSeconds + 1;
                }
                
            }
            // The day-of-month condition is evaluated here by comparing now.Day directly instead
            // of through isMatch.
            if ((v = getMatch(LANG.func_var_day_of_month)) != null)
            {
                aVarMatches.Add(v);
                int targetDay = v.getValueAsInt();
                DateTime last_triggered = getMatch(LANG.func_var_date_last_triggered).getValueAsDate(now);
                iAnd++;
                if (now.Day == targetDay)
                {
                    // The year, month and day comparison passes only when the last firing falls on
                    // a date before today, so the condition fires once on its target day.
                    if (last_triggered.Year < now.Year
                        || (last_triggered.Year == now.Year && last_triggered.Month < now.Month)
                        || (last_triggered.Year == now.Year && last_triggered.Month == now.Month && last_triggered.Day < now.Day))
                    {
                        aMatches.Add(FAMatch.TRUE);
                    }
                    else 
                    {
                        aMatches.Add(FAMatch.FALSE);
                        int iAdd = now.Day;
                        int iDays;
                        TimeSpan ts;
                        if (targetDay > iAdd)
                        {
                            iDays = DateTime.DaysInMonth(now.Year, now.Month);
                            iDays -= iAdd;
                            ts = new TimeSpan(targetDay + iDays, 0, 0, 0);
                        }
                        else if (targetDay == iAdd)
                        {
                            ts = new TimeSpan(1, 0, 0);
                        }
                        else 
                        {
                            ts = new TimeSpan(iAdd - targetDay, 0, 0, 0);
                        }
                        lEsimtatesSecondsUntilTrigger = ((long)ts.TotalSeconds+1);
                    }
                }
                else
                {
                    aMatches.Add(FAMatch.FALSE);
                    int iAdd = now.Day;
                    int iDays;
                    TimeSpan ts;
                    if (targetDay > iAdd)
                    {
                        iDays = DateTime.DaysInMonth(now.Year, now.Month);
                        iDays -= iAdd;
                        ts = new TimeSpan(targetDay + iDays, 0, 0, 0);
                    }
                    else if (targetDay == iAdd)
                    {
                        ts = new TimeSpan(1, 0, 0);
                    }
                    else
                    {
                        ts = new TimeSpan(iAdd - targetDay, 0, 0, 0);
                    }
                    lEsimtatesSecondsUntilTrigger = ((long)ts.TotalSeconds + 1);
                }
            }
            // Logs each evaluated condition with its result and group logic. Any FALSE under AND
            // returns false at once, skipping the log lines of later conditions. FALSE results
            // under any other logic, DEALBREAKER included, are only counted.
            int iFalse = 0;
            for (int i = 0; i < aMatches.Count; i++)
            {
                lTriggerLogs.Add(new FALogLine(0, Languages.getTextFormatted(LANG.var_log_match_and_result_3p,
                    new String[] { aVarMatches[i].getName(), aMatches[i].ToString(), aVarMatches[i].getGroupLogic().ToString() })));
                if (aVarMatches[i].getGroupLogic() == FAGroupLogic.AND)
                {
                    if (aMatches[i] == FAMatch.FALSE)
                    {
                        return false;
                    }
                }
                else
                {
                    if (aMatches[i] == FAMatch.FALSE)
                    {
                        iFalse++;
                    }
                }

            }
            // Fails only when every evaluated condition failed. Example: an AND that passed plus
            // an OR that failed gives iFalse 1 and iAnd 2, so the trigger fires.
            if (iFalse == iAnd)
            {
                return false;
            }
            // Only a successful evaluation records now as the last firing, which the next
            // countdown, time-of-day and day-of-month checks read.
            setMatch(new FAVariableMatch[]{new FAVariableMatch(new FAVariable(LANG.func_var_time_last_triggered,
                    now.Hour+":"+ now.Minute+":"+ now.Second,
                    FAVariableType.TIME), FAMatchLogic.LESSER_THAN_OR_EQUAL)});
            setMatch(new FAVariableMatch[]{new FAVariableMatch(new FAVariable(LANG.func_var_date_last_triggered,
                now.Year+"_"+now.Month+"_"+now.Day, 
                FAVariableType.DATE), FAMatchLogic.LESSER_THAN_OR_EQUAL)});
            return true;
        }

        /// <summary>
        /// Reads its own DateTime.Now instead of the caller's captured instant, and compares only
        /// year, month and day.
        /// </summary>
        private bool triggeredToday()
        {
            setBlankLastTriggered();
            FAVariable vLastTriggeredDate = getMatch(LANG.func_var_date_last_triggered);
            DateTime dt_current_date = DateTime.Now;
            DateTime dt_last_triggered_date = vLastTriggeredDate.getValueAsDate(dt_current_date);
            return dt_current_date.Year == dt_last_triggered_date.Year
                && dt_current_date.Month == dt_last_triggered_date.Month
                && dt_current_date.Day == dt_last_triggered_date.Day;
        }

        /// <summary>
        /// Adds defaults of time 0:0:1 and date 1_1_1 only when the entries are absent, so the
        /// later getMatch calls return an entry instead of null. Stored entries are left unchanged.
        /// </summary>
        private void setBlankLastTriggered()
        {
            if (!hasMatch(LANG.func_var_time_last_triggered))
            {
                setMatch(new FAVariableMatch[]{new FAVariableMatch(new FAVariable(LANG.func_var_time_last_triggered,
                    0+":" + 0 + ":" + 1,
                    FAVariableType.TIME), FAMatchLogic.LESSER_THAN_OR_EQUAL)});
            }
            if (!hasMatch(LANG.func_var_date_last_triggered))
            {
                setMatch(new FAVariableMatch[]{new FAVariableMatch(new FAVariable(LANG.func_var_date_last_triggered,
                1+"_" + 1 + "_" + 1,
                FAVariableType.DATE), FAMatchLogic.LESSER_THAN_OR_EQUAL)});
            }
        }

        #region xml
        /// <summary>
        /// Wraps the base export in an element named by the lower-cased localized trigger noun.
        /// </summary>
        public XElement exportToXML()
        {
            return exportToXML(new XElement(Languages.getTextLower(LANG.func_noun_trigger)));
        }
        #endregion
    }
}
