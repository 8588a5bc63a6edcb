/*
 * Base for input IPOs, adding a memory budget, a file tally and an update time to the IPO base.
 * Inputs are built awake and cannot sleep. A new memory allowance is first staged by
 * setNewMemoryAllocation and only takes effect on a later pass of the worker loop, which swaps it
 * in and zeroes the usage count. dtUpdateTime is pushed ten seconds ahead on start, and is stored
 * in XML as ticks.
 */
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Variables;
using MireTra.Native.Files;
using MireTra.Native.Tasks;
using System.ComponentModel;
using System;
using System.Xml.Linq;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Proc;
using MireTra.Native.Utility;

namespace MireTra.Native.IPOs.Inputs
{
	public abstract class FAInput : FAIPO
	{
		//managed memory oveload 128MB
		private UInt64 lMemoryAllowance= 128000000;
		/// <summary>
		/// Staged allowance; 0 means nothing is staged.
		/// </summary>
		private UInt64 lNewMemoryAllowance = new UInt64();
		/// <summary>
		/// A plain flag that makes staging and applying skip while the other is in progress.
		/// </summary>
		private bool   bNewMemoryAllowanceLocked = false;
		private UInt64 lCurrentMemoryUsage = new UInt64();
		protected DateTime dtUpdateTime; //last file found - used to determine its ok to wait for another file to find

		/// <summary>
		/// Publishes this input's name as the last-input variable and sets the update time to
		/// DateTime.MinValue through init.
		/// </summary>
		public FAInput(string name, string input, FATask t, int iFileLimit = System.Int32.MaxValue)
			: base (name, input, t.getBaseFolder(), Agnostic.Lang.LANG.func_noun_input, iFileLimit)
		{
			addAppliedVariable(LANG.func_var_string_last_input, getName(), FAVariableType.STRING);
			init();
			setSleepable(false);
			wakeUp();
		}

        public FAInput(XElement e)
			: base(e, Agnostic.Lang.LANG.func_noun_input)
		{
			setSleepable(false);
			wakeUp();
		}
        
        public override bool        start()    {
			// UTC now plus ten seconds, so the first wait window ends ten seconds after start.
			dtUpdateTime = DateTime.UtcNow.AddSeconds(10);
			return base.start();
		}
        
        protected string getInput()        { return getIPOSource(); }
        protected void   setInput(string path)    { setIPOSource(path); }
       
        public  override XElement exportToXML()
		{
			XElement logXml = base.exportToXML();
			// Stored as DateTime ticks, which importFromXML reads back.
			logXml.Add(new XElement(Languages.getTextLower(LANG.func_noun_update_time), dtUpdateTime.Ticks.ToString()));
			return logXml;
		}

        public override void importFromXML(XElement n)
		{
			base.importFromXML(n);
			
			XElement upDateElement = n.Element(Languages.getTextLower(Agnostic.Lang.LANG.func_noun_update_time));
			string upDateTime = upDateElement != null ? upDateElement.Value : null;
            if (upDateTime != null)
            {
                // Int64.Parse throws on a value that is not a whole number. When the element is
                // missing, init resets the time to MinValue instead.
                dtUpdateTime = new DateTime(Int64.Parse(upDateTime));
            }
            else init();
		} 
		
		protected void init()
		{
			dtUpdateTime = DateTime.MinValue;
		}

		/// <summary>
		/// Each file adds to exactly one of the bad, batch or plain counters, checked in that
		/// order, while the total grows by the full array length.
		/// </summary>
		protected void tallyFile(params FAFileType[] f)
		{
			foreach (FAFileType file in f)
			{
				if (file.isBadFile()) ++iBadFileCount;
				else if (file.isBatchFile()) ++iBatchFileCount;
				else ++iFileCount;
			}
			iTotalFileCount += f.Length;
		}

        /* should the input log new file that it takes in */
        protected bool    isFileLoggingEnabled() { return getVariableOverride(Agnostic.Lang.LANG.func_var_bool_file_logging, (FAFileType)null, true); }
		public    void    enableFileLogging(bool bEn) { this.setVariable<bool>(LANG.func_var_bool_file_logging, bEn, FAVariableType.BOOL); }

        //MEMORY
        public void        setNewMemoryAllocation(UInt64 m)
		{
			// A zero value is ignored, and a call made while the flag is set is dropped rather
			// than queued.
			if (!isNewMemoryAllocationLocked() && m > 0)
			{
				lockNewMemoryAllocation();
				lNewMemoryAllowance = m;
				unlockNewMemoryAllocation();
			}
		}
		private void      updateMemoryAllocation()
		{
			// Applies only a staged, nonzero value that differs from the current allowance.
			// Staging is then cleared and the usage count reset to zero, so usage is measured
			// against the new budget.
			if (!isNewMemoryAllocationLocked() 
				&& getNewMemoryAllocation() > 0 
				&& getNewMemoryAllocation() != getMemoryAllocation())
			{
				lockNewMemoryAllocation();
				setMemoryAllocation(getNewMemoryAllocation());
				lNewMemoryAllowance = 0;
				resetCurrentMemory();
				unlockNewMemoryAllocation();
			}
		}
		protected bool     isNewMemoryAllocationLocked()  { return bNewMemoryAllowanceLocked; }
		private   void     lockNewMemoryAllocation()       { bNewMemoryAllowanceLocked = true; }
		private   void     unlockNewMemoryAllocation()     { bNewMemoryAllowanceLocked = false; }
		protected void      setMemoryAllocation(UInt64 m)  { lMemoryAllowance = m; }
		public    UInt64    getMemoryAllocation()          { return lMemoryAllowance; }
		public    UInt64    getNewMemoryAllocation()       { return lNewMemoryAllowance; }
		public void         addToCurrentMemory(UInt64 m)   { lCurrentMemoryUsage += m; }
		public void         resetCurrentMemory()           { lCurrentMemoryUsage = 0; }
		public    UInt64    getCurrentMemory()             { return lCurrentMemoryUsage; }
		/// <summary>
		/// With the default allowance of 128000000, a current use of 100000000 and a new file of
		/// 30000000 give 130000000, so this returns false; a file of 28000000 exactly fits.
		/// </summary>
		protected bool      fileWillFitInMemory(UInt64 newFileMem) { return (getCurrentMemory() + newFileMem) <= getMemoryAllocation();}
		protected virtual   FAFileType[] moveToPendingFolder(params FAFileType[] f)  { throw new FAError_UnimplementedInheretedFunction(); }
		
		/// <summary>
		/// At this level each worker pass only applies any staged memory allowance.
		/// </summary>
		protected override void workingWhileLoop(object sender, DoWorkEventArgs e)
		{
			updateMemoryAllocation();
		}
	}
}
