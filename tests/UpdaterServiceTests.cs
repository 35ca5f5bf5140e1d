/*
 * Drives UpdaterService against a local ConnectivityServer that the http_proxy variable routes
 * downloads through. The service's INI folder under ProgramData is emptied before each test.
 * Checks run in a new application domain, where CheckNow parses a frequency and NotifyUser from
 * its argument. It then triggers a check directly or through the hourly timer, waits for the
 * status to leave OK when the user isn't asked, and returns the status with the names of the
 * properties that announced a change. The tests then read what was written: LastCheck in
 * Version.ini, Type in the status file and Action in the action file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Xunit;

namespace TotalCareSetup.Common.Utility.Tests
{
    /// <summary>
    /// CheckNow downloads through the proxy that http_proxy names, which a process reads once, so
    /// each check runs in a new application domain.
    /// </summary>
    [Collection("Library")]
    public class UpdaterServiceTests : IDisposable
    {
        /// <summary>
        /// A new server for each test; Requests records what the service fetched, and disposing the
        /// server is how one test takes connectivity away.
        /// </summary>
        private readonly ConnectivityServer server = new ConnectivityServer();
        private readonly string folder = Path.Combine(Environment.GetEnvironmentVariable("ProgramData"), "MellaDor", "IXVEVO Advisor");

        public UpdaterServiceTests()
        {
            // Set before any domain is created, because environment variables belong to the
            // process and the service reads the proxy once.
            Environment.SetEnvironmentVariable("http_proxy", server.Proxy);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        public void Dispose()
        {
            server.Dispose();
            Environment.SetEnvironmentVariable("http_proxy", null);
        }

        private string Read(string file, string key)
        {
            return new IniFile(Path.Combine(folder, file)).ReadStringValue("Properties", key);
        }

        /// <summary>
        /// Polls every 50 ms for up to 200 rounds, about ten seconds, and returns as soon as the
        /// status changes; a timeout doesn't fail, so the caller's assert reports it.
        /// </summary>
        private static void WaitForStatus(UpdaterService service, UpdaterService.UpdaterServiceStatusEnum from)
        {
            for (int i = 0; i < 200 && service.Status == from; i++)
            {
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Checks now with the frequency and NotifyUser given as "WEEKLY True" or, given "WEEKLY
        /// True Timer", lets the hourly timer fire instead, and gives the status with the
        /// properties that announced a change.
        /// </summary>
        private static void CheckNow()
        {
            // For example, "WEEKLY True Timer" splits into the enum name, the NotifyUser flag and
            // a third word whose presence alone picks the timer path.
            string[] settings = ((string)TestEnvironment.Argument).Split(' ');
            UpdaterService service = new UpdaterService();
            List<string> changed = new List<string>();
            service.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            service.UpdateFrequency = (UpdaterService.UpdaterServiceFrequencyEnum)Enum.Parse(typeof(UpdaterService.UpdaterServiceFrequencyEnum), settings[0]);
            service.NotifyUser = bool.Parse(settings[1]);
            // Drops the names raised by the two setters above, so the result lists only what the
            // check itself changed.
            changed.Clear();
            if (settings.Length > 2)
            {
                // The hour cut short, so the timer fires as it does on the hour.
                ((System.Timers.Timer)typeof(UpdaterService).GetField("updaterTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service)).Interval = 50;
                Thread.Sleep(500);
            }
            else
            {
                service.CheckNow();
            }
            // Without NotifyUser the check goes on to run the check program, so the result waits
            // for the status to move past OK.
            if (!service.NotifyUser)
            {
                WaitForStatus(service, UpdaterService.UpdaterServiceStatusEnum.OK);
            }
            // Status, a space, then comma-joined names, so "OK " means nothing was announced.
            TestEnvironment.SetResult(service.Status + " " + string.Join(",", changed));
        }

        [Fact]
        public void DueCheckWithNotifyUserSavesLastCheckAndAsksTheUser()
        {
            Assert.Equal("CHECKDUE Status", TestEnvironment.InNewProcessState(CheckNow, "MONTHLY True"));
            Assert.Equal(new[] { "GET http://connectivity.example/atishoukati.txt HTTP/1.1" }, server.Requests);
            Assert.Equal("connected\n", File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("temp"), "atishoukati.txt")));
            TimeSpan age = DateTime.Now - new DateTime(long.Parse(Read("Version.ini", "LastCheck")));
            Assert.InRange(age.TotalMinutes, 0, 1);
        }

        [Fact]
        public void DueCheckWithoutNotifyUserRunsTheCheckProgram()
        {
            Assert.Equal("UPTODATE Status", TestEnvironment.InNewProcessState(CheckNow, "WEEKLY False"));
            Assert.Equal("CheckOnly", Read("AdvisorVersionStatus.txt", "Type"));
        }

        [Fact]
        public void NeverChecksOnlyWhenAskedAndNoConnectivityChangesNothing()
        {
            // NEVER keeps the timer from checking, with no request and no change, yet an explicit
            // CheckNow still downloads once.
            Assert.Equal("OK ", TestEnvironment.InNewProcessState(CheckNow, "NEVER True Timer"));
            Assert.Empty(server.Requests);
            Assert.Equal("CHECKDUE Status", TestEnvironment.InNewProcessState(CheckNow, "NEVER True"));
            Assert.Single(server.Requests);
            // With Version.ini gone and the server disposed, the next due check can't connect; the
            // status stays OK and LastCheck reads empty.
            File.Delete(Path.Combine(folder, "Version.ini"));

            server.Dispose();
            Assert.Equal("OK ", TestEnvironment.InNewProcessState(CheckNow, "MONTHLY True"));
            Assert.Equal("", Read("Version.ini", "LastCheck"));
        }

        [Fact]
        public void ConstructorReadsLastCheckSoAWeeklyCheckIsNotYetDue()
        {
            Directory.CreateDirectory(folder);
            // Six days is inside a weekly period, so the timer leaves LastCheck alone, while
            // CheckNow rewrites it anyway.
            string lastCheck = DateTime.Now.AddDays(-6).Ticks.ToString();
            new IniFile(Path.Combine(folder, "Version.ini")).WriteStringValue("Properties", "LastCheck", lastCheck);
            Assert.Equal("OK ", TestEnvironment.InNewProcessState(CheckNow, "WEEKLY True Timer"));
            Assert.Empty(server.Requests);
            Assert.Equal(lastCheck, Read("Version.ini", "LastCheck"));
            Assert.Equal("CHECKDUE Status", TestEnvironment.InNewProcessState(CheckNow, "WEEKLY True"));
            Assert.NotEqual(lastCheck, Read("Version.ini", "LastCheck"));

            string programData = Environment.GetEnvironmentVariable("ProgramData");
            try
            {
                // With ProgramData unset, the constructor is expected to create its folder under
                // ProgramFiles; finally restores the variable for later tests.
                Environment.SetEnvironmentVariable("ProgramData", null);
                Directory.Delete(folder, true);
                new UpdaterService();
                Assert.True(Directory.Exists(Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles"), "MellaDor", "IXVEVO Advisor")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ProgramData", programData);
            }
        }

        private static void StartUpdating()
        {
            UpdaterService service = new UpdaterService();
            service.StartUpdating("InstallUpdates");
            WaitForStatus(service, UpdaterService.UpdaterServiceStatusEnum.OK);
            TestEnvironment.SetResult(service.Status.ToString());
        }

        [Fact]
        public void StartUpdatingRunsTheUpdaterWithItsType()
        {
            Assert.Equal("DONE", TestEnvironment.InNewProcessState(StartUpdating));
            Assert.Equal("InstallUpdates", Read("AdvisorVersionStatus.txt", "Type"));
        }

        [Fact]
        public void AStatusHalfWrittenOrUnknownIsSkipped()
        {
            UpdaterService service = new UpdaterService();
            new IniFile(Path.Combine(folder, "AdvisorVersionStatus.txt")).WriteStringValue("Properties", "Status", "DOWNLOA");
            // Called as the watcher calls it: Mono's watcher would swallow what the handler throws.
            typeof(UpdaterService).GetMethod("OnStatusFileChanged", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { null, null });
            Assert.Equal(UpdaterService.UpdaterServiceStatusEnum.OK, service.Status);
        }

        [Fact]
        public void CancelAndInstallWriteTheActionFile()
        {
            UpdaterService service = new UpdaterService();
            service.InstallUpdates();
            Assert.Equal("InstallUpdates", Read("AdvisorVersionAction.txt", "Action"));
            service.CancelUpdating();
            Assert.Equal("CANCEL", Read("AdvisorVersionAction.txt", "Action"));
            Assert.Equal(UpdaterService.UpdaterServiceStatusEnum.CANCEL, service.Status);
        }

        [Fact]
        public void PropertiesAnnounceOnlyRealChanges()
        {
            UpdaterService service = new UpdaterService();
            List<string> changed = new List<string>();
            service.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            // NEVER and OK raise nothing, so they match a new service's values; WEEKLY, true and
            // PENDING each raise once, and repeating a value raises nothing.
            service.UpdateFrequency = UpdaterService.UpdaterServiceFrequencyEnum.NEVER;
            service.UpdateFrequency = UpdaterService.UpdaterServiceFrequencyEnum.WEEKLY;
            service.UpdateFrequency = UpdaterService.UpdaterServiceFrequencyEnum.WEEKLY;
            service.NotifyUser = true;
            service.NotifyUser = true;
            service.Status = UpdaterService.UpdaterServiceStatusEnum.OK;
            service.Status = UpdaterService.UpdaterServiceStatusEnum.PENDING;
            Assert.Equal(new[] { "UpdateFrequency", "NotifyUser", "Status" }, changed);
        }
    }
}
