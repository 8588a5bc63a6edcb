/*
 * An output that takes prepared files, logs each one and drops it without writing it anywhere. The
 * constructor sets the file match rules, and the worker loop empties the prepare list one file at
 * a time while checking for cancellation.
 */
using MireTra.Agnostic;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Variables;
using MireTra.Native.Files;
using MireTra.Native.Tasks;
using MireTra.Native.Variables;
using System;
using System.ComponentModel;
using System.Xml.Linq;

namespace MireTra.Native.IPOs.Outputs
{
    /// <summary>
    /// /dev/null output for every type of file.
    /// </summary>
    public class FAOutput_Null : FAOutput
    {
        /// <summary>
        /// The base class gets "dev/null" as its second argument and a file limit that defaults to
        /// int.MaxValue.
        /// </summary>
        public FAOutput_Null(String name,FATask t,int iFileLimit = int.MaxValue) : base(name,"dev/null",t,iFileLimit)
        {
            //Accept files that are not batch files.
          
            this.addFileMatch(new FAVariableMatch(new FAVariable(LANG.func_var_bool_batch_file,true),
                                                       FAMatchLogic.NOT_EQUAL,
                                                       FAGroupLogic.AND));
            //Refuse files that have flat out failed.
            this.removeFileMatch(new FAVariableMatch(new FAVariable(LANG.func_var_file_failed,"true",FAVariableType.BOOL),
                                                       FAMatchLogic.EQUALS,
                                                       FAGroupLogic.DEALBREAKER));
        }

        public FAOutput_Null(XElement e) : base(e)
        {
        }

        #region Abstract Override
        
        /// <summary>
        /// Loops until the prepare list is empty or cancellation is pending. If the list is locked,
        /// it logs busy and tries again at once with no wait. setCompleted(true) runs after each
        /// dropped file, so a list that is empty at the start leaves completion unset by this
        /// method.
        /// </summary>
        protected override void workingWhileLoop(object sender, DoWorkEventArgs e)
        {
            try
            {
                this.trivial(LANG.output_null_1p, new string[] { this.getPrepareFileCount().ToString() });
                while (this.getPrepareFileCount() > 0 && !this.cancelPending(sender,e))
                {
                        if (!this.isPrepareFilesLocked())
                        {
                            // The lock covers removing and logging one file and is released before
                            // the next pass of the loop.
                            this.lockPrepareFiles();
                            FAFileType f = removeFirstPrepareFile();
                            f.information(LANG.output_null_nulling_file_1p, new string[] { f.getID() });
                            this.important(LANG.output_null_log_file_gone_1p, new string[] { f.getOriginalFileName() });
                            f = null;
                            this.unlockPrepareFiles();
                            this.setCompleted(true);
                        }
                        else
                        {
                            this.trivial(LANG.output_busy);
                        }
                }
            }
            catch
            {
                throw;
            }
        }

        #endregion
    }
}
