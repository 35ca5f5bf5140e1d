using System;
using TotalCareSetup.Common.Utility;

namespace TotalCareSetup.Example
{
    /// <summary>
    /// Reads its command line through Utils (MODE=, PLATFORM=, ..., and EMAIL= for the address
    /// to validate), prints what it found and writes a log record.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Utils.AppVersion = new Version(1, 0, 0, 0);
            Console.WriteLine("Mode: {0}", Utils.AppLaunchMode);
            Console.WriteLine("Platform: {0}", Utils.m_GlobalSettings[Utils.eGlobalVariables.PLATFORM]);
            Console.WriteLine("IsNotebook: {0}", Utils.IsNotebook);

            string email = Utils.m_GlobalSettings["EMAIL"] as string;
            Console.WriteLine("Email: {0}", DataValidation.ValidateEmail(email, "name@example.com", 50));

            CommonLog.AddLogRecord("Example started in mode " + Utils.AppLaunchMode);
        }
    }
}
