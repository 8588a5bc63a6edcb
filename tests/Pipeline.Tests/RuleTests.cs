/*
 * Exercises pipeline rules on objects built in this process rather than through the service: file
 * masks on a task's first IPO, trigger conditions on a FATriggerMatcher, batch escrow ordering and
 * completion, email readiness, meta file writing, routing of failed files among a task's outputs,
 * and the Business type's limit checks. Most tests build a fresh FATask_SP_Business through
 * task(), which gives each run its own name. They call cleanUp in a finally block, so a failing
 * assertion still removes the task. Flavour details are set once in the static constructor, before
 * any test builds a task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Variables;
using MireTra.Native.Files;
using MireTra.Native.IPOs;
using MireTra.Native.IPOs.Outputs;
using MireTra.Native.IPOs.Processes;
using MireTra.Native.Variables;
using SilentPrint;
using Xunit;

namespace Pipeline.Tests
{
    /// <summary>
    /// The rules the pipeline rests on, through the same classes the service builds: the file
    /// masks of an IPO, trigger conditions, the batch sort, which output takes a failed file, and
    /// the Business type's limits.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Runs once for the class before any member is used, so Family.setFlavourDetails has
        /// already run when the task, output and file constructors below are called.
        /// </summary>
        static RuleTests()
        {
            Family.setFlavourDetails();
        }

        private static FATask_SP_Business task(string sName)
        {
            // The "N" format gives 32 hex digits with no hyphens, and only the first six are kept.
            // For example, task("mask") yields pl_rule_mask_ followed by six hex characters, so
            // repeated or parallel runs do not build tasks under the same name.
            return new FATask_SP_Business("pl_rule_" + sName + "_" + Guid.NewGuid().ToString("N").Substring(0, 6));
        }

        [Theory]
        [InlineData("/in/a.txt", true)]
        [InlineData("/in/B.TXT", true)]
        [InlineData("/in/c.dat", false)]
        public void InputMask_TakesOnlyMatchingFiles(string sPath, bool bTaken)
        {
            FATask_SP_Business t = task("mask");
            try
            {
                // Takes the first IPO of the input handler and adds one OR rule on the file
                // extension, compared without regard to case. The B.TXT row shows that case is
                // ignored, and the c.dat row shows that another extension is refused.
                FAIPO watch = t.getInputHandler().getIPOs()[0];
                watch.addFileMatch(new FAVariableMatch(new FAVariable("func_var_file_extension", "txt", FAVariableType.STRING), FAMatchLogic.EQUALS_CASE_INSENSITIVE, FAGroupLogic.OR));
                List<FALogLine> logs = new List<FALogLine>();

                // logs is passed by ref so fileMatch can add lines to it, but only the returned
                // bool is checked.
                Assert.Equal(bTaken, watch.fileMatch(new FAFile(sPath), ref logs));
            }
            finally
            {
                t.cleanUp();
            }
        }

        [Fact]
        public void InputMask_NeedsOneOfItsOrRules()
        {
            FATask_SP_Business t = task("or");
            try
            {
                FAIPO watch = t.getInputHandler().getIPOs()[0];
                // A REQUIRED rule for dat sits beside an OR rule for txt. c.dat meets the required
                // rule but matches no OR rule, and the test expects it to be refused. So when OR
                // rules are present, one of them must match as well.
                watch.addFileMatch(new FAVariableMatch(new FAVariable("func_var_file_extension", "dat", FAVariableType.STRING), FAMatchLogic.EQUALS_CASE_INSENSITIVE, FAGroupLogic.REQUIRED));
                watch.addFileMatch(new FAVariableMatch(new FAVariable("func_var_file_extension", "txt", FAVariableType.STRING), FAMatchLogic.EQUALS_CASE_INSENSITIVE, FAGroupLogic.OR));
                List<FALogLine> logs = new List<FALogLine>();

                Assert.False(watch.fileMatch(new FAFile("/in/c.dat"), ref logs));
            }
            finally
            {
                t.cleanUp();
            }
        }

        [Fact]
        public void InputMask_WildcardMatchesPiecesThatFollowEachOther()
        {
            FATask_SP_Business t = task("wild");
            try
            {
                FAIPO watch = t.getInputHandler().getIPOs()[0];
                // With CONTAINS, the asterisks split the mask into report, 2024 and final.
                // report_2024_final matches because those pieces appear in that order in the file
                // name.
                watch.addFileMatch(new FAVariableMatch(new FAVariable("func_var_file_name", "report*2024*final", FAVariableType.STRING), FAMatchLogic.CONTAINS, FAGroupLogic.OR));
                List<FALogLine> logs = new List<FALogLine>();

                Assert.True(watch.fileMatch(new FAFile("/in/report_2024_final.pdf"), ref logs));
            }
            finally
            {
                t.cleanUp();
            }
        }

        [Theory]
        [InlineData("count", new[] { "/in/a.txt" }, false)]
        [InlineData("count", new[] { "/in/a.txt", "/in/b.txt" }, true)]
        [InlineData("name", new[] { "/in/a.txt" }, false)]
        [InlineData("name", new[] { "/in/a.txt", "/in/release.txt" }, true)]
        [InlineData("count and name", new[] { "/in/release.txt" }, false)]
        public void Trigger_FiresOnItsCondition(string sKind, string[] files, bool bFires)
        {
            FATriggerMatcher m = new FATriggerMatcher();
            // Both conditions are joined with AND. The rows show that the count trigger needs two
            // files, so one does not fire. The name trigger needs a file whose name holds release.
            // With both set, a lone release.txt fails the count.
            if (sKind.Contains("count"))
            {
                m.setFileLimitTrigger(2, FAGroupLogic.AND);
            }
            if (sKind.Contains("name"))
            {
                m.setFileNameTrigger("release", FAGroupLogic.AND);
            }
            List<FALogLine> logs = new List<FALogLine>();
            // lWait is passed by ref for the matcher to set, and its value is not checked here.
            long lWait = 0;

            Assert.Equal(bFires, m.isTriggered(files, ref logs, ref lWait));
        }

        [Theory]
        [InlineData(true, new[] { "a", "b", "c" })]
        [InlineData(false, new[] { "c", "b", "a" })]
        public void BatchSort_OrdersByTheVariable(bool bAscending, string[] expected)
        {
            FABatchFile batch = new FABatchFile("rule_batch");
            FABatchEscrow escrow = new FABatchEscrow(batch);
            // Files arrive in the order b, a, c with received order 1, 2, 3, while rank gives a=1,
            // b=2, c=3. An outcome of a, b, c or c, b, a can therefore only come from sorting on
            // rank, not on arrival order.
            int i = 1;
            foreach (string s in new[] { "b", "a", "c" })
            {
                FAFile f = new FAFile("/in/" + s + ".txt");
                f.setVariable(new FAVariable("rank", s == "a" ? 1 : s == "b" ? 2 : 3));
                f.setOrderReceived(i++);
                escrow.addFile(batch.addFile(f));
            }
            escrow.setVarToOrder("rank");
            escrow.setOrderAscending(bAscending);

            escrow.reOrderFiles();

            // Names are read back through func_var_file_name_without_extension, so /in/a.txt reads
            // as a.
            Assert.Equal(expected, escrow.getAllFiles().Select(f => f.getVariableByName("func_var_file_name_without_extension").getValue()).ToArray());
        }

        [Fact]
        public void BatchEscrow_CompletesWhenAFailedDocumentCameBeforeTheHeader()
        {
            FABatchFile batch = new FABatchFile("rule_escrow");
            FAFile a = new FAFile("/in/a.txt"), b = new FAFile("/in/b.txt");
            batch.addFile(a);
            batch.addFile(b);
            b.setVariable(new FAVariable("func_var_file_failed", true));
            // The escrow is built on b, a document already marked failed, instead of on the batch.
            // a is added next and the batch header last, and the escrow must still report the
            // batch complete.
            FABatchEscrow escrow = new FABatchEscrow(b);
            escrow.addFile(a);

            escrow.addFile(batch);

            Assert.True(escrow.isBatchComplete());
        }

        [Fact]
        public void Email_IsReadyWhenEachBatchDocumentArrived_EvenWithARepeat()
        {
            FABatchFile batch = new FABatchFile("rule_mail");
            FAFile x = new FAFile("/in/x.txt"), y = new FAFile("/in/y.txt");
            batch.addFile(x);
            batch.addFile(y);
            FAEmail e = new FAEmail("rule_mail");

            // x is passed twice. The email must still be ready once x, y and the batch they belong
            // to have all been added.
            e.addFiles(true, x, y, x, batch);

            Assert.True(e.isReady());
        }

        /// <summary>
        /// With overwrite, a summary whose text can't be made leaves the file it would replace as
        /// it was, and a summary for a path not yet taken is written there.
        /// </summary>
        [Fact]
        public void MetaFile_Overwrite_KeepsTheOldFileWhenWritingFails_AndWritesANewPath()
        {
            // A unique temp folder holds both files, so the finally block can remove everything
            // with one recursive delete.
            string sDir = Path.Combine(Path.GetTempPath(), "pl_rule_meta_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sDir);
            try
            {
                string sOld = Path.Combine(sDir, "old.txt");
                File.WriteAllText(sOld, "old");
                // An FAMetaFile built on old.txt with the data meta is saved over that same path
                // with overwrite set. old.txt must still read old afterwards, so a failed write
                // leaves the existing file untouched.
                new FAMetaFile(sOld, "meta").saveFormattedDataString(sOld, true);
                Assert.Equal("old", File.ReadAllText(sOld));

                FABatchFile batch = new FABatchFile("rule_meta");
                batch.addFile(new FAFile("/in/a.txt"));
                string sNew = Path.Combine(sDir, "new.txt");
                // A batch holding one file is saved to a path that does not exist yet, and a file
                // must exist there afterwards.
                batch.saveFormattedDataString(sNew, true);
                Assert.True(File.Exists(sNew));
            }
            finally
            {
                Directory.Delete(sDir, true);
            }
        }

        /// <summary>
        /// A failed file is taken by the failed folder, a good one is not; the archive folder takes
        /// both (of a failed file it keeps the report).
        /// </summary>
        [Theory]
        [InlineData("Failed Files", true, true)]
        [InlineData("Failed Files", false, false)]
        [InlineData("Archive", true, true)]
        [InlineData("Archive", false, true)]
        public void FailedFile_IsTakenByTheFailedFolder(string sOutput, bool bFailed, bool bTaken)
        {
            FATask_SP_Business t = task("fail");
            try
            {
                // FABadFile wraps the plain file with a message and stack text. Both are
                // FAFileType, so either can be handed to an output's fileMatch.
                FAFileType f = new FAFile("/in/a.pdf");
                if (bFailed)
                {
                    f = new FABadFile(f, "broken", "stack", false);
                }
                List<FALogLine> logs = new List<FALogLine>();

                Assert.Equal(bTaken, t.getOutputHandler().getOutputByName(sOutput).fileMatch(f, ref logs));
            }
            finally
            {
                t.cleanUp();
            }
        }

        [Theory]
        [InlineData("default", false)]
        [InlineData("archive output", true)]
        [InlineData("server batch output", true)]
        [InlineData("second process", true)]
        [InlineData("input limit 51", true)]
        [InlineData("sixth output", true)]
        public void BusinessType_RefusesWhatItDoesNotTake(string sChange, bool bRefused)
        {
            FATask_SP_Business t = task("type");
            try
            {
                FAOutputHandler o = t.getOutputHandler();
                // Each case makes one change to a default task, and processTaskType must throw
                // FAError_Licence_Type_Missmatch for every row but default. The changes are an
                // archive or server batch output, a second process, a file limit of 51 on the
                // first IPO, or one more folder output.
                switch (sChange)
                {
                    case "archive output": o.addOutput(new FAOutput_Archive("zip", "/tmp/zip/", false, t)); break;
                    case "server batch output": o.addOutput(new FAOutput_ServerBatch("srv", t)); break;
                    case "second process": t.getProcessHandler().addProcess(new FAProcess_BatchFileSort("sort 2", t)); break;
                    case "input limit 51": t.getInputHandler().getIPOs()[0].setFileLimit(51); break;
                    case "sixth output": o.addOutput(new FAOutput_Folder("copy 2", "/tmp/copy/", false, t)); break;
                }

                // Record.Exception returns null when nothing is thrown. In the default row e is
                // null, and null is FAError_Licence_Type_Missmatch evaluates to false, which
                // matches the false expected there.
                Exception e = Record.Exception(() => t.processTaskType());

                Assert.Equal(bRefused, e is FAError_Licence_Type_Missmatch);
                if (bRefused)
                {
                    // A refusal must carry the task's name in its message.
                    Assert.Contains(t.getName(), e.Message);
                }
            }
            finally
            {
                t.cleanUp();
            }
        }

        /// <summary>An off time at the on time's time of day never turns the task off.</summary>
        [Fact]
        public void OffTime_IsComparedByTimeOfDay()
        {
            FATask_SP_Business t = task("off");
            try
            {
                // Copies the on time's own string into the off time, so both hold the same time of
                // day.
                t.setOffTime(t.getOnTimeAsString());

                Assert.False(t.isOffTime());
            }
            finally
            {
                t.cleanUp();
            }
        }

        /// <summary>A prepper placed after other outputs is moved to the front, not refused.</summary>
        [Fact]
        public void BusinessType_PutsThePrepperFirst()
        {
            FATask_SP_Business t = task("prep");
            try
            {
                // The prepper is added after the outputs the task already has. processTaskType
                // must not throw and must leave the prepper at index 0.
                t.getOutputHandler().addOutput(new FAOutput_Prepper(t));

                t.processTaskType();

                Assert.IsType<FAOutput_Prepper>(t.getOutputHandler().getOutput(0));
            }
            finally
            {
                t.cleanUp();
            }
        }
    }
}
