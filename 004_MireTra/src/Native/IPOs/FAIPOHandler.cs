/*
 * Coordinates an ordered list of IPO workers for one task, while also running as a background
 * worker of its own. removeIPOAt and insertIPOAt refuse to run unless the handler is stopped; the
 * protected delete methods do not check. Files are held in three places: the ready list that
 * subclasses fill and drain through fileOut, the delayed list keyed by the IPO index a file waits
 * for, and the batch escrow, which parks batch files until their batch is ready for the next
 * index. start runs the base worker before the IPOs, while stop and stopAndWait stop the IPOs
 * first. Logging calls are dropped until the log is initialised.
 */
using System;
using System.Collections.Generic;
using MireTra.Native.Files;
using MireTra.Agnostic.Error;
using MireTra.Native.ImportExport;
using MireTra.Native.Inheretance;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Threading;
using MireTra.Agnostic.Branding;
using MireTra.Agnostic.Logging;
using MireTra.Native.Tasks;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Proc;
using MireTra.Native.Utility;

namespace MireTra.Native.IPOs
{
	public class FAIPOHandler: FABackground
	{
		/// <summary>
		/// List order is the IPO index used by getIPO, setIPOIndex, the delayed-file keys and the
		/// batch escrow indexes.
		/// </summary>
		private List<FAIPO>           lIPOs             = new List<FAIPO>();
		//delayed files are files that cannot be processed by an IPO yet and must be delayed and returned on next poll
		private List<FAFileType>      lDelayedFiles     = new List<FAFileType>();
		//files that are ready should be locked, since file out may occur on a separate data path
		private List<FAFileType>      lReadyFiles       = new List<FAFileType>();
		//handler vars
		private bool                  bReady            = false;
		/// <summary>
		/// A plain flag: lockReadyFiles only sets it and does not block, so each caller must test
		/// isReadyFilesLocked itself before touching the ready list.
		/// </summary>
		private bool                  bReadyLocked      = false;
		private int                   iLastBadIPOCount  = 0;
		/// <summary>
		/// Kept below getIPOCount by setIPOIndex, which wraps any value at or past the count back
		/// to 0.
		/// </summary>
		private int                   ipoIndex          = 0;
		protected int                 iFileCount        = 0;
		private string                sTaskName         = "";
		//batch handler
		protected FABatchEscrowInterIPO_Handler interIPOBatchHandler  = new FABatchEscrowInterIPO_Handler();

		/// <summary>
		/// Passes the flavour's base wait in milliseconds to the background base.
		/// </summary>
		public FAIPOHandler()
			: base(MireTra_Flavour_Detail.getBaseMilliWait() )
		{
		}
		public void      setTaskName(string taskName)         { sTaskName = taskName; refreshTaskName(); }
		public string    getTaskName()                        { return sTaskName; }
		/// <summary>
		/// Pushes the handler's current task name to every IPO. setTaskName calls this, and addIPO
		/// stamps new IPOs, so all IPOs carry the same name.
		/// </summary>
		public void      refreshTaskName()
		{
			for (int j = getIPOCount(), i = 0; i < j; i++ ) { lIPOs[i].setTaskName(getTaskName()); }
		}
		public void      setReady(bool r)                     { bReady = r; }
		public bool      isReady()                            { return bReady; }
		public void      makeReady()                          { setReady(true); }
		public void      resetReady()                         { setReady(false); }
		public int       getFileCount()                       { return iFileCount; }
		protected int    getIPOIndex()                        { return ipoIndex; }
		protected void	 resetIPOIndex()                      { setIPOIndex(0); }
		protected void   setIPOIndex(int i)
		{
			// With 3 IPOs, setIPOIndex(2) stores 2, while setIPOIndex(3) or setIPOIndex(7) stores
			// 0.
			ipoIndex = i >= getIPOCount() ? 0 : i;
		}
		protected bool   isReadyFilesLocked()				    { return bReadyLocked; }
		protected void   lockReadyFiles()						{ setReadyFilesLock(true); }
		protected void   unlockReadyFiles()						{ setReadyFilesLock(false); }
		protected void   setReadyFilesLock(bool l)              { bReadyLocked = l; }
		/// <summary>
		/// Sets the handler's own level first, then copies it to every IPO in the list.
		/// </summary>
		public override void setLoggingPriorityLevel(LogPriority p)
		{
			base.setLoggingPriorityLevel(p);
			for (int j = getIPOCount(), i = 0; i < j; i++ )
			{
				 getIPO(i).setLoggingPriorityLevel(p);
			}
		}

		public int       getLastBadIPOCount()				     { return iLastBadIPOCount;}
		public void      setLastBadIPOCount(int c)               { iLastBadIPOCount = c;}
		/// <summary>
		/// True only when the handler has no files counted and no IPO reports running.
		/// </summary>
		public bool      readyToSleep()				         { return (getFileCount() == 0 && areAllIPOsAsleep()); }

		public FAIPO     removeIPOAt(int i)
		{
			if (!isStopped()) throw new FAError_IPOsNotStopped();

			FAIPO ipo = lIPOs[i];
			lIPOs.RemoveAt(i);
			return ipo;
		}

		/// <summary>
		/// When bUserExisting is true, every IPO with the same full type name is removed, and the
		/// last one found is inserted in place of the given instance. For example, with [A1, B, A2]
		/// where A1 and A2 share a type, inserting a new A at 0 removes both, leaves [B], and then
		/// inserts A2, giving [A2, B].
		/// </summary>
		public void      insertIPOAt(FAIPO ipo, int iIndex, bool bUserExisting = true)
		{
			if (!isStopped()) throw new FAError_IPOsNotStopped();

			//search for ipo of the same type
			if (bUserExisting)
			{
				FAIPO foundIPO = null;
				int  j = getIPOCount();
				for (int i = 0; i < j; )
				{
					if (getIPO(i).GetType().FullName == ipo.GetType().FullName)
					{
						foundIPO = removeIPOAt(i);
						j--;
					}
					else
						i++;
				}

				// The new instance is discarded, so the existing IPO keeps its own state and
				// settings.
				if (foundIPO != null) ipo = foundIPO;
			}
			// iIndex is applied to the list as it stands after any removals above, not to the
			// original positions.
			lIPOs.Insert(iIndex, ipo);
		}

		/// <summary>
		/// Null entries are skipped, so they count as running; an empty list returns true.
		/// </summary>
		public bool      areAllIPOsRunning()
		{
			for (int j = getIPOCount(), i = 0; i < j; i++ )
			{
				FAIPO ipo = getIPO(i);
				if (ipo != null && !ipo.isRunning()) return false;
			}
			return true;
		}

		/// <summary>
		/// Without bWakeIfNot, returns false at the first IPO that is not running. With it, every
		/// stopped IPO is prodded: one going to sleep is woken and still counts as running, one
		/// that is already starting is left alone, and any other is sent start and makes the result
		/// false. The result is therefore true only if no IPO needed a fresh start command.
		/// </summary>
		public bool      areAllIPOsRunningOrAsleep(bool bWakeIfNot = false)
		{
			bool bAlreadyRunning = true;
			this.trivial("checking for running or asleep IPOS, force wake: " + bWakeIfNot.ToString()); 
			int j = getIPOCount();
			this.information("total IPO count" + j.ToString());
			for (int i = 0; i < j; i++ )
			{
				FAIPO ipo = getIPO(i);
				if (ipo != null)
				{
					this.information("checking IPO " + ipo.getName());
					if (!ipo.isRunning())
					{
						if (ipo.isError())
						{
							this.warning("ipo has at least one error: " + ipo.getErrorMessage(0));
							this.development("ipo dev trace: " + ipo.getErrorTrace(0));
							// Only the first error's message and trace are logged, but all errors
							// are cleared.
							ipo.clearErrors();
						}
						this.trivial("ipo not running");
						if (bWakeIfNot)
						{
							/*
							 * if we are in the middle of going to sleep when a command to stop is received. 
							 */
							if (ipo.isGoingToSleep())
							{
								this.important("ipo going to sleep. Prodding");
								// bAlreadyRunning is left unchanged here, so a woken IPO does not
								// make the result false.
								ipo.wakeUpAndStart();
							}
							else if (!ipo.isStarting())
							{
								this.important("ipo not starting, prodding");
								bAlreadyRunning = false;
								ipo.important("prodding");
								if (ipo.start()) this.trivial("ipo set to start");
								else this.warning("ipo refused start command");
							}
							else
								ipo.important("task set to start, not prodding");
						}
						else return false;
					}
					else
						this.trivial("IPO " + ipo.getName() + " is running");
				}
				else this.warning("IPO is null!");
			}
			return bAlreadyRunning;
		}
		/// <summary>
		/// Here "asleep" only means not running; a null entry throws instead of being skipped as in
		/// areAllIPOsRunning.
		/// </summary>
		public bool      areAllIPOsAsleep()
		{
			for (int j = getIPOCount(), i = 0; i < j; i++ )
			{
				FAIPO ipo = getIPO(i);
				if (ipo == null) throw new Exception("IPO can not be null!");
				if (ipo.isRunning()) return false;
			}
			return true;
		}
		/** this is the same as if all IPOs are asleep
		 */
		public bool      areAllIPOsStopped()
		{
			return areAllIPOsAsleep();
		}

		/// <summary>
		/// Marks the file as waiting for the IPO at iForIndex before queuing it.
		/// </summary>
		public void      addDelayedFile(FAFileType f, int iForIndex)
		{
			f.setDelayed(iForIndex);
			addDelayedFile(f);
		}
		public void      addDelayedFile(FAFileType f)       { lDelayedFiles.Add(f); }
		public int       getDelayedFilesCount()             { return lDelayedFiles.Count; }
		/// <summary>
		/// Drains the whole delayed list and hands back only the files delayed for iForIndex. All
		/// other files are re-queued in their original order, so each matching file is returned
		/// once.
		/// </summary>
		public FAFileType[] getDelayedFiles(int iForIndex)
		{
			FAFileType[] files = lDelayedFiles.ToArray();
			lDelayedFiles.Clear();
			List<FAFileType> delayedFiles = new List<FAFileType>();
			for (int i = 0; i < files.Length; i++) 
			{ 
				if (files[i].isDelayed(iForIndex)) delayedFiles.Add(files[i]);
				else addDelayedFile(files[i]);
			}
			return delayedFiles.ToArray();
		}

		public void      clearErrorsFromIPO(int index)
		{
			FAStackLogger.testStack();
			// An index out of range is ignored rather than throwing.
			if (index > -1 && index < getIPOCount())
			{
				lIPOs[index].clearErrors();
			}
		}

        public override void setThreadName()
        {
            // Runs at most once, and only after a task name is set. An existing thread name is
            // kept, but the handler is still marked as named.
            if (!isThreadNameSet() && getTaskName() != "")
            {
                if (System.Threading.Thread.CurrentThread.Name == null)
                    System.Threading.Thread.CurrentThread.Name = "T: " + sTaskName + "--" + this.GetType().Name;
                threadNameSet();
            }
        }

		public int[] getEscrowBatchSizes()
		{
			return interIPOBatchHandler.getBatchSizes();
		}
		public FAFileType[] getBatchFilesReadyForIPOIndex(int index, bool bOrderbatch = false)
		{
			return interIPOBatchHandler.getReadyBatchesForIndex(index, bOrderbatch);
		}
		public bool      isBatchReadyForIndex(int index)
		{
			return interIPOBatchHandler.isBatchReadyForIndex(index);
		}
		/// <summary>
		/// Files that are part of a batch go into the escrow for ipoNextIndex and are left out of
		/// the result; all other files are returned in their input order.
		/// </summary>
		public FAFileType[] processFilesToBatchForIndex(FAFileType[] files, int ipoNextIndex)
		{
			List<FAFileType> newFiles = new List<FAFileType>(files.Length);
			foreach (FAFileType file in files)
			{
				if (file.isPartOfBatch()) interIPOBatchHandler.addFilesToBatch(file, ipoNextIndex);
				else newFiles.Add(file);
			}
			return newFiles.ToArray();
		}
		/// <summary>
		/// Passes the current IPO count so the escrow can find batches whose target index is beyond
		/// the list.
		/// </summary>
		public FABatchEscrow[] removeAllOutOfReachBatchEscrows()
		{
			return interIPOBatchHandler.removeAllOutOfReachBatchEscrows(getIPOCount());
		}

        /// <summary>
        /// For files leaving the IPO at ipoLastIndex (say 1), batch files are parked for index 2.
        /// The result holds the non-batch files first, followed by any escrowed batch files now
        /// ready for index 2.
        /// </summary>
        public FAFileType[] filesPartOfBatch(FAFileType[] files, int ipoLastIndex, bool bOrderBatch)
		{
        	List<FAFileType> newFiles = new List<FAFileType>(files.Length);
			newFiles.AddRange(processFilesToBatchForIndex(files, ipoLastIndex + 1));
			newFiles.AddRange(getBatchFilesReadyForIPOIndex(ipoLastIndex + 1, bOrderBatch));
			return newFiles.ToArray();
		}
		    
		//file list methods
		//adds an array to the ready files list
		protected void	addReadyFiles(params FAFileType[] f)
		{
			lReadyFiles.AddRange(f);
		}

		//retrieve the current list of ready files
		protected FAFileType[] getReadyFiles()
		{
			// Copies the list and then clears it, so each ready file is handed out only once.
			FAFileType[] f = lReadyFiles.ToArray();
			clearReadyFiles();
			return f;
		}

		//clear the ready files
		protected void clearReadyFiles()
		{
			lReadyFiles.Clear();
		}

		public string[] getIPONames()
		{
			List<string> IPOs = new List<string>();
			for (int j = getIPOCount(), i = 0; i <j; i++)
			{
				FAIPO ipo = getIPO(i);
				if (ipo != null)
					IPOs.Add(ipo.getName().ToString());
			}
			return IPOs.ToArray();
		}

		public FAIPO[]   getIPOs()
		{
			return lIPOs.ToArray();
		}
			    
		/// <summary>
		/// The same instance is rejected with false. A different IPO whose name matches an existing
		/// one, ignoring case, throws FAError_NonUniqueName. An accepted IPO gets the task name and
		/// is appended at the end.
		/// </summary>
		protected bool   addIPO(FAIPO ipo)
		{
			if(!lIPOs.Contains(ipo))
			{
				//check number of IPOs with same name
				for (int j = getIPOCount(), i = 0; i < j; i ++)
				{
					FAIPO queryIPO = getIPO(i);
					if(queryIPO != null && queryIPO.getName().ToLower() == ipo.getName().ToLower())
					{
						throw new FAError_NonUniqueName(ipo.getName());
					}
				}
				ipo.setTaskName(getTaskName());
				lIPOs.Add(ipo);
				return true;
			}
			return false;
		}

		public FAIPO     getIPO(int index)
		{
				return lIPOs[index];
		}

		/// <summary>
		/// Matching ignores case and returns the first match, or null if nothing matches.
		/// </summary>
		protected FAIPO     getIPOByName(string name)
		{
			for (int j = getIPOCount(), i = 0; i < j; i ++)
			{
				if(lIPOs[i].getName().ToLower() == name.ToLower())
					return getIPO(i);
			}
			return null;
		}

		/// <summary>
		/// Compares full type names exactly, so subclasses of ty are not included.
		/// </summary>
		protected FAIPO[]     getIPOsByType(Type ty)
		{
			List<FAIPO> tIPOs = new List<FAIPO>();
			for (int j = getIPOCount(), i = 0; i < j; i ++)
			{
				if (getIPO(i).GetType().FullName == ty.FullName) tIPOs.Add(getIPO(i));
			}
			return tIPOs.ToArray();
		}

		protected bool     doesIPOTypeExist(Type t)
		{
			for (int j = getIPOCount(), i = 0; i < j; i ++)
			{
				if (getIPO(i).GetType().FullName == t.FullName) return true;
			}
			return false;
		}

		protected void	deleteAllIPO      ()
		{
			lIPOs.Clear();
		}

		protected void	deleteIPO         (int index)
		{
			lIPOs.RemoveAt(index);
		}

		protected void	deleteIPOByName   (string name)
		{
			FAIPO ipo = getIPOByName(name);
			if (ipo != null) lIPOs.Remove(ipo);
		}

		/// <summary>
		/// The IPO is started before the containment check, so start runs even when the IPO is
		/// already listed and is not inserted again.
		/// </summary>
		protected void       insertIPO         (int iIndex, FAIPO ipo, bool bStartIPO)
		{
			if (bStartIPO) ipo.start();
			if (!lIPOs.Contains(ipo)) lIPOs.Insert(iIndex, ipo);
		}

		public int           getIPOCount       ()    { return lIPOs.Count; }

		protected void       makeIPOImpatient  (int i) { getIPO(i).growImpatient(); }
		protected int        getIPOImpatience  (int i) { return getIPO(i).getImpatience(); }
		protected void       calmDownIPO       (int i) { getIPO(i).calmDown(); }

		public bool          allIPOHealthy()
		{
			for (int j = getIPOCount(), i = 0; i < j; i ++)
			{
				if (getIPO(i).isError())
					return false;
			}
			return true;
		}

		public void          resetIPOHealth()
		{
			for (int j = getIPOCount(), i = 0; i < j; i ++)
			{
				getIPO(i).clearErrors();
			}
		}

		/// <summary>
		/// The base worker starts first, then every IPO through the subclass's startAllIPO.
		/// </summary>
		public override void start()
		{
			information(LANG.handler_log_starting);
			base.start();
			startAllIPO();
		}

		/// <summary>
		/// Stops the IPOs before the handler's own worker, so the handler stops last.
		/// </summary>
		public override void stop(bool bDisableIPO = false)
		{
			information(LANG.handler_log_stopping);
			stopAllIPO(bDisableIPO);
			base.stop(bDisableIPO);
		}

		/// <summary>
		/// Blocks with no timeout: it first polls until no IPO reports running, then until the
		/// handler is no longer busy. The flag is passed to stopAllIPO, while the base stop always
		/// gets false.
		/// </summary>
		public void stopAndWait(bool bDisableLogging = false)
		{
			information(LANG.handler_log_stopping_and_waiting);
			stopAllIPO(bDisableLogging);
			base.stop(false);
			//wait until all IPOs are stopped
			while (true)
			{
				bool bIpoIsRunning = false;
				for (int j = getIPOCount(), i = 0; i < j; i ++)
				{
					// The assignment keeps the running state of the first IPO found running, and
					// the loop breaks on it.
					if (bIpoIsRunning = getIPO(i).isRunning()) break;
				}
				if (!bIpoIsRunning) break;
				// Polls at a tenth of the base wait.
				Thread.Sleep(MireTra_Flavour_Detail.getBaseMilliWait()/10);
			}
			//wait until IPO can stop
			information(LANG.handler_log_stopping_and_waiting_base);
			while (this.isBusy())  Thread.Sleep(MireTra_Flavour_Detail.getBaseMilliWait()/10);
			information(LANG.handler_log_all_stopped);
		}

		protected FAIPO[] getAllErrored()
		{
			List<FAIPO> erroneousInputs = new List<FAIPO>();
			for (int j = getIPOCount(), i = 0; i < j; i ++)
			{
				FAIPO ipo = getIPO(i);
				if(ipo != null && ipo.isError())
				{
					erroneousInputs.Add(ipo); 
				}
			}
			return erroneousInputs.ToArray();
		}

		protected int getAllErroredCount()
		{
			return getAllErrored().Length; 
		}
        
        //starts all required IPOs 
        public void restartRequiredIPOs()
		{
			// Skips null and errored IPOs. An IPO is restarted when it asks for a restart, or when
			// it is stopped while still holding files. A failed restart is stored on that IPO as
			// an error instead of being thrown.
			for (int j = getIPOCount(), i = 0; i < j; i ++)
			{
				FAIPO ipo = getIPO(i);
				if (ipo == null || ipo.isError())
					continue;
				else if (ipo.isRestartNeeded() || (!ipo.isRunning() && ipo.getFileCount() > 0) )
				{
					try
					{
						getIPO(i).restart();
					}
					catch(Exception e)
					{
						 getIPO(i).addError(e);
					}
				}
			}
		}
		
		/// <summary>
		/// The base log is named by sName and the lowercase handler noun. Any lines passed in are
		/// then replayed with their own priority and timestamps.
		/// </summary>
		protected void initLog(string sName, string sPath, params FALogLine[] ls)
		{
			base.initLog(sName, sPath, Languages.getTextLower(LANG.func_noun_handler));
			if (ls != null && ls.Length > 0)
            {
                foreach (FALogLine l in ls)
                    log(l.getLogPriority(), l.getTimeStamp(), l.getMessage());
            }
		}

		/// <summary>
		/// This and the logging overrides below do nothing until the log is initialised, so calls
		/// made before initLog are lost rather than failing.
		/// </summary>
		public override void trivial(string message, params string[] paramVar)
		{
			if (isLogInitialised()) base.trivial(message, paramVar);
		}
		public override void information(string message, params string[] paramVar)
		{
			if (isLogInitialised()) base.information(message, paramVar);
		}
		
		public override void important(string message, params string[] paramVar)
		{
			if (isLogInitialised()) base.important(message, paramVar);
		}
		
		public override void warning(string message, params string[] paramVar)
		{
			if (isLogInitialised()) base.warning(message, paramVar);
		}
		
		public override void error(string message, params string[] paramVar)
		{
			if (isLogInitialised()) base.error(message, paramVar);
		}
		
		public override void development(string message, params string[] paramVar)
		{
			if (isLogInitialised()) base.development(message, paramVar);
		}
		/// <summary>
		/// Before log initialisation these getters return an empty string, or null for getLog, and
		/// the setters do nothing.
		/// </summary>
		public override string getID()                               { if (isLogInitialised()) return base.getID(); return ""; }
		public override void setType(string type)                    { if (isLogInitialised()) base.setType(type); }
		public override string getType()                             { if (isLogInitialised()) return base.getType(); return "";}
		public override string getTimeStampFormat()                  { if (isLogInitialised()) return base.getTimeStampFormat(); return "";}
		public override void setTimeStampFormat(string sFormat)      { if (isLogInitialised()) base.setTimeStampFormat(sFormat); }
		public override XElement getLog(int iLinesFromBottom = -1)   { if (isLogInitialised()) return base.getLog(iLinesFromBottom); return null; }

		#region terminate and override functions

		/// <summary>
		/// Subclasses must override startAllIPO, stopAllIPO, fileOut and importFromXML; the base
		/// versions throw.
		/// </summary>
		public virtual void        startAllIPO()                                      { throw new FAError_UnimplementedInheretedFunction(); }
		public virtual void        stopAllIPO(bool bDisableLogging = false)           { throw new FAError_UnimplementedInheretedFunction(); }
		/// <summary>
		/// Once the log is initialised, stamps the handler's logging level onto each incoming file
		/// as its minimum level; the same array is returned.
		/// </summary>
		public virtual FAFileType[]fileIn(params FAFileType[] f) {

			if (isLogInitialised()) { for (int i = 0; i < f.Length; i++) { f[i].setMinimumLoggingLevel(getLoggingPriorityLevel()); } }

			return f;
		}
		public virtual FAFileType[]fileOut()                                          { throw new FAError_UnimplementedInheretedFunction(); }
        public virtual void        importFromXML(XElement e)                          { throw new FAError_UnimplementedInheretedFunction(); }
		#endregion
	}
}
