/*
 * Decides once per process, in the static constructor, whether the advisor is installed: a
 * machine-wide registry value must name an executable path and that file must exist. The result is
 * cached, logged and returned by IsInstalled.
 */
using System;
using Microsoft.Win32;
using System.IO;
using NUnit.Framework;

namespace TotalCareSetup.Common.Utility
{
    public class AdvisorUtil
    {
        private static bool _IsInstalled;

        static AdvisorUtil()
        {
            _IsInstalled = false;
            // Any failure opening or reading the key is swallowed and leaves the result false.
            try
            {
                RegistryKey subkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MellaDor\IXVEVO Advisor");
                if (subkey != null)
                {
                    string str = subkey.GetValue("PathToExe") as string;
                    if (str != null)
                    {
                        _IsInstalled = File.Exists(str);
                    }
                    subkey.Close();
                    subkey = null;
                }
            }
            catch
            {
            }

            CommonLog.AddLogRecord(String.Format("Advisor installed? {0}", _IsInstalled));
        }

        public static bool IsInstalled
        {
            get { return _IsInstalled; }
        }
    }

    #region Unit Tests
    [TestFixture]
    public class TestAdvisorUtil
    {
        [Test, Explicit("Run on a machine with the advisor installed")]
        public void AdvisorInstalled()
        {
            // The two tests assert opposite outcomes, so on any one machine exactly one of them
            // passes: each runs only when asked for, on the machine it is meant for.
            Assert.That(AdvisorUtil.IsInstalled, Is.True, "Advisor was not detected when it should have: " + AdvisorUtil.IsInstalled);
        }

        [Test, Explicit("Run on a machine without the advisor")]
        public void AdvisorNotInstalled()
        {
            Assert.That(AdvisorUtil.IsInstalled, Is.False, "Advisor was detected but shouldn't have been: " + AdvisorUtil.IsInstalled);
        }
    }
    #endregion
}
