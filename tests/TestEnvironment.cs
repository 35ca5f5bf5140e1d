using System;
using System.Configuration;
using System.IO;
using Xunit;

namespace TotalCareSetup.Common.Utility.Tests
{
    /// <summary>
    /// The library keeps process-wide state (Utils, CommonLog, CeementManager), so every test
    /// runs in this one collection, after the fixture has pointed the environment variables the
    /// code expands at a fresh folder.
    /// </summary>
    [CollectionDefinition("Library")]
    public class LibraryCollection : ICollectionFixture<TestEnvironment>
    {
    }

    public class TestEnvironment : IDisposable
    {
        /// <summary>
        /// The same folder in every application domain of the run.
        /// </summary>
        public static readonly string Root = Environment.GetEnvironmentVariable("TCS_TESTS_ROOT")
            ?? Path.Combine(Path.GetTempPath(), "tcs-tests-" + Guid.NewGuid().ToString("N"));

        public TestEnvironment()
        {
            Environment.SetEnvironmentVariable("TCS_TESTS_ROOT", Root);
            // Windows' variable names ignore case, so the spellings the code uses share one folder.
            foreach (string name in new[] { "USERPROFILE", "programfiles", "ProgramFiles", "ProgramData", "Temp", "temp", "APPDATA" })
            {
                string dir = Path.Combine(Root, name.ToLowerInvariant());
                Directory.CreateDirectory(dir);
                Environment.SetEnvironmentVariable(name, dir);
            }
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Root, "eventlog"));
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
                // A dispatcher or updater stand-in may still be writing there.
            }
        }

        /// <summary>
        /// Runs a static method in a new application domain, where the library's static state
        /// starts afresh as in a new process; the method reads the argument with Argument and
        /// stores its result with SetResult.
        /// </summary>
        public static object InNewProcessState(CrossAppDomainDelegate method, object argument = null)
        {
            // A program's base folder ends with a separator (the test runner's does not), as
            // UpdaterService expects.
            AppDomainSetup setup = AppDomain.CurrentDomain.SetupInformation;
            setup.ApplicationBase = setup.ApplicationBase.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            AppDomain domain = AppDomain.CreateDomain("caller", null, setup);
            try
            {
                domain.SetData("argument", argument);
                domain.DoCallBack(method);
                return domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public static object Argument
        {
            get { return AppDomain.CurrentDomain.GetData("argument"); }
        }

        public static void SetResult(object value)
        {
            AppDomain.CurrentDomain.SetData("result", value);
        }

        /// <summary>
        /// Sets a value of the library's internal Properties.Settings by name, in this domain.
        /// </summary>
        public static void SetSetting(string name, object value)
        {
            Type settings = typeof(Utils).Assembly.GetType("TotalCareSetup.Common.Utility.Properties.Settings");
            ((SettingsBase)settings.GetProperty("Default").GetValue(null, null))[name] = value;
        }

        /// <summary>
        /// Reads a file another writer may still hold open.
        /// </summary>
        public static string ReadShared(string path)
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (StreamReader reader = new StreamReader(fs))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
