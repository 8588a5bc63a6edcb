using MireTra.Agnostic;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Variables;
using MireTra.Native.Files;
using MireTra.Native.Tasks;
using MireTra.Native.Variables;
using System;
using System.Xml.Linq;

/// <summary>
/// Defines the <see cref="MireTra.Native.IPOs.Outputs" />
/// </summary>
namespace MireTra.Native.IPOs.Outputs
{
    /// <summary>
    /// Defines the <see cref="FAOutput_FailedFolder" />
    /// </summary>
    public class FAOutput_FailedFolder : FAOutput_Folder
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="FAOutput_FailedFolder"/> class.
        /// </summary>
        /// <param name="name">The name<see cref="string"/></param>
        /// <param name="outputPath">The outputPath<see cref="string"/></param>
        /// <param name="overwrite">The overwrite<see cref="bool"/></param>
        /// <param name="t">The t<see cref="FATask"/></param>
        /// <param name="iFileLimit">The iFileLimit<see cref="int"/></param>
        public FAOutput_FailedFolder(string name, string outputPath, bool overwrite, FATask t, int iFileLimit = Int32.MaxValue) : base(name, outputPath, overwrite, t, iFileLimit) {
            // A file matches when it has failed or is a bad file, and it has not already been
            // processed as failed.
            setFileMatch(new FAVariableMatch(new FAVariable(LANG.func_var_file_failed, "true", FAVariableType.BOOL), FAMatchLogic.EQUALS, FAGroupLogic.OR));
            setFileMatch(new FAVariableMatch(new FAVariable(LANG.func_var_bool_file_failed_processed, "false", FAVariableType.BOOL), FAMatchLogic.EQUALS, FAGroupLogic.AND)); // if we match on processed, that means another output already handled it.  we only want the first output to get it due to the move command
            setFileMatch(new FAVariableMatch(new FAVariable(LANG.func_var_bool_bad_file, true), FAMatchLogic.EQUALS, FAGroupLogic.OR));
            // Setting the processed flag stops any later failed-folder output from matching the
            // same file, so only the first one moves it.
            setAppliedVariable(new FAVariable(LANG.func_var_bool_file_failed_processed, "true", FAVariableType.BOOL));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FAOutput_FailedFolder"/> class.
        /// </summary>
        /// <param name="e">The e<see cref="XElement"/></param>
        public FAOutput_FailedFolder(XElement e) : base(e)
        {
        }
    }
}
