/*
 * Tests IniFile's reading and writing of ini files made under TestEnvironment.Root, and the OS
 * checks in OSUtil and PlatformUtils. The OS test steers the product type through the
 * KERNEL32_PRODUCT_TYPE environment variable. It clears that variable in finally so no later test
 * sees it.
 */
using System;
using System.IO;
using Xunit;

namespace TotalCareSetup.Common.Utility.Tests
{
    [Collection("Library")]
    public class IniFileTests
    {
        private static string NewPath()
        {
            // Each test gets a fresh GUID-named file, so no file is shared between tests.
            return Path.Combine(TestEnvironment.Root, Guid.NewGuid() + ".ini");
        }

        [Fact]
        public void ValueWrittenIsReadBackAndReplacedInPlace()
        {
            IniFile ini = new IniFile(NewPath());
            ini.WriteStringValue("Properties", "Status", "CHECKING");
            ini.WriteStringValue("Other", "Name", "x");
            // Rewriting Status replaces its line in place. Keys and sections keep the order they
            // were first written in.
            ini.WriteStringValue("Properties", "Status", "DONE");
            ini.WriteStringValue("Properties", "Action", "CANCEL");
            Assert.Equal("DONE", ini.ReadStringValue("Properties", "Status"));
            Assert.Equal("CANCEL", ini.ReadStringValue("Properties", "Action"));
            // A missing key reads as an empty string.
            Assert.Equal("", ini.ReadStringValue("Properties", "Missing"));
            Assert.Equal(new[] { "[Properties]", "Status=DONE", "Action=CANCEL", "[Other]", "Name=x" }, File.ReadAllLines(ini.path));
        }

        [Fact]
        public void HandWrittenFileMatchesNamesInAnyCase()
        {
            string path = NewPath();
            // A hand-written file with a comment line, spaces around = and a blank line. Names
            // match regardless of case, and the spaces around the value are dropped.
            File.WriteAllText(path, "; settings\r\n[General]\r\nLanguage = fr\r\n\r\n[Proxy]\r\nHost=localhost\r\n");
            // The path is given with backslashes, as on Windows, and must still resolve.
            IniFile ini = new IniFile(path.Replace('/', '\\'));
            Assert.Equal("fr", ini.ReadStringValue("GENERAL", "language"));
            // Section names come in file order, without brackets, skipping the comment.
            Assert.Equal(new[] { "General", "Proxy" }, ini.SectionNames());
        }

        [Fact]
        public void SectionWrittenWholeIsReadBack()
        {
            IniFile ini = new IniFile(NewPath());
            ini.WriteStringValue("Keep", "A", "1");
            ini.WriteStringValue("Offers", "Old", "0");
            // Writing a section whole drops its earlier keys, so Old is gone, and leaves other
            // sections alone. Reading the section matches its name regardless of case.
            Assert.True(ini.WritePrivateProfileSection("Offers", new[] { "First=1", "Second=two" }));
            string[] entries;
            Assert.True(ini.GetPrivateProfileSection("offers", out entries));
            Assert.Equal(new[] { "First=1", "Second=two" }, entries);
            Assert.Equal("1", ini.ReadStringValue("Keep", "A"));
            Assert.Equal("", ini.ReadStringValue("Offers", "Old"));
        }

        [Fact]
        public void MissingFileHasNoSections()
        {
            // A file that doesn't exist gives null, not an empty array.
            Assert.Null(new IniFile(NewPath()).SectionNames());
        }
    }

    [Collection("Library")]
    public class OSTests
    {
        [Fact]
        public void ProductTypeDecidesVistaAndOSType()
        {
            try
            {
                // Product type 3 counts as Vista and gives the OS type code "018". The bits value
                // follows the process's pointer size.
                Environment.SetEnvironmentVariable("KERNEL32_PRODUCT_TYPE", "3");
                Assert.True(OSUtil.IsVista());
                string bits = "", osType = "";
                Assert.True(PlatformUtils.GetOS(ref bits, ref osType));
                Assert.Equal(IntPtr.Size == 8 ? "64" : "32", bits);
                Assert.Equal("018", osType);

                Environment.SetEnvironmentVariable("KERNEL32_PRODUCT_TYPE", null);
                // Without the variable, IsVista is false.
                Assert.False(OSUtil.IsVista());
            }
            finally
            {
                Environment.SetEnvironmentVariable("KERNEL32_PRODUCT_TYPE", null);
            }
        }

        [Fact]
        public void ReduceMemoryRuns()
        {
            // Only checks that the call does not throw.
            Utils.ReduceMemory();
        }
    }
}
