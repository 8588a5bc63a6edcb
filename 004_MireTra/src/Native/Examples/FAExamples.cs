/*
 * Builds sample tasks that read files from one folder or from three subfolders and pass them, with
 * no process stage, to a printer output, a folder output and a delete-from-pending output. An
 * input handler and an output handler are assembled from the helper factories and attached to the
 * task. The static counter shared by all helpers gives each named input and output a numbered
 * suffix, so names stay distinct across every task built in the same run.
 */
using MireTra.Agnostic.Lang;
using MireTra.Native.IPOs.Inputs;
using MireTra.Native.IPOs.Outputs;
using MireTra.Native.IPOs.Outputs.Printing;
using MireTra.Native.Tasks;
using System;

namespace MireTra.Native.Examples
{
    public static class FAExamples
    {
        /// <summary>
        /// Shared by every builder and helper and never reset. Starting from 0, one call to
        /// FolderIn3FolderOut1 names its inputs _0, _1 and _2, its folder output _3 and its
        /// delete-from-pending output _4.
        /// </summary>
        private static int iExCount = 0;

        public static FATask FolderInFolderOut(String inPath, String outPath)
        {
            Languages.setLanguage(LANG.LANG_ENG);
            FATask t = new FATask("E.g. Task: Folder In, Folder Out");
            FAInputHandler ins = new FAInputHandler();
            ins.addInput(FolderInput(inPath, t));
            FAOutputHandler outs = new FAOutputHandler();
            outs.addOutput(PrinterOutput(t));
            outs.addOutput(FolderOutput(outPath, t));
            outs.addOutput(new FAOutput_DeleteFromPending("E.g Null Output", t));
            t.setInput(ins);
            t.setProcess(null);
            t.setOutput(outs);

            return t;
        }

        public static FATask FolderIn3FolderOut1(String inPath, String outPath)
        {
            Languages.setLanguage(LANG.LANG_ENG);
            FATask t = new FATask("E.g. Task: Folder In, Folder Out");
            FAInputHandler ins = new FAInputHandler();
            // The subfolder number is appended directly, so inPath must already end with a
            // backslash; an inPath of "in\\" yields "in\\1\\".
            ins.addInput(FolderInput(inPath + "1\\", t));
            ins.addInput(FolderInput(inPath + "2\\", t));
            ins.addInput(FolderInput(inPath + "3\\", t));
            FAOutputHandler outs = new FAOutputHandler();
            outs.addOutput(PrinterOutput(t));
            outs.addOutput(FolderOutput(outPath, t));
            outs.addOutput(new FAOutput_DeleteFromPending("E.g Null Output_" + (iExCount++), t));
            t.setInput(ins);
            t.setProcess(null);
            t.setOutput(outs);

            return t;
        }

        public static FAInput_Folder FolderInput(String sPath, FATask ex)
        {
            return new FAInput_Folder("E.g. Input Folder_" + (iExCount++), sPath, false, ex);
        }

        public static FAOutput_Folder FolderOutput(String sPath, FATask ex)
        {
            return new FAOutput_Folder("E.g. Output Folder_" + (iExCount++), sPath, false, ex);
        }

        public static FAOutput_PrinterCombi PrinterOutput(FATask ex)
        {
            return new FAOutput_PrinterCombi("Kyocera", "Kyocera TASKalfa 3050ci KX", ex);
        }
    }
}
