/*
 * Checks both logs of the library. CommonLog runs in a new application domain so it opens its
 * trace file afresh, and it must put a plain record and an exception into the roaming trace file
 * and into the file-backed event log folder the fixture sets up. CDiagnosticLog writes under Temp.
 * It must frame entries with a --- line, add method details, start its file again once past its
 * length limit, and list the frames of the calling stack.
 */
using System;
using System.IO;
using Xunit;

namespace TotalCareSetup.Common.Utility.Tests
{
    [Collection("Library")]
    public class CommonLogTests
    {
        private static void WriteRecords()
        {
            // A GUID makes the record unique, so lines left by another run can't satisfy the
            // asserts.
            string message = "record " + Guid.NewGuid();
            CommonLog.AddLogRecord(message);
            CommonLog.AddLogRecord(new InvalidOperationException("failed on purpose"));
            // Flushed before the result goes back, so the files hold the records when the caller
            // reads them.
            CommonLog.Flush();
            TestEnvironment.SetResult(message);
        }

        [Fact]
        public void RecordReachesTheTraceFileAndTheEventLog()
        {
            // A new process state opens the trace file afresh, as the program's start does.
            string message = (string)TestEnvironment.InNewProcessState(WriteRecords);

            string traceFile = Path.Combine(Environment.GetEnvironmentVariable("USERPROFILE"), "AppData", "Roaming", "mellador", "TotalCareSetup", "TotalCareSetup.log");
            string trace = TestEnvironment.ReadShared(traceFile);
            Assert.Contains(message, trace);
            Assert.Contains("Error", trace);

            // MONO_EVENTLOG_TYPE points the event log at this folder, so entries are files below
            // it; one file holding the message is enough.
            string eventLog = Path.Combine(TestEnvironment.Root, "eventlog");
            bool found = false;
            foreach (string file in Directory.GetFiles(eventLog, "*", SearchOption.AllDirectories))
            {
                found |= TestEnvironment.ReadShared(file).Contains(message);
            }
            Assert.True(found, "no event log entry holds the record");
        }
    }

    [Collection("Library")]
    public class CDiagnosticLogTests
    {
        private static string LogPath(string name)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("Temp"), name);
        }

        [Fact]
        public void RecordsCarryMethodInformation()
        {
            string name = Guid.NewGuid() + ".log";
            using (CDiagnosticLog log = new CDiagnosticLog(name, 100000))
            {
                try
                {
                    // Thrown rather than only constructed, so the exception has a stack trace that
                    // names this test method.
                    throw new ApplicationException("boom");
                }
                catch (ApplicationException ex)
                {
                    log.AddLog(ex);
                }
                log.AddLog("plain", new System.Diagnostics.StackTrace(), LevelDiagnosticInfo.eSpaceClassMethod, StackMethodInfo.eCurrentMethod);
            }
            string text = File.ReadAllText(LogPath(name));
            Assert.StartsWith("---", text);
            Assert.Contains("Title : boom", text);
            Assert.Contains("CDiagnosticLogTests.RecordsCarryMethodInformation(  ); ", text);
            string nl = Environment.NewLine;
            Assert.EndsWith("Title : plain" + nl + "TotalCareSetup.Common.Utility.Tests.CDiagnosticLogTests.RecordsCarryMethodInformation" + nl + nl, text);
        }

        [Fact]
        public void FileIsStartedAgainPastItsMaximumLength()
        {
            string name = Guid.NewGuid() + ".log";
            // Twenty messages of about 18 characters each, with line breaks, come to roughly 360,
            // far past the 200 limit, so the file has to start again.
            using (CDiagnosticLog log = new CDiagnosticLog(name, 200))
            {
                for (int i = 0; i < 20; i++)
                {
                    log.AddLog("message number " + i);
                }
            }
            string text = File.ReadAllText(LogPath(name));
            // Fewer than 300 characters means early messages were dropped; the restarted file
            // opens with a --- line and then a message.
            Assert.True(text.Length < 300, text);
            Assert.Matches("^---[^\r\n]+---" + Environment.NewLine + "message number", text);
            Assert.Contains("message number 19", text);
            Assert.DoesNotContain("message number 0" + Environment.NewLine, text);
        }

        [Fact]
        public void AllStackMethodsTraceListsEveryFrame()
        {
            string trace = CDiagnosticLog.GetAllStackMethodsTrace(null);
            Assert.Contains("   at TotalCareSetup.Common.Utility.CDiagnosticLog.GetAllStackMethodsTrace(Exception e)", trace);
            Assert.Contains("CDiagnosticLogTests.AllStackMethodsTraceListsEveryFrame()", trace);
        }
    }
}
