/*
 * Drives CeementManager through jobs that each run in a fresh process state, because the opt-in
 * flag and session are cached per process. Each job sets the version, records elements, and sends
 * or reads the opt-in flag. The constructor prepares three things: the opt-in ini file's folder, a
 * copy of the dispatcher program that leaves a call record when run, and a cleared cee output
 * folder. Sends are judged by the file they leave, whose name is the CRC-32 of its bytes, and by
 * the dispatcher's call record. ProductManagerTests checks the same read-and-rewrite of one ini
 * line for the product opt-in file.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using TotalCareSetup.Common.Utility.Interfaces;
using Xunit;

namespace TotalCareSetup.Common.Utility.Tests
{
    /// <summary>
    /// CeementManager caches the opt-in flag and its session for the life of the process, so each
    /// job runs as a caller's fresh process would, in a new application domain.
    /// </summary>
    [Collection("Library")]
    public class CeementManagerTests
    {
        private readonly string optInFile;
        private readonly string calls;
        private readonly string ceeFolder;

        public CeementManagerTests()
        {
            // The paths name one folder in two cases, two folders on this file system.
            string programFiles = Environment.GetEnvironmentVariable("programfiles");
            string ceement = Path.Combine(programFiles, "mellador", "sdp", "ceement");
            Directory.CreateDirectory(ceement);
            // The dispatcher is expected in the ceement folder. The copy from the test output
            // folder overwrites any earlier one.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HPCee.exe"), Path.Combine(ceement, "HPCee.exe"), true);
            calls = Path.Combine(ceement, "HPCee.calls");
            Directory.CreateDirectory(Path.Combine(programFiles, "MellaDor", "SDP"));
            optInFile = Path.Combine(programFiles, "MellaDor", "SDP", "ceement.ini");
            ceeFolder = Path.Combine(Environment.GetEnvironmentVariable("USERPROFILE"), "AppData", "Roaming", "mellador", "TotalCareSetup", "cee");
            // Clearing the call record and the cee folder lets the later existence checks show
            // only what this test's job did.
            File.Delete(calls);
            if (Directory.Exists(ceeFolder))
            {
                Directory.Delete(ceeFolder, true);
            }
        }

        private static void Send()
        {
            // A caller whose culture writes dates with dots.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            Utils.AppVersion = new Version(2, 1, 0, 7);
            Hashtable attributes = new Hashtable();
            attributes["offer"] = "42";
            // Written before the send, so the sent file carries one element with sequence id 1 and
            // one attribute.
            CeementManager.writeElement("OfferShown", "view", attributes);
            try
            {
                // A CeeManagerException's message becomes the job result, so a test can tell a
                // refused send from "sent".
                CeementManager.SendCeementInfo();
                TestEnvironment.SetResult("sent");
            }
            catch (CeeManagerException ex)
            {
                TestEnvironment.SetResult(ex.Message);
            }
        }

        private string WaitForCalls()
        {
            // Polls up to 100 times at 50 ms, about five seconds, because the dispatcher runs
            // outside the job. If the file never appears, ReadAllText throws and the test fails.
            for (int i = 0; i < 100 && !File.Exists(calls); i++)
            {
                Thread.Sleep(50);
            }
            return File.ReadAllText(calls);
        }

        [Fact]
        public void OptedInSendWritesTheFileNamedByItsCrcAndStartsTheDispatcher()
        {
            // Track=1 opts the user in.
            File.WriteAllText(optInFile, "[Ceement]\r\nTrack=1\r\n");
            Assert.Equal("sent", TestEnvironment.InNewProcessState(Send));

            string file = Assert.Single(Directory.GetFiles(ceeFolder, "*.cee"));
            // The file name must be the CRC-32 of the written bytes, computed with the same
            // CRC32Util, followed by .cee.
            long crc = new CRC32Util().getCRC32(File.ReadAllBytes(file));
            Assert.Equal(crc.ToString() + ".cee", Path.GetFileName(file));
            string content = File.ReadAllText(file);
            Assert.StartsWith("<!--To help IXVEVO improve the customer experience", content);
            // The file opens with a comment and carries no XML declaration.
            Assert.DoesNotContain("<?xml", content);
            Assert.Contains("<session-tracking-info appName=\"TCS\">", content);
            foreach (string name in new[] { "stime", "platform", "brand", "mode", "etime" })
            {
                Assert.Contains("<attribute name=\"" + name + "\" value=\"", content);
            }
            Assert.Contains("<attribute name=\"version\" value=\"2.1.0.7\" />", content);
            // stime must use the invariant form MM/dd/yyyy HH:mm:ss UTC even though the job ran
            // under de-DE. It must also lie within the last minute.
            string stime = Regex.Match(content, "name=\"stime\" value=\"([^\"]*)\"").Groups[1].Value;
            DateTime start = DateTime.ParseExact(stime, "MM/dd/yyyy HH:mm:ss UTC", CultureInfo.InvariantCulture);
            Assert.InRange((DateTime.UtcNow - start).TotalMinutes, 0, 1);
            Assert.Contains("<element name=\"OfferShown\" type=\"view\" sequence-id=\"1\">", content);
            Assert.Contains("<attribute name=\"offer\" value=\"42\" />", content);
            // The dispatcher copy must have recorded exactly one line, TCS.
            Assert.Equal("TCS\n", WaitForCalls());
        }

        [Fact]
        public void OptedOutSendWritesNothing()
        {
            // There is no section header here, which CeementSenderSendsOnExit shows is not
            // required. With Track=0 the send still reports success.
            File.WriteAllText(optInFile, "Track=0\r\n");
            Assert.Equal("sent", TestEnvironment.InNewProcessState(Send));
            // Gives a dispatcher time to leave a call record before the checks that none exists.
            Thread.Sleep(300);
            Assert.False(Directory.Exists(ceeFolder));
            Assert.False(File.Exists(calls));
        }

        [Fact]
        public void MissingOptInFileStopsTheSend()
        {
            File.Delete(optInFile);
            // Without the opt-in file the send throws CeeManagerException with this message, and
            // no cee folder is made.
            Assert.Equal("Unable to find Ceement opt-in file", TestEnvironment.InNewProcessState(Send));
            Assert.False(Directory.Exists(ceeFolder));
        }

        private static void IsCeeEnabled()
        {
            Utils.AppVersion = new Version(1, 0);
            TestEnvironment.SetResult(CeementManager.isCeeEnabled);
        }

        [Fact]
        public void DispatcherReportsItselfEnabled()
        {
            // With the dispatcher copied in by the constructor, isCeeEnabled must be true.
            Assert.Equal(true, TestEnvironment.InNewProcessState(IsCeeEnabled));
        }

        private static void OptOut()
        {
            Utils.AppVersion = new Version(1, 0);
            bool before = CeementManager.UserOptIn;
            // Setting false must both change the value read back in the same process and rewrite
            // the file.
            CeementManager.UserOptIn = false;
            TestEnvironment.SetResult(before + " " + CeementManager.UserOptIn);
        }

        private static void ReadOptIn()
        {
            Utils.AppVersion = new Version(1, 0);
            TestEnvironment.SetResult(CeementManager.UserOptIn);
        }

        [Fact]
        public void UserOptInIsWrittenToTheFileAndReadBack()
        {
            File.WriteAllText(optInFile, "[Ceement]\r\nTrack=1\r\nServer=local\r\n");
            Assert.Equal(true, TestEnvironment.InNewProcessState(ReadOptIn));
            Assert.Equal("True False", TestEnvironment.InNewProcessState(OptOut));
            // Only the Track line changes. The header and the Server line keep their text and
            // order.
            Assert.Equal(new[] { "[Ceement]", "Track=0", "Server=local" }, File.ReadAllLines(optInFile));
            // A new process state reads the rewritten file, so the change outlasts the per-process
            // cache.
            Assert.Equal(false, TestEnvironment.InNewProcessState(ReadOptIn));
        }

        private static void ExitThroughExitables()
        {
            Utils.AppVersion = new Version(1, 0);
            // Registering a CeementSender under the Ceement key and calling OnExit on every
            // exitable acts as program shutdown. The sender must then send the pending element.
            Utils.Exitables[Utils.eExitableKeys.Ceement] = new CeementSender();
            CeementManager.writeElement("Exit", "app", null);
            foreach (IExitable exitable in Utils.Exitables.Values)
            {
                exitable.OnExit();
            }
        }

        [Fact]
        public void CeementSenderSendsOnExit()
        {
            File.WriteAllText(optInFile, "Track=1\r\n");
            TestEnvironment.InNewProcessState(ExitThroughExitables);
            // An element with no attributes is written self-closed.
            Assert.Contains("<element name=\"Exit\" type=\"app\" sequence-id=\"1\" />", File.ReadAllText(Assert.Single(Directory.GetFiles(ceeFolder))));
            Assert.Equal("TCS\n", WaitForCalls());
        }
    }

    [Collection("Library")]
    public class ProductManagerTests
    {
        [Fact]
        public void UserOptInReadsAndRewritesTheUpdatesAlertsLine()
        {
            string file = Path.Combine(Environment.GetEnvironmentVariable("programfiles"), "MellaDor", "SDP", "productoptinout.ini");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.Delete(file);
            // Without productoptinout.ini, both reading and setting UserOptIn throw
            // CeeManagerException.
            Assert.Throws<CeeManagerException>(() => ProductManager.UserOptIn);
            Assert.Throws<CeeManagerException>(() => ProductManager.UserOptIn = true);

            File.WriteAllText(file, "Track=1\r\nUpdatesAlerts=1\r\n");
            Assert.True(ProductManager.UserOptIn);
            // Only the UpdatesAlerts value is rewritten; the Track line stays as it was.
            ProductManager.UserOptIn = false;
            Assert.False(ProductManager.UserOptIn);
            Assert.Equal(new[] { "Track=1", "UpdatesAlerts=0" }, File.ReadAllLines(file));
        }
    }
}
