/*
 * Exercises the shared library through xUnit facts: tracing and log files, the Interface
 * configuration file, language tables, password encryption, saved credentials, free-port search,
 * exception line lookup, child process launch, enum listing, variable comparison and arithmetic,
 * and a subnet ping sweep. Most tests work on their own temp files. The configuration test changes
 * a machine-wide file and puts it back in a finally block. The launch test runs /bin/cat and
 * /bin/sh, so it needs a Unix host.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Threading.Tasks;
using MireTra.Agnostic;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Net;
using MireTra.Agnostic.Security;
using MireTra.Agnostic.Variables;
using SilentPrintConfiguration;
using SilentPrintTracer;
using Xunit;

namespace Agnostic.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Values skip 3 and 4, so the listing test shows values are read from the type, not
        /// counted up from 0.
        /// </summary>
        enum Gapped { A = 0, B = 1, C = 2, D = 5 }

        /// <summary>
        /// A GUID in "N" form (32 hex digits) gives each call its own file, so tests running in
        /// parallel never share one; sExt may be empty.
        /// </summary>
        static string tempFile(string sExt)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + sExt);
        }

        static SecureString secure(string s)
        {
            // Wraps plain text with the library's own converter, since credentials and decryption
            // take a SecureString.
            return FASecurityFunctions.charArrayToSecureString(s.ToCharArray());
        }

        [Fact]
        public void TracedLineCarriesItsMessage()
        {
            string sLog = tempFile(".log");
            Tracer.Init("Full", sLog);
            Tracer.Trace("traced message 42");
            // Tracing is switched off before the read, so the file holds the message and must not
            // hold any "EntryPoint" text.
            Tracer.Init("Off", sLog);
            string sText = File.ReadAllText(sLog);
            Assert.Contains("traced message 42", sText);
            Assert.DoesNotContain("EntryPoint", sText);
        }

        [Fact]
        public void ConfigKeyRoundTripsThroughTheFile()
        {
            string sPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "SilentPrint3 Client", "Configuration", "SilentPrint3_Interface.config");
            // This is the machine-wide path the Interface type reads; the old text is kept so
            // finally can restore it, or delete the test's file when none existed.
            string sBackup = File.Exists(sPath) ? File.ReadAllText(sPath) : null;
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            try
            {
                File.WriteAllText(sPath, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings><add key=\"logLevel\" value=\"off\" /></appSettings></configuration>");
                SilentPrintConfigurationFile config = new SilentPrintConfigurationFile((int)SilentPrintApplicationTypes.Interface);
                // Empty error text means the file was found; an unknown key reads as "" rather
                // than null.
                Assert.Equal("", config.m_ErrorText);
                Assert.Equal("off", config["logLevel"]);
                Assert.Equal("", config["NoSuchKey"]);
                config["SPServiceIP"] = "http://127.0.0.1:7183/";
                // A second instance reads the file afresh, so the setter must have written the new
                // value to disk.
                Assert.Equal("http://127.0.0.1:7183/", new SilentPrintConfigurationFile((int)SilentPrintApplicationTypes.Interface)["SPServiceIP"]);
            }
            finally
            {
                if (sBackup != null) File.WriteAllText(sPath, sBackup); else File.Delete(sPath);
            }
        }

        [Fact]
        public void MissingConfigFileIsReported()
        {
            SilentPrintConfigurationFile config = new SilentPrintConfigurationFile(99);
            // With type number 99 the constructor reports the problem through m_ErrorText instead
            // of throwing.
            Assert.StartsWith("Unable to locate the SilentPrint3 configuration file", config.m_ErrorText);
        }

        [Fact]
        public void LanguageTablesGiveFunctionNamesAndFormattedText()
        {
            Assert.Equal("http_func_handshake", LANG.http_func_handshake);
            Assert.True(Languages.parameterExists(LANG.http_func_tasks_get));
            Assert.Equal("name", Languages.getTextLower(LANG.func_noun_name));
            Assert.Equal("Name", Languages.getTextCapitalised(LANG.func_noun_name));
            Assert.Contains("7190", Languages.getTextFormatted(LANG.service_log_port_1p, "7190"));
            Assert.Equal("func_var_file_name", Languages.getText(LANG.func_var_file_name));
        }

        [Fact]
        public void PasswordEncryptionRoundTripsAndRefusesTamperedText()
        {
            string sPass = "test password";
            string sEnc = FASecurityFunctions.encryptStringWithPassword("secret text", sPass);
            // Encrypting the same text twice must give different output, yet both a string and a
            // SecureString password decrypt it.
            Assert.NotEqual(sEnc, FASecurityFunctions.encryptStringWithPassword("secret text", sPass));
            Assert.Equal("secret text", FASecurityFunctions.decryptStringWithPassword(sEnc, secure(sPass)));
            Assert.Null(FASecurityFunctions.decryptStringWithPassword(sEnc, "another password"));
            byte[] b = Convert.FromBase64String(sEnc);
            // Flips the lowest bit of the middle byte; decryption must then give null, as with a
            // wrong password.
            b[b.Length / 2] ^= 1;
            Assert.Null(FASecurityFunctions.decryptStringWithPassword(Convert.ToBase64String(b), sPass));
        }

        [Fact]
        public void CredentialsSavedToFileLoadBack()
        {
            string sPath = tempFile(".cred");
            FACredentials c = new FACredentials(secure("TEST_PRODUCT_ID"));
            c.setEmail("user@example.com");
            c.setPass(secure("a password"));
            c.saveCredentialsToFile(sPath);
            // A fresh object with the same product id must read the email and password back from
            // the file.
            FACredentials d = new FACredentials(secure("TEST_PRODUCT_ID"));
            d.loadCredentialsFromFile(sPath);
            File.Delete(sPath);
            Assert.Equal("user@example.com", d.getEmail());
            Assert.Equal(c.getPass(), d.getPass());
        }

        [Fact]
        public void OpenPortIsFoundPastABusyOne()
        {
            // Port 0 lets the system pick a free port, which stays held so it is busy. If it were
            // 50000, the first search must return above 50001, and the second call must return
            // 50000 itself.
            TcpListener busy = new TcpListener(IPAddress.Any, 0);
            busy.Start();
            try
            {
                int iBusy = ((IPEndPoint)busy.LocalEndpoint).Port;
                int iFound = FAPortFunctions.getLocalOpenPortNumber(true, iBusy, iBusy + 1);
                Assert.True(iFound > iBusy + 1);
                Assert.Equal(iBusy, FAPortFunctions.getLocalOpenPortNumber(false, iBusy, 0));
            }
            finally { busy.Stop(); }
        }

        [Fact]
        public void LineOfAnExceptionWithATwoDigitPositionIsFound()
        {
            Assert.Equal("b", FAFormatter.extractLineCharException(new Exception("bad at Line 2, position 15."), new[] { "a", "b" }));
        }

        [Fact]
        public async Task SynchronousLaunchEndsWhenTheChildReadsInputOrWritesMuch()
        {
            // Each launch runs on a pool thread and races a 20 s delay, so a hang fails the test
            // instead of blocking it. cat waits on input; seq 200000 writes about 1.3 MB.
            Task<int> cat = Task.Run(() => FAProcessFunctions.launchExecutableWithArgs("/bin/cat", false));
            Assert.Same(cat, await Task.WhenAny(cat, Task.Delay(20000)));
            Task<int> seq = Task.Run(() => FAProcessFunctions.launchExecutableWithArgs("/bin/sh", false, "-c", "\"seq 200000\""));
            Assert.Same(seq, await Task.WhenAny(seq, Task.Delay(20000)));
        }

        [Fact]
        public void AppendedLogLinesAreWrittenAtOnce()
        {
            FALog log = new FALog("append", tempFile(""), "test");
            log.appendLogLines(new FALogLine(LogPriority.ERROR, "appended line 42"));
            // The line must be on disk right after the append, with no flush or close.
            Assert.Contains("appended line 42", File.ReadAllText(log.getLogLinesPath()));
        }

        [Fact]
        public void EnumValuesAndNamesPastAGapAreListed()
        {
            // Names and values come back in declared order, including the 5 after the gap.
            Assert.Equal(new[] { 0, 1, 2, 5 }, FATypeConversionFunctions.getAllEnumValues(typeof(Gapped)));
            Assert.Equal(new[] { "A", "B", "C", "D" }, FATypeConversionFunctions.getAllEnumNames(typeof(Gapped)));
        }

        [Fact]
        public void EqualArchiveValuesWithOtherNamesAreNotUnequal()
        {
            FAVariable a = new FAVariable("a", FAArchive.ZIP), b = new FAVariable("b", FAArchive.ZIP);
            // Equal archive values with different names: == and != must agree.
            Assert.True(a == b);
            Assert.False(a != b);
        }

        [Fact]
        public void VariableSumsAndDifferencesCarryOver_AndLeaveTheLeftOperand()
        {
            FAVariable a = new FAVariable("a", new DateTime(1, 1, 1, 13, 30, 0), FAVariableType.TIME);
            FAVariable sum = a + new FAVariable("b", new DateTime(1, 1, 1, 14, 45, 0), FAVariableType.TIME);
            // 13:30 + 14:45 is 28:15, which wraps past 24 hours to 4:15:0, unpadded; a keeps its
            // value, so + builds a new variable.
            Assert.Equal("4:15:0", sum.getValue());
            Assert.Equal("13:30:0", a.getValue());

            FAVariable gap = new FAVariable("c", new DateTime(2026, 12, 17), FAVariableType.DATE) - new FAVariable("d", new DateTime(2026, 12, 1), FAVariableType.DATE);
            // 17 minus 1 December gives 16 days, held as a date 16 days after DateTime.MinValue.
            Assert.Equal(16, (gap.getValueAsDate(DateTime.MinValue) - DateTime.MinValue).Days);
        }

        [Fact]
        public void SubnetSweepFindsEachLoopbackAddressOnce_AgainOnASecondSweep()
        {
            FASubNetPing p = new FASubNetPing(1000);
            for (int i = 0; i < 2; i++)
            {
                p.asycPingAllLocalActiveIPv4InSubNet(IPAddress.Parse("127.0.0.1"), IPAddress.Parse("0.0.0.255"));
                // Polls up to 300 × 100 ms, 30 s, for the sweep to finish.
                for (int j = 0; j < 300 && !p.isPingAllLocalActiveIPsInSubNeIPv4AsyncCompleted(); j++)
                {
                    System.Threading.Thread.Sleep(100);
                }
                // No late answer may undo the completion
                System.Threading.Thread.Sleep(1000);
                Assert.True(p.isPingAllLocalActiveIPsInSubNeIPv4AsyncCompleted());
                // Exactly 255 addresses on each pass, so a second sweep on the same object must
                // not add to the first one's results.
                Assert.Equal(255, p.getAllActiveIPs().Length);
            }
        }
    }
}
