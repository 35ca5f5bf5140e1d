/*
 * Exercises the process-wide settings of Utils. Each test either runs the Example program as a
 * child process with its own command line and environment, or runs a static method in a new
 * application domain so that static state starts fresh. The tests cover parsing command-line keys
 * and variables, copying expandable registry values into the environment and writing a UUID, and
 * choosing the SKU from values a DMI reader reports. They also cover version and exit settings,
 * the advisor check and the primary screen's working area. Registry keys a test creates are
 * removed in finally blocks.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using TotalCareSetup.Common.Utility.Interfaces;
using Xunit;

namespace TotalCareSetup.Common.Utility.Tests
{
    [Collection("Library")]
    public class UtilsTests
    {
        /// <summary>
        /// Runs the README's example, whose command line Utils reads, and returns what it prints.
        /// </summary>
        private static string RunExample(string arguments, string variable, string value)
        {
            // The variable is set only in the child's environment, and the child runs from the
            // test's base folder.
            ProcessStartInfo info = new ProcessStartInfo("mono", "Example.exe " + arguments);
            info.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables[variable] = value;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Line breaks become |, so a whole run compares as one string.
                return output.Replace(Environment.NewLine, "|");
            }
        }

        [Fact]
        public void CommandLineAndEnvironmentSetTheGlobalSettings()
        {
            // Keys and values are matched regardless of case. A numeric RAM is kept, OFFERS=true
            // leaves HideOffers False, the bare SYNCSTAGE and noinstall words turn their flags on,
            // and PCBRAND comes from the environment.
            Assert.Equal("Mode: REMINDER|StandAlone: True|Platform: MCD|IsNotebook: True|Brand: Presario, Solvorix|"
                + "Reminder: ServicePlan|Memory: 4096|HideOffers: False|Offer: X12|SyncStage: True, NoInstall: True|Email: NoErrors|",
                RunExample("MODE=reminder REMINDER=servicePlan RAM=4096 OFFERID=X12 PLATFORM=mcd OFFERS=true EMAIL=jane@example.com SYNCSTAGE noinstall", "PCBRAND", "presario"));
            // Unknown or malformed values fall back: an unrecognized mode gives TOTALCARESETUP,
            // RAM=lots gives 0, never gives None, a missing OFFERS hides offers, and a domain
            // without a dot is InvalidFormat.
            Assert.Equal("Mode: TOTALCARESETUP|StandAlone: False|Platform: BWS|IsNotebook: False|Brand: Pavilion, Solvorix|"
                + "Reminder: None|Memory: 0|HideOffers: True|Offer: |SyncStage: False, NoInstall: False|Email: InvalidFormat|",
                RunExample("MODE=sideways BRAND=Solvorix REMINDER=never RAM=lots EMAIL=jane@example", "Platform", "bws"));
        }

        private static void StartAndReadUuid()
        {
            Utils.AppVersion = new Version(1, 0);
            RegistryKey properties = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Velvito-Calmelix\\System Properties");
            TestEnvironment.SetResult(properties.GetValue("UUID"));
        }

        [Fact]
        public void RegistryValuesBecomeEnvironmentVariablesAndTheUuidIsSet()
        {
            using (RegistryKey tcs = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Velvito-Calmelix\\TCS"))
            {
                tcs.SetValue("TCS_PILOT", "%programfiles%\\Pilot", RegistryValueKind.ExpandString);
                tcs.SetValue("TCS_PLAIN", "plain", RegistryValueKind.String);
                // Mono's registry expands an unset variable to nothing: the value reads as empty.
                tcs.SetValue("TCS_EMPTY", "%TCS_UNSET%", RegistryValueKind.ExpandString);
            }
            // StartAndReadUuid opens this key without creating it, so it has to exist beforehand.
            Registry.LocalMachine.CreateSubKey("SOFTWARE\\Velvito-Calmelix\\System Properties").Close();
            try
            {
                // Guid.Parse throws unless the stored UUID is a well-formed GUID, which is the
                // check itself.
                Guid.Parse((string)TestEnvironment.InNewProcessState(StartAndReadUuid));
                // Variables set in the child domain are visible here because they belong to the
                // process. Only the ExpandString value became one, with %programfiles% expanded.
                Assert.Equal(Environment.GetEnvironmentVariable("programfiles") + "\\Pilot", Environment.GetEnvironmentVariable("TCS_PILOT"));
                Assert.Null(Environment.GetEnvironmentVariable("TCS_PLAIN"));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Velvito-Calmelix");
            }
        }

        private static void ReadSku()
        {
            TestEnvironment.SetSetting("CPCRDMIExe", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CPCRDMI.exe"));
            TestEnvironment.SetSetting("VirtusOptimus", "SystemFamily");
            TestEnvironment.SetSetting("ExpectedValueForVirtusOptimus", "Virtus");
            TestEnvironment.SetResult(Utils.Sku + " " + Utils.HideOffers + " " + Utils.GetDMIValue("BoardId"));
        }

        private static void ReadSkuWithoutReader()
        {
            TestEnvironment.SetSetting("VirtusOptimus", "SystemFamily");
            TestEnvironment.SetSetting("ExpectedValueForVirtusOptimus", "Virtus");
            TestEnvironment.SetResult(Utils.Sku + " " + Utils.RunCDMI());
        }

        [Fact]
        public void DmiValuesDecideTheSku()
        {
            // CPCRDMI_VALUES names the file whose values the reader reports. The saved output in
            // temp is deleted before each run, so no earlier output is left to reuse.
            string values = Path.Combine(TestEnvironment.Root, "dmi-values.txt");
            string saved = Path.Combine(Environment.GetEnvironmentVariable("temp"), "CPCRDMI.txt");
            Environment.SetEnvironmentVariable("CPCRDMI_VALUES", values);

            File.WriteAllText(values, "SystemFamily=Virtus\nBoardId=8A2F\n");
            File.Delete(saved);
            // A family matching the expected value gives that SKU, shows offers and reads BoardId;
            // the reader's output is saved unchanged.
            Assert.Equal("Virtus False 8A2F", TestEnvironment.InNewProcessState(ReadSku));
            Assert.Equal("SystemFamily=Virtus\nBoardId=8A2F\n", File.ReadAllText(saved));

            File.WriteAllText(values, "SystemFamily=Pavilion\n");
            File.Delete(saved);
            // Any other family gives Other and hides offers, and a field missing from the output
            // reads as empty.
            Assert.Equal("Other True ", TestEnvironment.InNewProcessState(ReadSku));

            File.Delete(saved);
            // Without the reader path, RunCDMI returns false and the SKU is Other.
            Assert.Equal("Other False", TestEnvironment.InNewProcessState(ReadSkuWithoutReader));
        }

        private class Exitable : IExitable
        {
            public void OnExit() { }
        }

        private static void ReadGlobals()
        {
            bool allowed = Utils.AllowAppExit;
            Utils.AllowAppExit = false;
            Utils.AppVersion = new Version(3, 1);
            Utils.AppVersion = new Version(4, 0);
            Utils.Exitables[Utils.eExitableKeys.RecoveryCD] = new Exitable();
            TestEnvironment.SetResult(string.Join(" ", Utils.TCSVersion, Utils.AppVersion, allowed, Utils.AllowAppExit, Utils.Exitables.Count));
        }

        [Fact]
        public void VersionIsSetOnceAndExitSettingsAreKept()
        {
            // The expected string shows that the first AppVersion is kept and the second ignored,
            // that TCSVersion is the library assembly's version, that AllowAppExit starts true and
            // keeps the false it was given, and that the exitable is stored.
            Assert.Equal(typeof(Utils).Assembly.GetName().Version + " 3.1 True False 1", TestEnvironment.InNewProcessState(ReadGlobals));
        }

        private static void ReadAdvisor()
        {
            TestEnvironment.SetResult(AdvisorUtil.IsInstalled);
        }

        [Fact]
        public void AdvisorIsInstalledWhenItsExecutableExists()
        {
            const string key = @"SOFTWARE\MellaDor\IXVEVO Advisor";
            try
            {
                // With no key the advisor isn't installed. A PathToExe naming an existing file,
                // the test assembly, makes it installed, and a path to a missing file undoes that.
                Assert.Equal(false, TestEnvironment.InNewProcessState(ReadAdvisor));
                using (RegistryKey advisor = Registry.LocalMachine.CreateSubKey(key))
                {
                    advisor.SetValue("PathToExe", typeof(UtilsTests).Assembly.Location);
                }
                Assert.Equal(true, TestEnvironment.InNewProcessState(ReadAdvisor));
                using (RegistryKey advisor = Registry.LocalMachine.CreateSubKey(key))
                {
                    advisor.SetValue("PathToExe", Path.Combine(TestEnvironment.Root, "Advisor.exe"));
                }
                Assert.Equal(false, TestEnvironment.InNewProcessState(ReadAdvisor));
            }
            finally
            {
                // Passing false makes a missing key no error.
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            }
        }

        [Fact]
        public void PrimaryScreenHasAWorkingArea()
        {
            System.Drawing.Rectangle area = Utilities.GetWorkingAreaForPrimaryScreen();
            Assert.True(area.Width > 0 && area.Height > 0);
        }
    }
}
