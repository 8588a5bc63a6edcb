/*
 * FAOutProc is the shared base for output and process stages. Its constructor picks the base label
 * from the stage type, registers this stage's name as an applied variable, and for outputs also
 * switches on the two formatting flags. Incoming files pass through fileIn, which adds them to the
 * prepare collection under the prepare lock and then hands them to the base class. fileInSafely is
 * the non-waiting form: it hands the files back unchanged when the prepare collection is already
 * locked.
 */
using System;
using System.Xml.Linq;

using MireTra.Agnostic;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Variables;
using MireTra.Native.Variables;
using MireTra.Native.Files;
using MireTra.Native.Tasks;
using MireTra.Agnostic.Error;

namespace MireTra.Native.IPOs
{
    // <summary>
    // The foundation for FAOutput and FAProcess objects.
    // </summary>
    public class FAOutProc : FAIPO
    {
        /// <summary>
        /// Only OUTPUT and PROCESS are accepted; any other type reaches the throw only after the
        /// base constructor has already run. iFileLimit defaults to Int32.MaxValue.
        /// </summary>
        public FAOutProc(String name, String output, FATask t, EIPOType typ, Int32 iFileLimit = Int32.MaxValue)
            : base(name, output, t.getBaseFolder(), typ == EIPOType.OUTPUT ? LANG.func_noun_output : LANG.func_noun_process, iFileLimit)
        {
            if (typ == EIPOType.OUTPUT)
            {
                // Registers an applied string variable under the last-output key whose value is
                // this stage's own name.
                addAppliedVariable(LANG.func_var_string_last_output, getName(), FAVariableType.STRING);

                // Both formatting flags start as true for outputs, so doFormatBadFiles and
                // doFormatBatchFiles report true until configuration changes them.
                setVariable(new FAVariable(LANG.func_var_bad_file_formatted, true));
                setVariable(new FAVariable(LANG.func_var_batch_file_formatted, true));
            }
            else if (typ == EIPOType.PROCESS)
            {
                addAppliedVariable(LANG.func_var_string_last_process, getName(), FAVariableType.STRING);
            }
            else
            {
                // The message carries the enum value's name, such as the name of an unsupported
                // EIPOType member.
                throw new FAError_InvalidParameter(FATypeConversionFunctions.enumValueNameToString(typ));
            }
        }

        /// <summary>
        /// Builds the stage from saved XML, so none of the applied variables or formatting flags
        /// from the other constructor are added here.
        /// </summary>
        public FAOutProc(XElement e, EIPOType t)
            : base(e, t == EIPOType.OUTPUT ? LANG.func_noun_output : LANG.func_noun_process)
        {
        }

        /// <summary>
        /// Completion is recorded only through the base updated flag; there is no separate
        /// completed state.
        /// </summary>
        protected void setCompleted(Boolean u)
        {
            setUpdated(u);
        }

        // <summary>
        // Check if we should format batch files.
        // </summary>
        public bool doFormatBatchFiles()
        {
            // Reads the batch-formatting flag that the output constructor sets to true.
            return isVariableTrue(LANG.func_var_batch_file_formatted, true);
        }

        // <summary>
        // Check if we should format bad files.
        // </summary>
        public bool doFormatBadFiles()
        {
            // Reads the bad-file-formatting flag that the output constructor sets to true.
            return isVariableTrue(LANG.func_var_bad_file_formatted, true);
        }

        // < summary >
        // Adds given files to the prepare collection.
        // </summary>
        public FAFileType[] fileInSafely(params FAFileType[] f)
        {
            // An empty array means the files were taken. Otherwise the same array comes back so
            // the caller can retry, e.g. three files passed while the lock is held returns those
            // three.
            if (!isPrepareFilesLocked())
            {
                fileIn(f);
                return new FAFileType[] { };
            }

            return f;
        }

        // < summary >
        // Adds given files to the prepare collection.
        // </summary>
        public override void fileIn(params FAFileType[] f)
        {
            // The prepare lock covers only addPrepareFile; base.fileIn runs after the lock is
            // released.
            lockPrepareFiles();

            addPrepareFile(true, f);

            unlockPrepareFiles();

            base.fileIn(f);
        }
    }
}
