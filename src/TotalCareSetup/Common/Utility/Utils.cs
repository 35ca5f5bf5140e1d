/*
 * Keeps process-wide settings in one static Hashtable, mostly keyed by eGlobalVariables, and reads
 * them back through typed static properties. The static constructor fills it from fixed defaults,
 * then the command line, then environment variables, then a registry key. That order matters,
 * because a platform or company brand given on the command line stops the environment step from
 * overwriting it. Several helpers pick a culture-specific folder by trying culture plus country
 * code, language plus country code, the culture alone and the language alone, in that order.
 * Others read XML config for country resources and remapped values, estimate memory from WinSAT
 * files or WMI, and read key=value DMI output that an external tool produces when its file is
 * missing.
 */
using System;
using System.IO;

using System.Management;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using RemLocaleWrapper;
using System.Xml;
using System.Text;
using System.Security.Cryptography;
using System.Globalization;
using TotalCareSetup.Common.Utility.Interfaces;

namespace TotalCareSetup.Common.Utility
{
    public static class Utils
    {
        #region Enums

        /// <summary>
        /// Only the Sku property produces Virtus; every other case reports Other.
        /// </summary>
        public enum SkuType
        {
            Virtus = 0,
            Other
        };
        /// <summary>
        /// Keys of m_GlobalSettings. The static constructor always sets some of them; others, such
        /// as OFFERID, SHOWOFFERS and PHYSICALMEMORY, exist only when a command-line argument
        /// supplies them, so reading them can return null.
        /// </summary>
        public enum eGlobalVariables
        {
            EXENAME,
            EXEPATH,
            REGDATAPATH,
            APPMODE,
            PLATFORM,
            BRAND,
            TCSREGKEY,
            TCSREGOBJ,
            CryptKey,
            CryptIV,
            VERSION,
            REMINDER,
            EXITABLES,
            COMPANYBRAND, 
            SYNCSTAGE,
            NOINSTALL,
            PHYSICALMEMORY,
            ALLOWAPPEXIT,
            OFFERID,
            SHOWOFFERS
        }
        /// <summary>
        /// This enum stores the platform that the calling executable 
        /// should be treated
        /// </summary>
        public enum ePlatform
        {
            /// <summary>
            /// MCD and BNB make IsNotebook true. HPD is used when neither a PLATFORM= argument nor
            /// the Platform environment variable gives a value that parses.
            /// </summary>
            HPD,
            MCD,
            BNB,
            BPC,
            BWS
        };

        /// <summary>
        /// This enum stores the brand that the calling executable
        /// should be treated
        /// </summary>
        public enum eBrand 
        {
            Presario,
            Pavilion
        };
        /// <summary>
        /// This enum stores the company brand that the calling executable
        /// should be treated
        /// </summary>
        public enum  eCompanyBrand
        {
            HP,
            Solvorix
        };
        /// <summary>
        /// This enumeration defines the different modes this
        /// application can be executed with
        /// </summary>
        public enum eAPPLAUNCHMODES
        {
            /// <summary>
            /// Parsed case-insensitively from a MODE= argument. GETONLINE, REGISTRATION, REMINDER
            /// and PLAYADVISORVIDEO turn on StandAloneMode. TOTALCARESETUP is the default, and it
            /// is the only mode in which the constructor writes a new UUID.
            /// </summary>
            NULLVIEW,
            UNKNOWN,
            CLOSEAPP,
            ACTVPILLAR,
            ACTBYPARAM,
            STANDARD,
            MAXFRAME,
            TOOLTIP,
            BAREBONE,
            TOTALCARESETUP,
            GETONLINE,
            REGISTRATION,
            REMINDER,
            REMINDERSTANDALONE,
            REMINDERADVISOR,
            PLAYADVISORVIDEO,
            WIDESCREEN,
            SYNCSTAGE,
            NOINSTALL,
            RUNVCW,
            RUNHNW
        };
        /// <summary>
        /// This enum stores the type of reminder
        /// that the user requests for display
        /// </summary>
        public enum eReminder
        {
            /// <summary>
            /// None is the default until a REMINDER= argument parses.
            /// </summary>
            None,
            Registration,
            RecoveryCD,
            ServicePlan,
            ExtendedServicePlan,
            GetOnline,
            ConnectionWizard,
            ConnectionWizardVCW
        };


        /// <summary>
        /// Keys of the shared Exitables dictionary that the static constructor creates.
        /// </summary>
        public enum eExitableKeys
        {
            ConnectWizardReminder,
            GetOnlineLaterReminder,
            RegistrationReminder,
            RecoveryCD,
            ServicePlans,
            Ceement
        };
        #endregion
        #region DLL imports

        /// <summary>
        /// min and max are working-set sizes in bytes for the process handle; ReduceMemory is the
        /// only caller here.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool SetProcessWorkingSetSize(IntPtr proc, int min, int max);

        #endregion

        #region Properties
        /// <summary>
        /// Recomputed on every read, and the DMI lookup may start an external process. Only the HPD
        /// platform can yield Virtus. Example: if the settings name key K with expected value 1 and
        /// the DMI file holds the line K=1, the result is Virtus; K=2 or a missing line gives
        /// Other.
        /// </summary>
        public static Utils.SkuType Sku
        {
            get
            {
                Utils.SkuType sku = Utils.SkuType.Other;
                // The cast is safe because ProcessEnvironmentVariables always stores a PLATFORM
                // entry during type initialization.
                if ((Utils.ePlatform)m_GlobalSettings[Utils.eGlobalVariables.PLATFORM] == Utils.ePlatform.HPD)
                {
                    String dmiVirtusKey = Properties.Settings.Default.VirtusOptimus.ToString();
                    String expectedValueForOptimus = Properties.Settings.Default.ExpectedValueForVirtusOptimus.ToString();
                    // When either setting is empty the DMI file is never read, so the external
                    // tool is never run on this path.
                    if (!dmiVirtusKey.Equals("") && !expectedValueForOptimus.Equals(""))
                    {
                        String dmiValue = GetDMIValue(dmiVirtusKey);
                        // A missing key comes back as an empty string, which can never equal the
                        // expected value because the check above rejects an empty expected value.
                        if (dmiValue != null && dmiValue.Equals(expectedValueForOptimus))
                        {
                            sku = SkuType.Virtus;
                        }

                    }
                }
                return sku;
            }
        }
       
        /// <summary>
        /// Returns the Easy Internet Signup offer locale for this application
        /// </summary>
        static string m_EISOfferLocale = string.Empty;
        /// <summary>
        /// Non-generic table, so values are boxed and each getter casts them back. A missing key
        /// returns null, and casting null to an enum or bool throws. Keys mix eGlobalVariables
        /// members with raw strings from unrecognized command-line arguments.
        /// </summary>
        public static Hashtable m_GlobalSettings;
        /// <summary>
        /// Returns a folder name relative to ExePath\Easy Internet Signup\Offers, not a full path.
        /// Example: UI culture fr-CA with country code CA becomes cu fr_CA, and the candidates are
        /// fr_CA_CA, fr_CA, fr_CA again and then fr.
        /// </summary>
        public static string EISOfferLocale
        {
            get
            {
                string path = "Path used for the EIS was: ";
                if (m_EISOfferLocale == string.Empty)
                {
                    // get culture
                    string cu = CultureInfo.CurrentUICulture.ToString().Replace("-", "_");
                    // Depends on EXEPATH, which the static constructor sets from the assembly
                    // location.
                    string programDataPath = Utils.ExePath; 
                
                    string fullPath = programDataPath + "\\Easy Internet Signup\\Offers\\" + cu + "_" + TwoLetterCountryCode;
                    if (System.IO.Directory.Exists(fullPath))
                    {
                        m_EISOfferLocale = cu + "_" + TwoLetterCountryCode;
                        CommonLog.AddLogRecord(path + m_EISOfferLocale);
                        return m_EISOfferLocale;
                    }
               
                    // Split always returns at least one element. values[0] is the language part,
                    // or the whole name for a neutral culture such as fr.
                    string[] values = cu.Split('_');
                    if (values != null && values.Length > 0)
                    {
                        string languageCountry = values[0] + "_" + TwoLetterCountryCode;
                        fullPath = programDataPath + "\\Easy Internet Signup\\Offers\\" + languageCountry;
                        if (System.IO.Directory.Exists(fullPath))
                        {
                            m_EISOfferLocale = languageCountry;
                            CommonLog.AddLogRecord(path + m_EISOfferLocale);
                            return m_EISOfferLocale;
                        }
                    }
                    fullPath = programDataPath + "\\Easy Internet Signup\\Offers\\" + cu;
                    if (System.IO.Directory.Exists(fullPath))
                    {
                        m_EISOfferLocale = cu;
                        CommonLog.AddLogRecord(path + m_EISOfferLocale);
                        return m_EISOfferLocale;
                    }

                    fullPath = programDataPath + "\\Easy Internet Signup\\Offers\\" + values[0];
                    if (System.IO.Directory.Exists(fullPath))
                    {
                        m_EISOfferLocale = values[0];
                        CommonLog.AddLogRecord(path + m_EISOfferLocale);
                        return m_EISOfferLocale;
                    }

                }
                // Reached on a cache hit or when no folder matched; in the second case it logs and
                // returns an empty string.
                CommonLog.AddLogRecord(path + m_EISOfferLocale);
                return m_EISOfferLocale;
            }
        }

        /// <summary>
        /// Uses the same four candidates as EISOfferLocale, but under a fixed folder below
        /// %ProgramData% rather than ExePath. It returns the full path, caches nothing and returns
        /// an empty string when no candidate exists.
        /// </summary>
        public static string EISOfferPath
        {
            get
            {
                // get culture
                string cu = CultureInfo.CurrentUICulture.ToString().Replace("-", "_");
                string programDataPath = Environment.ExpandEnvironmentVariables("%ProgramData%") + "\\Velvito-Calmelix\\HP TCS";
                
                string fullPath = programDataPath + "\\Easy Internet Signup\\Offers\\" + cu + "_" + TwoLetterCountryCode;
                if (System.IO.Directory.Exists(fullPath))
                {
                    return fullPath;
                }
               
                string[] values = cu.Split('_');
                if (values != null && values.Length > 0)
                {
                    string languageCountry = values[0] + "_" + TwoLetterCountryCode;
                    fullPath = programDataPath + "\\Easy Internet Signup\\Offers\\" + languageCountry;
                    if (System.IO.Directory.Exists(fullPath))
                    {
                        return fullPath;
                    }
                }
                fullPath = programDataPath + "\\Easy Internet Signup\\Offers\\" + cu;
                if (System.IO.Directory.Exists(fullPath))
                {
                    return fullPath;
                }

                fullPath = programDataPath + "\\Easy Internet Signup\\Offers\\" + values[0];
                if (System.IO.Directory.Exists(fullPath))
                {
                    return fullPath;
                }
                return "";
            }
        }
        
        /// <summary>
        /// Reads and returns the Total Care Setup Version
        /// </summary>
        public static string TCSVersion
        {
            get
            {
                // GetExecutingAssembly gives the assembly that contains Utils, so this is that
                // assembly's four-part version, for example 1.2.3.4.
                System.Version ver= System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                return string.Format("{0}.{1}.{2}.{3}",ver.Major,ver.Minor,ver.Build,ver.Revision);
            }
        }
        /// <summary>
        /// Returns the way the TotalCareSetup was launched
        /// </summary>
        public static eAPPLAUNCHMODES AppLaunchMode
        {
            get
            {
                // TOTALCARESETUP unless a valid MODE= argument replaced it.
                return (eAPPLAUNCHMODES)m_GlobalSettings[eGlobalVariables.APPMODE]; 
            }
        }

        /// <summary>
        /// Returns the URL for the privacy policy
        /// </summary>
        public static string PrivacyUrl
        {
            get
            {
                // Reloads Config.xml on every read, because GetPrivacyURL does no caching.
                return GetPrivacyURL();
            }
        }
        /// <summary>
        /// Returns the culture that the app is running on, e.g. - fr-FR
        /// </summary>
        public static string Locale
        {
            get
            {
                // Keeps the hyphen form, for example fr-FR, unlike the underscore form that the
                // folder searches build.
                return System.Globalization.CultureInfo.CurrentUICulture.ToString();
            }
        }

        /// <summary>
        /// Same four-step search as LocalizedContentPath, but the candidates are relative paths, so
        /// Directory.Exists resolves them against the process's current directory. Example: pillar
        /// hptcs with en-US and country US tries hptcs\en_US_US, hptcs\en_US, hptcs\en_US and
        /// hptcs\en, returning an empty string if none exists.
        /// </summary>
        public static string RelativeLocalizedContentPath(string PillarName)
        {
            // get either UI culture
            string cu = CultureInfo.CurrentUICulture.ToString().Replace("-", "_");
            string folderName = PillarName + "\\" + cu + "_" + TwoLetterCountryCode;
            string logEntry = string.Format("Localized content for {0}: ",PillarName);
            if (Directory.Exists(folderName))
            {
                CommonLog.AddLogRecord(logEntry + folderName);
                return folderName;
            }
                
            string[] values = cu.Split('_');
            if (values != null && values.Length > 0)
            {
                folderName = PillarName + "\\" + values[0] + "_" + TwoLetterCountryCode;
                if (Directory.Exists(folderName))
                {
                    CommonLog.AddLogRecord(logEntry + folderName);
                    return folderName;
                }
            }
            folderName = PillarName + "\\" + cu;
            if (Directory.Exists(folderName))
            {
                CommonLog.AddLogRecord(logEntry + folderName);
                return folderName;
            }
                
            folderName = PillarName + "\\" + values[0];
            if (Directory.Exists(folderName))
            {
                CommonLog.AddLogRecord(logEntry + folderName);
                return folderName;
            }
            return string.Empty;
        }
        /// <summary>
        /// Rooted at ExePath, so the result does not depend on the current directory. It logs the
        /// folder it picks and returns an empty string when no candidate exists.
        /// </summary>
        public static string LocalizedContentPath(string PillarName)
        {
            // get either UI culture
            string cu = CultureInfo.CurrentUICulture.ToString().Replace("-", "_");
            string folderName = ExePath + "\\" + PillarName + "\\" + cu + "_" + TwoLetterCountryCode;
            string logEntry = string.Format("Localized content for {0}: ", PillarName);
            if (Directory.Exists(folderName))
            {
                CommonLog.AddLogRecord(logEntry + folderName);
                return folderName;
            }
                
            string[] values = cu.Split('_');
            if (values != null && values.Length > 0)
            {
                folderName = ExePath + "\\" + PillarName + "\\" + values[0] + "_" + TwoLetterCountryCode;
                if (Directory.Exists(folderName))
                {
                    CommonLog.AddLogRecord(logEntry + folderName);
                    return folderName;
                }
            }
            folderName = ExePath + "\\" + PillarName + "\\" + cu;
            if (Directory.Exists(folderName))
            {
                CommonLog.AddLogRecord(logEntry + folderName);
                return folderName;
            }

            folderName = ExePath + "\\" + PillarName + "\\" + values[0];
            if (Directory.Exists(folderName))
            {
                CommonLog.AddLogRecord(logEntry + folderName);
                return folderName;
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Creates a new wrapper and queries it on every read. The folder searches call this
        /// property up to twice per call.
        /// </summary>
        public static string TwoLetterCountryCode
        {
            get
            {
                RemLocaleWrapper.ManagedLocale m = new RemLocaleWrapper.ManagedLocale();
                return m.GetTwoLetterCountryCode();
            }
        }
        
        /// <summary>
        /// Returns the path for the shared resources
        /// </summary>
        public static string SharedLocalePath
        {
            get
            {
                // Resolves the shared resources through the hptcs pillar folder under ExePath.
                return LocalizedContentPath("hptcs");
            }
        }

        /// <summary>
        /// Returns whether the TotalCareSetup iss executing o a TCLC machine
        /// </summary>
        public static bool LifeCenterVersion
        {
            // True when the executable exists at either of the two fixed install paths, one under
            // Program Files and one under Program Files (x86); it checks again on every read.
            get
            {
                if (System.IO.File.Exists("C:\\Program Files\\Velvito-Calmelix\\TouchSmart\\SmartCenter 2.0\\SmartCenter.exe"))
                {
                   return true;
                }
                if (System.IO.File.Exists("C:\\Program Files (x86)\\Velvito-Calmelix\\TouchSmart\\SmartCenter 2.0\\SmartCenter.exe"))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the type of reminder from the user
        /// </summary>
        public static eReminder Reminder
        {
            get
            {
                // None unless a REMINDER= argument parsed.
                return (eReminder)m_GlobalSettings[eGlobalVariables.REMINDER];
            }
        }

        /// <summary>
        /// Returns the path where the EXE is located
        /// </summary>
        public static string ExePath
        {
            get
            {
                // The directory that holds the assembly containing Utils, not the current working
                // directory.
                return (string)m_GlobalSettings[eGlobalVariables.EXEPATH];
            }
        }

        /// <summary>
        /// The catch handles a missing entry. For example, PCBRAND=5 parses to an unnamed eBrand
        /// value, the switch sets no company brand, the null cast throws, and the value-0 member is
        /// returned.
        /// </summary>
        public static eCompanyBrand CompanyBrand
        {
            get
            {
                try
                {
                    return (eCompanyBrand)m_GlobalSettings[eGlobalVariables.COMPANYBRAND];
                }
                catch
                {
                    return eCompanyBrand.HP;
                }
            }
        }
        /// <summary>
        /// Set only by ProcessCommandLine, from the last MODE= argument that parsed.
        /// </summary>
        public static bool StandAloneMode
        {
            get
            {
                return _StandAloneMode;
            }
        }
        /// <summary>
        /// Set when a BRAND= argument parses, so that ProcessEnvironmentVariables, which runs
        /// afterwards, keeps that brand instead of deriving one from PCBRAND.
        /// </summary>
        private static bool BrandCommandLine = false;
        static bool _StandAloneMode = false;
        static bool _IsNotebook = false;
        /// <summary>
        /// Captured once when the type initializes; ReduceMemory uses its handle.
        /// </summary>
        private static Process CurrentProcess = Process.GetCurrentProcess();
        /// <summary>
        /// Set at type initialization and never reset, so ReportElapsedTime measures from the first
        /// use of Utils.
        /// </summary>
        private static DateTime DebugTimer = DateTime.Now;
        public static bool IsNotebook
        {
            get
            {
                return _IsNotebook;
            }
        }

        /// <summary>
        /// An explicit OFFERS=true or OFFERS=false argument always decides. Otherwise offers are
        /// hidden except on a Virtus SKU. Example: no OFFERS argument and a matching DMI value on
        /// HPD gives false. Reading this can trigger the DMI lookup.
        /// </summary>
        public static bool HideOffers
        {
            get
            {
                bool val = true;
                if (m_GlobalSettings.ContainsKey(eGlobalVariables.SHOWOFFERS))
                {
                    val = !(bool)m_GlobalSettings[eGlobalVariables.SHOWOFFERS];
                }
                else if (SkuType.Virtus == Utils.Sku)
                {
                    val = false;
                }
                return val;
            }
        }


        /// <summary>
        /// Splits each argument at every equals sign and treats only exactly two parts as
        /// key=value, so A=B=C is ignored. Keys are case-sensitive and enum values parse
        /// case-insensitively. Bad values are ignored, except that BRAND falls back to the default
        /// and RAM falls back to the WMI total. It is public, so a second call overwrites earlier
        /// values for most keys.
        /// </summary>
        public static void ProcessCommandLine()
        {
            string[] values = Environment.GetCommandLineArgs();
            char[] seps = { '=' };
            foreach (string str in values)
            {
                string[] parts = str.Split(seps);
                if (parts.Length == 2)
                {
                    if (parts[0].Equals("MODE"))
                    {
                        try
                        {
                            // Enum.Parse also accepts numeric strings, so MODE=3 selects
                            // ACTVPILLAR, and an out-of-range number is stored as an unnamed
                            // value.
                            eAPPLAUNCHMODES value = (eAPPLAUNCHMODES)Enum.Parse(typeof(eAPPLAUNCHMODES), parts[1], true);
                            m_GlobalSettings[eGlobalVariables.APPMODE] = value;
                            // Recomputed from the latest parsed mode, so a later MODE= argument
                            // can turn stand-alone mode off again.
                            _StandAloneMode = ((eAPPLAUNCHMODES.GETONLINE == value)
                              || (eAPPLAUNCHMODES.REGISTRATION == value)
                              || (eAPPLAUNCHMODES.REMINDER == value)
                              || (eAPPLAUNCHMODES.PLAYADVISORVIDEO == value));
                        }
                        catch
                        {
                            ;
                        }
                    }
                    else if (parts[0].Equals("REMINDER"))
                    {
                        try
                        {
                            eReminder remValue = (eReminder)Enum.Parse(typeof(eReminder), parts[1], true);
                            m_GlobalSettings[eGlobalVariables.REMINDER] = remValue;
                        }
                        catch
                        {
                            ;
                        }
                    }
                    else if (parts[0].Equals("BRAND"))
                    {
                        try
                        {
                            eCompanyBrand brand = (eCompanyBrand)Enum.Parse(typeof(eCompanyBrand), parts[1], true);
                            m_GlobalSettings[eGlobalVariables.COMPANYBRAND] = brand;
                            BrandCommandLine = true;
                        }
                        catch
                        {
                            // BrandCommandLine stays false here, so ProcessEnvironmentVariables
                            // then overwrites this fallback from PCBRAND.
                            m_GlobalSettings[eGlobalVariables.COMPANYBRAND] = eCompanyBrand.HP;
                        }
                    }
                    else if (parts[0].Equals("RAM"))
                    {
                        try
                        {
                            // Stored unchanged. A non-integer falls back to the WMI total in
                            // megabytes, so PhysicalMemory treats both as megabyte counts.
                            m_GlobalSettings[eGlobalVariables.PHYSICALMEMORY] = int.Parse(parts[1]);
                        }
                        catch
                        {
                            m_GlobalSettings[eGlobalVariables.PHYSICALMEMORY] = GetPhysicalMemoryMB();
                        }
                    }
                    else if (parts[0].Equals("OFFERID"))
                    {
                        try
                        {
                            m_GlobalSettings[eGlobalVariables.OFFERID] = parts[1];
                        }
                        catch
                        {
                            ;
                        }
                    }
                    else if (parts[0].Equals("PLATFORM"))
                    {
                        try
                        {
                            ePlatform platform = (ePlatform)Enum.Parse(typeof(ePlatform), parts[1], true);
                            // A platform stored here makes ProcessEnvironmentVariables skip the
                            // Platform environment variable.
                            m_GlobalSettings[eGlobalVariables.PLATFORM] = platform;
                        }
                        catch
                        {
                            ;
                        }
                    }
                    else if (parts[0].Equals("OFFERS"))
                    {
                        try
                        {
                            // Hashtable.Add throws on a key that already exists and the catch
                            // swallows it, so the first valid OFFERS argument wins, whereas the
                            // other keys keep the last one.
                            m_GlobalSettings.Add(eGlobalVariables.SHOWOFFERS, bool.Parse(parts[1]));
                        }
                        catch
                        {
                            ;
                        }
                    }
                    else
                    {
                        // Unrecognized keys are stored under the raw string, for example FOO=1
                        // stores "1" under "FOO"; no eGlobalVariables lookup reaches them.
                        m_GlobalSettings[parts[0]] = parts[1];
                    }
                }
                else if (parts.Length == 1)
                {
                    // Bare SYNCSTAGE or NOINSTALL words, in any case, set the matching flags.
                    // Every other single-part argument, including the executable path, is ignored.
                    if (parts[0].Equals(eAPPLAUNCHMODES.SYNCSTAGE.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        m_GlobalSettings[eGlobalVariables.SYNCSTAGE] = true;
                    }
                    else if (parts[0].Equals(eAPPLAUNCHMODES.NOINSTALL.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        m_GlobalSettings[eGlobalVariables.NOINSTALL] = true;
                    }
                }

            }
        }

        /// <summary>
        /// Must run after ProcessCommandLine, because it depends on BrandCommandLine and on whether
        /// PLATFORM is already present. PCBRAND falls back to the same default brand whether it is
        /// absent or fails to parse.
        /// </summary>
        private static void ProcessEnvironmentVariables()
        {
            eBrand brand = eBrand.Pavilion;
            string environmentVariable = Environment.GetEnvironmentVariable("PCBRAND");
            if (environmentVariable != null)
            {
                try
                {
                    brand = (eBrand)Enum.Parse(typeof(eBrand), environmentVariable, true);
                }
                catch
                {
                    brand = eBrand.Pavilion;
                }
            }
            m_GlobalSettings[eGlobalVariables.BRAND] = brand;

            // Each of the two named eBrand members maps to one eCompanyBrand member. An unnamed
            // numeric brand matches neither case and leaves COMPANYBRAND unset.
            if (!BrandCommandLine)
            {
                switch (brand)
                {
                    case eBrand.Pavilion:
                        m_GlobalSettings[eGlobalVariables.COMPANYBRAND] = eCompanyBrand.HP;
                        break;
                    case eBrand.Presario:
                        m_GlobalSettings[eGlobalVariables.COMPANYBRAND] = eCompanyBrand.Solvorix;
                        break;
                }
            }
            // The Platform variable is consulted only when no PLATFORM= argument parsed. A parse
            // failure is logged with the raw value and falls back to HPD.
            if (!m_GlobalSettings.ContainsKey(eGlobalVariables.PLATFORM))
            {
                environmentVariable = Environment.GetEnvironmentVariable("Platform");
                ePlatform platform = ePlatform.HPD;
                if (environmentVariable != null)
                {
                    try
                    {
                        platform = (ePlatform)Enum.Parse(typeof(ePlatform), environmentVariable, true);
                    }
                    catch (Exception ex)
                    {
                        CommonLog.AddLogRecord(ex);
                        CommonLog.AddLogRecord("\tPlatform env. var = " + environmentVariable);
                        platform = ePlatform.HPD;
                    }
                }
                m_GlobalSettings[eGlobalVariables.PLATFORM] = platform;
            }
        }

        /// <summary>
        /// Sets an environment variable for each expandable string value of the registry key, expanding the value first.
        /// A registry value may look like this: %PILOTFILESDIR%\AcuaintanceSpy.
        /// </summary>
        private static void ProcessRegistryToEnvironmentVariables()
        {
            // Uses the read-only key that the constructor opened; if that key does not exist it is
            // null and nothing happens. Values are handled in GetValueNames order, so an
            // expandable value can refer to a variable set earlier in this loop but not to one set
            // later. Expansion leaves unknown %NAME% tokens in place.
            RegistryKey regKey = m_GlobalSettings[eGlobalVariables.TCSREGOBJ] as RegistryKey;
            if (regKey != null)
            {
                string[] valueNames = regKey.GetValueNames();

                foreach (string str in valueNames)
                {
                    RegistryValueKind regValKind = regKey.GetValueKind(str);

                    switch (regValKind)
                    {
                        case RegistryValueKind.MultiString:
                            /// Do nothing here for Multi String - CCB files have a multi_string and this code wasnt designed to
                            /// handle this
                            break;
                        case RegistryValueKind.String:
                            // No action needed if the key is a string. All string values are set as the identifier defines them
                            break;
                        case RegistryValueKind.ExpandString:
                            // For expanded string reg values, expand them first.
                            Environment.SetEnvironmentVariable(str, Environment.ExpandEnvironmentVariables((string)regKey.GetValue(str)));
                            CommonLog.AddLogRecord(string.Format("Expanded Env:{0}", str));
                            // Logs the expected expansion next to the value read back from the
                            // process environment, so the two can be compared.
                            CommonLog.AddLogRecord(string.Format("     Requires:{0}", Environment.ExpandEnvironmentVariables((string)regKey.GetValue(str))));
                            CommonLog.AddLogRecord(string.Format("     Current:{0}", Environment.GetEnvironmentVariable(str)));
                            break;
                    }
                    


                }
            }
        }

        /// <summary>
        /// Replaces the UUID value with a new GUID on every call, which needs write access to HKLM.
        /// A missing key (OpenSubKey returns null) or denied access ends in the catch, which logs
        /// and continues.
        /// </summary>
        private static void SetUUID()
        {
            RegistryKey propertiesKey = null;
            try
            {
                propertiesKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Velvito-Calmelix\\System Properties", true);
                propertiesKey.SetValue("UUID", Guid.NewGuid().ToString());
            }
            catch (Exception)
            {
                CommonLog.AddLogRecord("Unable to set the UUID in SysetmProperties");
            }
            finally
            {
                if (propertiesKey != null)
                {
                    propertiesKey.Close();
                }
            }
        }


        /// <summary>
        /// Runs once, before the first use of any member. The static field initializers, including
        /// BrandCommandLine, CurrentProcess and DebugTimer, run before this body.
        /// </summary>
        static Utils()
        {
            m_GlobalSettings = new Hashtable();
            m_GlobalSettings[eGlobalVariables.EXENAME] = "TotalCareSetupSep14.exe";
            m_GlobalSettings[eGlobalVariables.TCSREGKEY] = "SOFTWARE\\Velvito-Calmelix\\TCS";
            // Opened read-only and kept open for the life of the process. It is null when the key
            // does not exist.
            m_GlobalSettings[eGlobalVariables.TCSREGOBJ] = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Velvito-Calmelix\\TCS", false);
            m_GlobalSettings[eGlobalVariables.REGDATAPATH] = Environment.ExpandEnvironmentVariables("%APPDATA%\\HP TCS\\REGDATA");
            m_GlobalSettings[eGlobalVariables.VERSION] = null;
            // Exitables hands out this same instance, so registrations made through it are shared
            // process-wide.
            m_GlobalSettings[eGlobalVariables.EXITABLES] = new Dictionary<eExitableKeys, IExitable>();
        
            m_GlobalSettings[eGlobalVariables.APPMODE] = eAPPLAUNCHMODES.TOTALCARESETUP;
            m_GlobalSettings[eGlobalVariables.REMINDER] = eReminder.None;
            m_GlobalSettings[eGlobalVariables.SYNCSTAGE] = false;
            m_GlobalSettings[eGlobalVariables.NOINSTALL] = false;

            // Goes through the property setter so that the ALLOWAPPEXIT entry exists before
            // anything reads it; the getter's bool cast would throw on null.
            AllowAppExit = true;
            string folderPath = Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            m_GlobalSettings[eGlobalVariables.EXEPATH] = folderPath;

            // Command line first, then environment, then registry. Reversing the first two would
            // let environment values override command-line platform and brand.
            ProcessCommandLine();
            ProcessEnvironmentVariables();
            ProcessRegistryToEnvironmentVariables();
            // Read after the command line has been applied, so only an explicit MODE= argument can
            // prevent the UUID write.
            eAPPLAUNCHMODES launchMode = (eAPPLAUNCHMODES)m_GlobalSettings[eGlobalVariables.APPMODE];
            if (launchMode == eAPPLAUNCHMODES.TOTALCARESETUP)
            {
                SetUUID();
            }
            // PLATFORM always exists by this point. Unnamed numeric platforms reach the default
            // branch and count as not a notebook.
            switch ((ePlatform)m_GlobalSettings[eGlobalVariables.PLATFORM])
            {
                case ePlatform.MCD:
                case ePlatform.BNB:
                    _IsNotebook = true;
                    break;
                case ePlatform.BWS:
                case ePlatform.HPD:
                default:
                    _IsNotebook = false;
                    break;
            }
        }

        public static bool AllowAppExit
        {
            get
            {
                return (bool)m_GlobalSettings[eGlobalVariables.ALLOWAPPEXIT];
            }
            set
            {
                m_GlobalSettings[eGlobalVariables.ALLOWAPPEXIT] = value;
            }
        }

        /// <summary>
        /// Returns the shared dictionary itself, so callers add and remove exitables directly on
        /// it.
        /// </summary>
        public static Dictionary<eExitableKeys, IExitable> Exitables
        {
            get
            {
                return m_GlobalSettings[eGlobalVariables.EXITABLES] as Dictionary<eExitableKeys, IExitable>;
            }
        }

        /// <summary>
        /// Write-once. The first non-null assignment sticks, and later assignments or null are
        /// ignored. Example: setting 1.0 and then 2.0 leaves 1.0.
        /// </summary>
        public static Version AppVersion
        {
            get
            {
                return (Version)m_GlobalSettings[eGlobalVariables.VERSION];
            }
            set
            {
                if (m_GlobalSettings[eGlobalVariables.VERSION] == null && value != null)
                {
                    m_GlobalSettings[eGlobalVariables.VERSION] = value;
                }
            }
        }

        /// <summary>
        /// Requests fixed minimum and maximum working-set sizes in bytes for this process; the bool
        /// result is discarded.
        /// </summary>
        public static void ReduceMemory()
        {
            Utils.SetProcessWorkingSetSize(CurrentProcess.Handle, 20000000, 40000000);
        }

        #endregion
        #region Utils

        /// <summary>
        /// Writes the milliseconds elapsed since DebugTimer to the console. That timer is never
        /// reset, so successive reports are cumulative.
        /// </summary>
        public static void ReportElapsedTime(string msg)
        {
            double elapsedMilliseconds = (DateTime.Now - DebugTimer).TotalMilliseconds;
            Console.WriteLine("{0}: {1}", msg, elapsedMilliseconds);
        }

        /// <summary>
        /// Chooses one of two pack-URI icons embedded in the application by CompanyBrand. Setting
        /// Window.Icon must happen on the window's UI thread.
        /// </summary>
        public static void SetProgramIcon(Window window)
        {
            Uri uri = null;
            
            if (CompanyBrand == eCompanyBrand.Solvorix)
            {
                uri = new Uri(@"pack://application:,,,/Assets/Solvorix.ico", UriKind.RelativeOrAbsolute);
                window.Icon = BitmapFrame.Create(uri);
            }
            else
            {
                uri = new Uri(@"pack://application:,,,/Assets/HP.ico", UriKind.RelativeOrAbsolute);
                window.Icon = BitmapFrame.Create(uri);
            }

        }
        #endregion
        #region Physical Memory Functions

        /// <summary>
        /// Calculates the lowest WEI score out of all the subscores in the WEI. returns 0 if there's an error, 
        /// but with the 2.1 index release in Vista SP1 this should never happen.
        /// </summary>
        /// <returns>lowest WEI subscore or 0</returns>
        private static double WindowsExperienceIndex()
        {
            // Takes the minimum over every child of /WinSAT/WinSPR across all files in the
            // datastore. 0 means no score yet, and a zero or unparsable subscore resets it, so
            // scores 5.1, bad and 4.0 end at 4.0.
            double retVal = 0;

            // Throws if the directory is missing; PhysicalMemory catches that and falls back to
            // WMI.
            string[] winsatFiles = Directory.GetFiles(@"C:\WINDOWS\Performance\WinSAT\DataStore");

            if (winsatFiles != null && winsatFiles.Length > 0)
            {
                //loop through the list of files and find the lowest sub score
                foreach (string winsatXml in winsatFiles)
                {
                    FileStream fs = null;
                    XmlDocument doc = null;
                    try
                    {
                        fs = new FileStream(winsatXml, FileMode.Open, FileAccess.Read, FileShare.Read);
                        doc = new XmlDocument();
                        // With no resolver, external entities and DTDs referenced by the file are
                        // not fetched.
                        doc.XmlResolver = null;

                        // load the Winsat xml file
                        doc.Load(fs);

                        // Select the Win Score Package Results data
                        XmlNode winSPR = doc.SelectSingleNode("/WinSAT/WinSPR");
                        if (winSPR != null)
                        {
                            XmlNodeList subScores = winSPR.ChildNodes;

                            foreach (XmlNode subScore in subScores)
                            {
                                double testValue = 0;
                                try
                                {
                                    // Parsing with en-US reads text such as 5.9 with a decimal
                                    // point regardless of the current culture.
                                    testValue = double.Parse(subScore.InnerText,new CultureInfo("en-US"));
                                }
                                catch
                                {
                                    testValue = 0;
                                }
                                if (retVal == 0)
                                {
                                    retVal = testValue;
                                }
                                //If the currently known low score is greater than the testValue
                                else if (testValue < retVal)
                                {
                                    retVal = testValue;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // A file that cannot be opened, is malformed or lacks the expected node is
                        // skipped silently, and the minimum from the other files stands.
                        if (doc != null)
                        {
                            doc = null;
                        }
                        if (fs != null)
                        {
                            fs.Close();
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the memory given on the command line, or a value derived from the Windows Experience Index.
        /// </summary>
        public static int PhysicalMemory
        {
            // Uses the RAM= value when one was given. Otherwise it reads the WinSAT minimum: below
            // 3.0 returns 0 and anything else returns the fixed 2024, for example 2.5 gives 0 and
            // 5.9 gives 2024. Any exception falls back to the WMI total. Nothing is cached, so
            // each read rescans.
            get
            {
                object mem = m_GlobalSettings[eGlobalVariables.PHYSICALMEMORY];
                if (mem != null)
                {
                    return (int)mem;
                }
                else
                {
                    try
                    {
                        double wei_result = WindowsExperienceIndex();
                        CommonLog.AddLogRecord(string.Format("WEI = {0}", wei_result));
                        // the wei score is less than 3, report 0
                        if (wei_result < 3.0)
                        {
                            return 0;
                        }
                        else
                        {
                            return 2024;
                        }
                    }
                    catch (Exception )
                    {
                        return GetPhysicalMemoryMB();
                    }
                }
            }
        }
        #endregion
        #region CountrySpecific

        /// <summary>
        /// Reloads Assets\Config.xml on every call and returns an empty string on no match or any
        /// error. A key containing an apostrophe breaks the XPath, which throws and yields an empty
        /// string.
        /// </summary>
        public static string GetCountryResource(string key)
        {
            string countryResValue;
            string fileName = ExePath + "\\Assets\\Config.xml";
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            try
            {
                /// Country and language specific. 
                xmlDoc.Load(fileName);
                XmlElement xmlElement = xmlDoc.DocumentElement;
                // First pass requires a language attribute that is present and empty. The country
                // match uses XPath contains, so a country list such as USCA matches US.
                XmlNode node = xmlElement.SelectSingleNode("Element[@name='" + key + "' and contains(@country,'" + Utils.TwoLetterCountryCode + "') and @language='']");
                if (node != null)
                {
                    countryResValue = node.InnerText;
                }
                else
                {
                    countryResValue = "";
                }
                if (countryResValue.Equals(""))
                {
                    ///Look for something that is both Country and Language, but not. OOO = Country,OOO_ = Country + Language
                    XmlNode bnode = xmlElement.SelectSingleNode("Element[@name='" + key + "' and contains(@country,'" + Utils.TwoLetterCountryCode + "') and contains(@language,'" + Utils.Locale.Split('-')[0] + "')]");
                    if (bnode != null)
                    {
                        countryResValue = bnode.InnerText;
                    }
                    else
                    {
                        // Last pass ignores the country and matches only the language prefix.
                        XmlNode cnode = xmlElement.SelectSingleNode("Element[@name='" + key + "' and contains(@language,'" + Utils.Locale.Split('-')[0] + "')]");
                        if (cnode != null)
                        {
                            countryResValue = cnode.InnerText;
                        }
                    }
                }
            }
            catch (Exception )
            {
                countryResValue = "";
            }
            finally
            {
                xmlDoc = null;
            }
            return countryResValue;
        }

        /// <summary>
        /// Uses Config.xml first. When that gives a blank value, it formats the configured URI with
        /// lowercase country/language, for example us/en for en-US in the US. The returned value is
        /// not trimmed.
        /// </summary>
        private static string GetPrivacyURL()
        {
            string url = GetCountryResource("PolicyUrl");
            if (url.Trim().Equals(""))
            {
                url = string.Format(Properties.Settings.Default.OnlinePrivacyPolicyUri, Utils.TwoLetterCountryCode.ToLower() + "/" + Utils.Locale.Split('-')[0].ToLower());
            }
            return url;
        }

        #endregion
        /// <summary>
        /// Streams Assets\ReMapping.xml. Each Property element whose name equals the key
        /// (case-sensitive) and whose OriginalValue matches currentValue ignoring case supplies
        /// NewValue, and the last match wins. Returns an empty string when the file or a match is
        /// missing. Every Property element must carry both name and OriginalValue, or GetAttribute
        /// returns null and the call throws.
        /// </summary>
        public static string ReMapAttributeToSendToServer(string key, string currentValue)
        {
            string fileName = ExePath + "\\Assets\\ReMapping.xml";
            string reMappedValue = string.Empty;
            if (System.IO.File.Exists(fileName))
            {
                using (XmlTextReader reader = new XmlTextReader(fileName))
                {
                    reader.XmlResolver = null;

                    while (reader.Read())
                    {
                        XmlNodeType nType = reader.NodeType;
                        if (nType == XmlNodeType.Element)
                        {
                            if (reader.Name.Equals("Property") && reader.GetAttribute("name").Equals(key) && reader.GetAttribute("OriginalValue").ToLower().Equals(currentValue.ToLower()))
                            {
                                reMappedValue = reader.GetAttribute("NewValue");
                            }
                        }
                    }
                    reader.Close();
                }
            }
            return reMappedValue;
        }

        /// <summary>
        /// Adds up the WMI Capacity bytes of all memory modules and divides by 1048576 with
        /// truncation, so two modules of 4294967296 bytes give 8192. On a WMI error it logs and
        /// returns whatever it had summed so far, often 0.
        /// </summary>
        public static int GetPhysicalMemoryMB()
        {
            ulong mem = 0;
            try
            {
                ManagementObjectSearcher mo = new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_PhysicalMemory");

                if (mo != null)
                {
                    foreach (var item in mo.Get())
                    {
                        mem += (ulong)item["Capacity"];
                        item.Dispose();
                    }
                    mo.Dispose();
                }
            }
            catch (Exception ex)
            {
                CommonLog.AddLogRecord(ex);
            }
            return Convert.ToInt32(mem / 1048576);
        }

        /// <summary>
        /// If the configured file, with environment variables expanded, is missing, it runs RunCDMI
        /// once and then checks again. It returns an empty string when the setting, the file or the
        /// key is missing.
        /// </summary>
        public static string GetDMIValue(string key)
        {
            string value = "";
            string filePath = Properties.Settings.Default.CPCRDMIPath;
            if (filePath != null && !filePath.Equals(""))
            {
                FileInfo fi = new FileInfo(Environment.ExpandEnvironmentVariables(filePath));
                if (!File.Exists(fi.FullName))
                {
                    RunCDMI();
                }
                if (File.Exists(fi.FullName))
                {
                    using (StreamReader sr = fi.OpenText())
                    {
                        string s = null;
                        while ((s = sr.ReadLine()) != null)
                        {
                            // Matching key plus equals sign keeps K from matching K2=. The last
                            // matching line wins, and Split keeps only the text before any second
                            // equals sign, so K=a=b gives a.
                            if (s.StartsWith(key + "="))
                            {
                                value = s.Split('=')[1];
                            }
                        }
                        if(value.Equals(""))
                        {
                            CommonLog.AddLogRecord("Key " + key + " not found in DMI variables");
                        }
                    }
                }
                else
                {
                    CommonLog.AddLogRecord(string.Format("Path {0} not found.", filePath));
                }
            }
            else
            {
                CommonLog.AddLogRecord("Path for the DMI variables specified in the configuration files does not exist");
            }
            return value;
        }

        /// <summary>
        /// Runs the configured executable with /rall and writes its standard output to the DMI
        /// file, replacing any existing file. It returns false only when the executable is missing.
        /// Empty output returns true without creating a file, so GetDMIValue still finds nothing.
        /// </summary>
        public static bool RunCDMI()
        {
            Process newProcess;
            string exeLocation = Properties.Settings.Default.CPCRDMIExe;
            string outParam = "/rall";
            string filepath = Properties.Settings.Default.CPCRDMIPath;
            filepath = Environment.ExpandEnvironmentVariables(filepath);
            string stdOut = "";
            if (!File.Exists(exeLocation))
            {
                CommonLog.AddLogRecord(string.Format("{0} was not found",exeLocation));
                return false;
            }
            else
            {
                ProcessStartInfo runProcessInfo = new ProcessStartInfo(exeLocation, outParam);
                runProcessInfo.WindowStyle = ProcessWindowStyle.Hidden;
                runProcessInfo.RedirectStandardOutput = true;
                runProcessInfo.UseShellExecute = false;
                runProcessInfo.CreateNoWindow = false;
                newProcess = new Process();
                newProcess.StartInfo = runProcessInfo;
                newProcess.Start();
                StreamReader sr = newProcess.StandardOutput;
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // output pipe while this thread waits for it.
                stdOut = sr.ReadToEnd();
                newProcess.WaitForExit();
                newProcess.Close();
                if (!stdOut.Equals(""))
                {
                    using (FileStream fs = File.Create(filepath))
                    {
                        // GetBytes does not emit the encoder's preamble, so the file holds the raw
                        // UTF-8 bytes of the output.
                        byte[] info = new UTF8Encoding(true).GetBytes(stdOut);
                        fs.Write(info, 0, info.Length);
                    }
                }
            }

            return true;
        }    
    }
}
