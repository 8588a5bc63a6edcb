/*
 * Variant of the log archivist that archives without waiting. After the normal initialise builds
 * every input, it strips each input's countdown triggers and sets polling to 10000. Matched files
 * are then picked up on the next short poll instead of after 12 or 23 hours.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.ServiceProcess;
using Ionic.Zip;
using MireTra.Agnostic.Proc;
using MireTra.Agnostic.Lang;                    //For Exception Text
using MireTra.Agnostic.Variables;               //For FAVariable(s)
using MireTra.Agnostic.Logging;                 //For Logging
using MireTra.Agnostic.File;                    //For File Functions
using MireTra.Native.Files;                     //For FAFileType(s)
using MireTra.Native.IPOs.Inputs;               //For Archivist Inputs
using MireTra.Native.IPOs.Outputs;              //For Archivist Outputs
using MireTra.Native.Tasks;                     //For Archivist's Task(s)
using MireTra.Native.Variables;                 //For FAVariableMatches

namespace MireTra.Native {
    public class FALogArchivist_Immediate : FALogArchivist {
        public override void initialise(FATask[] tasks) {
            // Must run first: removeTriggersFromInputs only touches inputs that already exist.
            base.initialise(tasks);
            removeTriggersFromInputs();
        }

        private void removeTriggersFromInputs() {
            int iInputCount = getInputHandler().getInputCount();
            for (int a = 0; a < iInputCount; a++) {
                getInputHandler().getInput(a).deleteAllTriggers();
                getInputHandler().getInput(a).setPollingInterval(10000);
            }
        }
    }
}
