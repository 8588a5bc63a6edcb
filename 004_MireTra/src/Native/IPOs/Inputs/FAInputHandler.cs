/*
 * Input handler: on each pass of its own worker it picks one updated input and moves that input's
 * fileOut result into the handler's ready list, which fileOut then drains for the caller. Inputs
 * passed over during selection grow impatient, so one skipped repeatedly is eventually chosen. The
 * handler is awake and not sleepable from construction.
 */
using MireTra.Agnostic.Branding;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Proc;
using MireTra.Agnostic.Variables;
using MireTra.Native.Files;
using MireTra.Native.ImportExport;
using MireTra.Native.Utility;
using System;
using System.ComponentModel;
using System.Xml.Linq;

namespace MireTra.Native.IPOs.Inputs
{
	public class FAInputHandler: FAIPOHandler
	{
        public FAInputHandler()
			: base()
		{
			wakeUp();
			setSleepable(false);
		}
        
        public bool       addInput(FAInput i)              { return addIPO(i); }
		public FAInput    getInput(int index)              { return (FAInput)getIPO(index); }
		public FAInput    getInputByName(string name)      { return (FAInput)getIPOByName(name); }
		public FAInput[]  getInputsByType(Type o)          { return FATypeConversionFunctions.convertIPOsToInputs(getIPOsByType(o)); }
		public void	      deleteAllInputs()                { deleteAllIPO(); }
		public void	      deleteInput(int index)           { deleteIPO(index); }
		public void	      deleteInputByName(string name)   { deleteIPOByName(name); }
		public int	      getInputCount()                  { return getIPOCount(); }
		public FAInput[]  getAllInputs()                   { return FATypeConversionFunctions.convertIPOsToInputs(getIPOs()); }
	 	
	 	/// <summary>
	 	/// Returns the first input in list order that is updated and has no error, or null;
	 	/// impatience is not used here.
	 	/// </summary>
	 	public FAInput getFirstInputReadyForWork()
	 	{
			for (int j = getInputCount(), i = 0; i < j; i ++)
			{
				if(getInput(i).isUpdated() && !getInput(i).isError() )
				{
					return getInput(i);
				}
			}
			return null;
		}

		/// <summary>
		/// Among updated, error-free inputs it picks the highest impatience, and ties go to the
		/// earlier index. Each eligible input not picked grows impatient. For example, with A=2,
		/// B=5 and C=5, A is held first, B replaces it and A grows to 3, C ties and grows, and B is
		/// returned.
		/// </summary>
		public FAInput getFirstInputReadyForWorkFairly()
	 	{
			int iNextIndex = -1;
			FAInput woi = null;
			for (int j = getInputCount(), i = 0; i < j; i ++)
			{
				if (getInput(i).isUpdated())
				{
                    getInput(i).trivial(LANG.ipo_log_updated);
					if (!getInput(i).isError())
					{
                        getInput(i).trivial(LANG.ipo_log_no_errors);
						if (woi == null)
						{
							woi       = getInput(i);
							iNextIndex= i;
						}
						else if (woi.getImpatience() < getInput(i).getImpatience())
						{
							woi        = getInput(i);
							// The previously held input becomes a passed-over input, so it grows
							// impatient too.
							if (iNextIndex != -1 ) getInput(iNextIndex).growImpatient();
							iNextIndex = i;
						}
						else
						{
							getInput(i).growImpatient();
						}
					}
				}
			}
			return woi;
		}

		protected override void workingWhileLoop(object sender, DoWorkEventArgs e)
	 	{
			if (cancelPending(sender, e)) return;

			FAInput woi = getFirstInputReadyForWorkFairly();
			// If the ready list is flagged by another call, this pass does nothing, and the input
			// stays updated for the next pass.
			if(woi != null && !isReadyFilesLocked())
			{
				lockReadyFiles();
				information(LANG.handler_log_ready_ipo_1p, woi.getName());
				woi.trivial(LANG.ipo_log_ready);
				//send files to handler
				try
				{
					FAFileType[] outFiles = woi.fileOut();
                    trivial(LANG.handler_log_ready_ipo_files_1p, outFiles.Length.ToString());
					// Only a nonempty result clears the input's updated flag and its impatience;
					// an empty one leaves it eligible again.
					if(outFiles.Length > 0)
					{
						woi.trivial(LANG.ipo_log_ready_files_1p, outFiles.Length.ToString());
						addReadyFiles(outFiles);
						woi.resetUpdated();
						woi.calmDown();
					}
				}
				catch(Exception exc)
				{
					warning(LANG.dev_log_message_1p, exc.Message);
					warning(LANG.dev_log_stack_1p, exc.StackTrace);
				}
				// Unlock and makeReady run even after an exception or zero files, so the flag
				// never stays set past this pass.
				unlockReadyFiles();
				makeReady();
				return;
			}
			trivial(LANG.handler_log_no_ready_ipo);
			return;
		}

		public void initLog(string sPath, params FALogLine[] ls)
		{
			base.initLog(Languages.getTextLower(LANG.func_noun_input), sPath, ls);
		}

        /// <summary>
        /// Only stages the value on each input; each input applies it on its own next worker pass.
        /// </summary>
        public void	setMemoryAllocation(ulong m)
		{
			for (int j = getInputCount(), i = 0; i < j; i ++)
			{
				getInput(i).setNewMemoryAllocation(m);
			}
		}
		
		/// <summary>
		/// Drains the ready list, so each file is returned once.
		/// </summary>
		public override FAFileType[] fileOut()
		{
			lockReadyFiles();
			FAFileType[] f = getReadyFiles();
			unlockReadyFiles();
			return f;
		}
		
		public override void startAllIPO()
		{
			for (int j = getInputCount(), i = 0; i < j; i ++)
			{
				getInput(i).start();
			}
		}
		
		public override void stopAllIPO(bool bDisableLogging = false)
		{
			for (int j = getInputCount(), i = 0; i < j; i ++)
			{
				getInput(i).stop(bDisableLogging);
			}
		}

		public FAInput[] getAllErrorInputs() { return FATypeConversionFunctions.convertIPOsToInputs(getAllErrored()); }
		public int       getAllErrorInputCount() { return getAllErroredCount(); }

         /// <summary>
         /// Adds each child element named by the lowercase input noun through addIPO, so a
         /// duplicate name throws and later inputs are not added.
         /// </summary>
         public override void importFromXML(XElement e)
		{
			foreach (XElement input in e.Elements(Languages.getTextLower(LANG.func_noun_input)))
			{
				addInput(FAIPOImporter.importInput(input));	
			}
		}
		
	}
}
