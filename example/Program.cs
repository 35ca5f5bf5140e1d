/*
 * Sets the application version, then prints the launch mode, platform, brand, memory, offer and
 * other settings that Utils takes from the command line. It checks the EMAIL= argument with
 * DataValidation, passing a sample address and 50 as the other arguments, and writes one log
 * record.
 */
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
            Console.WriteLine("StandAlone: {0}", Utils.StandAloneMode);
            Console.WriteLine("Platform: {0}", Utils.m_GlobalSettings[Utils.eGlobalVariables.PLATFORM]);
            Console.WriteLine("IsNotebook: {0}", Utils.IsNotebook);
            Console.WriteLine("Brand: {0}, {1}", Utils.m_GlobalSettings[Utils.eGlobalVariables.BRAND], Utils.CompanyBrand);
            Console.WriteLine("Reminder: {0}", Utils.Reminder);
            Console.WriteLine("Memory: {0}", Utils.PhysicalMemory);
            Console.WriteLine("HideOffers: {0}", Utils.HideOffers);
            Console.WriteLine("Offer: {0}", Utils.m_GlobalSettings[Utils.eGlobalVariables.OFFERID]);
            Console.WriteLine("SyncStage: {0}, NoInstall: {1}", Utils.m_GlobalSettings[Utils.eGlobalVariables.SYNCSTAGE], Utils.m_GlobalSettings[Utils.eGlobalVariables.NOINSTALL]);

            // The as cast gives null for a value that is not a string, and that null goes on to
            // ValidateEmail.
            string email = Utils.m_GlobalSettings["EMAIL"] as string;
            Console.WriteLine("Email: {0}", DataValidation.ValidateEmail(email, "name@example.com", 50));

            CommonLog.AddLogRecord("Example started in mode " + Utils.AppLaunchMode);
        }
    }
}
