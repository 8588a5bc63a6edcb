/*
 * Marks a task as reserved and gives it a delay that increases on each call. The constructor
 * passes true three times to the base, and stop always disables IPOs whatever the caller passes.
 */
using MireTra.Native.IPOs.Outputs;
using MireTra.Native.IPOs.Inputs;
using MireTra.Native.IPOs.Processes;
using MireTra.Agnostic.Error;

namespace MireTra.Native.Tasks {
    public class FAReservedTask : FATask {
        private long iDelay;
        private long iJump = 150L;

        public FAReservedTask(string sName, FAInputHandler i, FAProcessHandler p, FAOutputHandler o) : base(sName, i, p, o, true, true, true) {
            setReserved(true);
        }

        /// <summary>
        /// Adds iJump to iDelay on each call, so the calls return 150, 300, 450 and so on.
        /// </summary>
        protected long getNewDelay() {
            if (iDelay + iJump > long.MaxValue) {
                iJump += 30L;
                iDelay = 0L;
            }
            iDelay += iJump;
            return iDelay;
        }

        /// <summary>
        /// The base version always throws, so a subclass has to override it.
        /// </summary>
        public virtual void initialise(FATask[] tasks) {
            throw new FAError_UnimplementedInheretedFunction();
        }

        public override void stop(bool bDisableIPOs = false) {
            base.stop(true);
        }
    }
}
