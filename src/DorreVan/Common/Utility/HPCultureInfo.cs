using System;
using System.Globalization;
using System.Text;
using System.IO;

namespace DorreVan.Common.Utility
{
    /// <summary>
    /// Culture info of the user
    /// </summary>
    public static class HPCultureInfo
    {
        /// <summary>
        /// The two leeter ISO language name
        /// </summary>
        private static string twoLetterISOLanguageName = null;

        /// <summary>
        /// Having only three letter windows language name
        /// </summary>
        private static string threeLetterWindowsLanguageName = System.Globalization.CultureInfo.CurrentUICulture.ThreeLetterWindowsLanguageName;

        /// <summary>
        /// The two letter ISO country
        /// </summary>
        private static string twoLetterISOCountry;

        /// <summary>
        /// The three letter ISO country
        /// </summary>
        private static string threeLetterISOCountry;

        /// <summary>
        /// The application data folder
        /// </summary>
        private static string AppDataFolder = null;

        /// <summary>
        /// The dynamic content language culture
        /// </summary>
        private static  string dynamicContentLanguage;

        /// <summary>
        /// The dynamic content country culture
        /// </summary>
        private static  string dynamicContentCountry;
        /// <summary>
        /// The HP Advisor Path
        /// </summary>
        private static string advisorPath;

        /// <summary>
        /// The advisor root folder
        /// </summary>
        private static string advisorRootFolder = null;

        /// <summary>
        /// The content root
        /// </summary>
        private static string contentRoot;

        /// <summary>
        /// The advisor app data path
        /// </summary>
        private static string advisorAppDataPath;

        /// <summary>
        /// The dynamic content path
        /// </summary>
        private static string dynamicContentFolder = null;

        /// <summary>
        /// Geos the data.
        /// </summary>
        private static StringBuilder geoData = new StringBuilder(100);

        /// <summary>
        /// HPD
        /// </summary>
        private static readonly string HPD = "HPD";

        /// <summary>
        /// MCD
        /// </summary>
        private static readonly string MCD = "MCD";

        /// <summary>
        /// CPC
        /// </summary>
        private static readonly string CPC = "CPC";

        /// <summary>
        /// CNB
        /// </summary>
        private static readonly string CNB = "CNB";

        /// <summary>
        /// BPC
        /// </summary>
        private static readonly string BPC = "BPC";

        /// <summary>
        /// BNB
        /// </summary>
        private static readonly string BNB = "BNB";

        /// <summary>
        /// The spanish culture
        /// </summary>
        private static readonly string ES = "es";

        /// <summary>
        /// The english culture
        /// </summary>
        private static readonly string EN = "en";

        /// <summary>
        /// The worldwide culture
        /// </summary>
        private static readonly string XX = "XX";

        /// <summary>
        /// The chinese culture
        /// </summary>
        private static readonly string ZH = "zh";

        /// <summary>
        /// CHS
        /// </summary>
        private static readonly string CHS = "CHS";

        /// <summary>
        /// CHT
        /// </summary>
        private static readonly string CHT = "CHT";

        /// <summary>
        /// To Represent the Culure of China
        /// </summary>
        private static readonly string CN = "CN";

        /// <summary>
        /// Hong Kong culture
        /// </summary>
        private static readonly string HK = "HK";

        /// <summary>
        /// Taiwan culture
        /// </summary>
        private static readonly string TW = "TW";

        /// <summary>
        /// WW
        /// </summary>
        private static readonly string WW = "_WW";

        /// <summary>
        /// CONTENT_SEED
        /// </summary>
        private static readonly string CONTENT_SEED = "\\LangRes_";

        /// <summary>
        /// The locale key
        /// </summary>
        private static readonly string SYSPROP_LOC = @"SOFTWARE\MellaDor\System Properties";

        /// <summary>
        /// The locale key
        /// </summary>
        private static readonly string PLATFORM_KEY = "platform";

        /// <summary>
        /// The debug key
        /// </summary>
        private static readonly string DEBUGLANG_KEY = "DEBUGLANG"; 

        /// <summary>
        /// Debug country
        /// </summary>
        private static readonly string DEBUGCC_KEY = "PREVIEWCC";

        /// <summary>
        /// The langres directory
        /// </summary>
        private static readonly string LANGRES_DIR = "LangRes";

        /// <summary>
        /// The content default root
        /// </summary>
        private static readonly string CONTENT_DEFAULT_ROOT = @"%ProgramData%\MellaDor\HP Advisor\BaseContent\LangRes";

        /// <summary>
        /// Advisor deployment path and this path contains content
        /// </summary>
        private static readonly string ADVISORDEPLOYPATH = @"%ProgramFiles%\MellaDor\HP Advisor";

        /// <summary>
        /// The advisor sub path
        /// </summary>
        private static readonly string ADVISORSUBPATH = @"MellaDor\DorreVan";
        
        /// <summary>
        /// The Data file path
        /// </summary>
        private static readonly string ADVISORPROGRAMDATAROOT = @"%ProgramData%\MellaDor\HP Advisor\LangRes";

        /// <summary>
        /// Gets the Two Letter iso Language Culture Name.
        /// </summary>
        public static string TwoLetterISOLanguageName
        {
            get
            {
                twoLetterISOLanguageName = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                Logging.Log.Debug("TwoLetterISOLanguageName returns " + twoLetterISOLanguageName);
                return twoLetterISOLanguageName;
            }
        }

        /// <summary>
        /// Gets the Three Letter Windows Language Name.
        /// </summary>
        public static string ThreeLetterWindowsLanguageName
        {
            get
            {
                return threeLetterWindowsLanguageName;
            }
        }

        /// <summary>
        /// Gets the Two letter ISO Country.
        /// </summary>
        public static string TwoLetterISOCountry
        {
            get
            {
                if (twoLetterISOCountry == null)
                {
                    int id = CInteropServices.GetUserGeoID(CInteropServices.SYSGEOCLASS.GEOCLASS_NATION);
                    CInteropServices.GetGeoInfo(id, CInteropServices.SYSGEOTYPE.GEO_ISO2, geoData, geoData.Capacity, System.Globalization.CultureInfo.CurrentUICulture.LCID);
                    twoLetterISOCountry = geoData.ToString();
                }
                Logging.Log.Debug("twoLetterISOCountry returns " + twoLetterISOCountry);
                return twoLetterISOCountry;
            }
        }

        /// <summary>
        /// Gets the Three letter ISO Country.
        /// </summary>
        public static string ThreeLetterISOCountry
        {
            get
            {
                if (threeLetterISOCountry == null)
                {
                    int id = CInteropServices.GetUserGeoID(CInteropServices.SYSGEOCLASS.GEOCLASS_NATION);
                    CInteropServices.GetGeoInfo(id, CInteropServices.SYSGEOTYPE.GEO_ISO3, geoData, geoData.Capacity, System.Globalization.CultureInfo.CurrentUICulture.LCID);
                    threeLetterISOCountry = geoData.ToString();
                }
                return threeLetterISOCountry;
            }
        }

        /// <summary>
        /// Gets the dynamic content application data folder.
        /// </summary>
        public static string appDataFolder
        {
            get
            {
                if (string.IsNullOrEmpty(AppDataFolder))
                {
                    ResolveAppDataFolder();
                }
                return AppDataFolder;
            }
        }

        /// <summary>
        /// Resolve applicatio data folder
        /// </summary>
        private static void ResolveAppDataFolder()
        {
            if (string.IsNullOrEmpty(advisorAppDataPath))
            {
                // Default to the roaming application data folder
                advisorAppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ADVISORSUBPATH);
            }
            AppDataFolder = advisorAppDataPath;
        }

        /// <summary>
        /// Gets the Advisor Root Folder.
        /// </summary>
        public static string AdvisorRootFolder
        {
            get
            {
                if (string.IsNullOrEmpty(advisorRootFolder))
                {
                    ResolveAdvisorRootFolder();
                }
                return advisorRootFolder;
            }
        }

        /// <summary>
        /// Resolve  Advisor Root Folder.
        /// </summary>
        private static void ResolveAdvisorRootFolder()
        {
            advisorRootFolder =  GetAdvisorPath();
        }

        /// <summary>
        /// Gets the dynamic content folder.
        /// </summary>
        public static string DynamicContentFolder
        {
            get
            {
                if (string.IsNullOrEmpty(dynamicContentFolder))
                {
                    ResolveDynamicContentFolder();
                    Logging.Log.Info("Selected dynamic content folder: " + dynamicContentFolder);
                }
                return dynamicContentFolder;
            }
        }

        /// <summary>
        /// Dynamics the content lang culture.
        /// </summary>
        public static string DynamicContentLang
        {
            get
            {
                if (dynamicContentLanguage == null)
                {
                    ResolveDynamicContentFolder();
                    Logging.Log.Info("Selected dynamic content lang: " + dynamicContentLanguage);
                }
                return dynamicContentLanguage;
            }
        }

        /// <summary>
        /// Dynamics the content country culture.
        /// </summary>
        public static string DynamicContentCountry
        {
            get
            {
                if (dynamicContentCountry == null)
                {
                    ResolveDynamicContentFolder();
                    Logging.Log.Info("Selected dynamic content country: " + dynamicContentCountry);
                }
                return dynamicContentCountry;
            }
        }

        /// <summary>
        /// Gets the name of the platform.
        /// </summary>
        private static string GetPlatformName()
        {
            try
            {
                Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.Registry.LocalMachine;
                localMachine = localMachine.OpenSubKey(SYSPROP_LOC);
                if (localMachine == null)
                {
                    return CPC;
                }
                object platform = localMachine.GetValue(PLATFORM_KEY);
                localMachine.Close();
                if (platform == null)
                {
                    return CPC;
                }
                string platformName = platform.ToString().Trim().ToLower();
                if (string.IsNullOrEmpty(platformName))
                {
                    return CPC;
                }
                else
                {
                    return platformName;
                }
            }
            catch
            {
                return CPC;
            }
        }

        /// <summary>
        /// Gets the advisor path.
        /// </summary>
        private static string GetAdvisorPath()
        {
            if (!string.IsNullOrEmpty(advisorPath))
            {
                return advisorPath;
            }
            if (Directory.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location)))
            {
                return Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
            }
            return Environment.ExpandEnvironmentVariables(ADVISORDEPLOYPATH);
        }

        /// <summary>
        /// Gets the content root.
        /// </summary>
        private static string GetContentRoot()
        {
            if (!string.IsNullOrEmpty(contentRoot))
            {
                return contentRoot;
            }
            contentRoot = Path.Combine(GetAdvisorPath(), LANGRES_DIR);
            // DorreVan install path is not there use the content root
            if (!Directory.Exists(contentRoot))
            {
                contentRoot = Environment.ExpandEnvironmentVariables(CONTENT_DEFAULT_ROOT);
            }
            return contentRoot;
        }


        /// <summary>
        /// Gets the dock root.
        /// </summary>
        /// <returns></returns>
        public static string GetDockRoot()
        {
            return Environment.ExpandEnvironmentVariables(ADVISORPROGRAMDATAROOT);
        }

        /// <summary>
        /// Resolves the dynamic content path depending on the culture.
        /// </summary>
        private static void ResolveDynamicContentFolder()
        {
            dynamicContentFolder = null;

            string twoLetterISOCurrentCulture = TwoLetterISOLanguageName;
            string threeLetterWindowsCurrentCulture = ThreeLetterWindowsLanguageName;
            string twoLetterISOCurrentCountry = TwoLetterISOCountry;
            string xLangResThreeLettersWin = threeLetterWindowsCurrentCulture + "_" + twoLetterISOCurrentCountry;
            string xLangRestwoLetterISO = twoLetterISOCurrentCulture + "_" + twoLetterISOCurrentCountry;
            ///<summary>
            /// Resolution order for languages are as per follows
            /// 1. [primary-language]_[primaryCountry]
            /// 2. [primary-language]_XX
            /// 3. [fallbackLanguage]_[primaryCountry]
            /// 4. [fallbackLanguage]_XX
            /// 5. en_XX
            /// 6. HP Advisor body folder
            ///</summary>

            try
            {
                string platform = GetPlatformName();
                if (!string.IsNullOrEmpty(platform))
                {
                    string contentRoot = GetContentRoot();
                    if (platform.Equals(HPD.ToLower()) || platform.Equals(CPC.ToLower()))
                    {
                        contentRoot = contentRoot + CONTENT_SEED + CPC;
                    }
                    else if (platform.Equals(MCD.ToLower()) || platform.Equals(CNB.ToLower()))
                    {
                        contentRoot = contentRoot + CONTENT_SEED + CNB;
                    }
                    else if (platform.Equals(BNB.ToLower()))
                    {
                        contentRoot = contentRoot + CONTENT_SEED + BNB;
                    }
                    else if (platform.Equals(BPC.ToLower()))
                    {
                        contentRoot = contentRoot + CONTENT_SEED + BPC;
                    }
                    else
                    {
                        contentRoot = contentRoot + CONTENT_SEED + CPC;
                    }

                    //If Root exists
                    if (Directory.Exists(contentRoot))
                    {
                        //Directory exists with threeLetterWindows_countrycode
                        if (Directory.Exists(Path.Combine(contentRoot, xLangResThreeLettersWin.ToLower())))
                        {
                            dynamicContentFolder = Path.Combine(contentRoot, xLangResThreeLettersWin);
                            dynamicContentLanguage = threeLetterWindowsCurrentCulture;
                            dynamicContentCountry = twoLetterISOCurrentCountry;
                        }
                        //Fallback to threeLetterWindows_WW
                        else if (Directory.Exists(Path.Combine(contentRoot, (threeLetterWindowsCurrentCulture + "_" + XX).ToLower())))
                        {
                            dynamicContentFolder = Path.Combine(contentRoot, threeLetterWindowsCurrentCulture + "_" + XX);
                            dynamicContentLanguage = threeLetterWindowsCurrentCulture;
                            dynamicContentCountry = XX;
                        }
                        //Fallback to LangRes _ Deafult language + "_" + Default country
                        else if (Directory.Exists(Path.Combine(contentRoot, xLangRestwoLetterISO.ToLower())))
                        {
                            dynamicContentFolder = Path.Combine(contentRoot, xLangRestwoLetterISO);
                            dynamicContentLanguage = twoLetterISOCurrentCulture;
                            dynamicContentCountry = twoLetterISOCurrentCountry;
                        }
                        // Not adding twoLetterISO_countrycode for "en" and "es"
                        // SUO-5726: spanish language Support
                        // Three letter languages are mapped to two letters languges, which does not exists, 
                        else if ((twoLetterISOCurrentCulture.ToLower().Equals(ES) || twoLetterISOCurrentCulture.ToLower().Equals(EN))
                            && Directory.Exists(Path.Combine(contentRoot, twoLetterISOCurrentCulture.ToLower())))
                        {
                            dynamicContentFolder = Path.Combine(contentRoot, twoLetterISOCurrentCulture);
                            dynamicContentLanguage = twoLetterISOCurrentCulture;
                            dynamicContentCountry = "";
                        }
                        //Directory does not exist for the country in which user is
                        //Fallback to twoLetterISO_WW
                        else if (Directory.Exists(Path.Combine(contentRoot, (twoLetterISOCurrentCulture + "_" + XX).ToLower())))
                        {
                            dynamicContentFolder = Path.Combine(contentRoot, twoLetterISOCurrentCulture + "_" + XX);
                            dynamicContentLanguage = twoLetterISOCurrentCulture;
                            dynamicContentCountry = XX;
                        }
                        //Fallback to english_WW
                        else if (Directory.Exists(Path.Combine(contentRoot, (EN + "_" + XX).ToLower())))
                        {
                            dynamicContentFolder = Path.Combine(contentRoot, EN + "_" + XX);
                            dynamicContentLanguage = EN;
                            dynamicContentCountry = XX;
                        }
                        //Fallback to DorreVan Install path
                        else if (Directory.Exists(GetAdvisorPath()))
                        {
                            dynamicContentFolder = GetAdvisorPath();
                            dynamicContentLanguage = "";
                            dynamicContentCountry = "";
                        }
                        else
                        {
                            throw new ApplicationException("Default content in Advisor Path cannot be found");
                        }

                        //Exception for China and taiwan
                        if (string.Equals(twoLetterISOCurrentCulture, ZH, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Kept for when the Chinese folder chosen below is not there
                            string checkedFolder = dynamicContentFolder;
                            string checkedLanguage = dynamicContentLanguage;
                            string checkedCountry = dynamicContentCountry;
                            dynamicContentLanguage = ZH;
                            dynamicContentCountry = twoLetterISOCurrentCountry;
                            // for Chinese the language needs to be based on the way windows is running and the country should be based on setting
                            //like windows CHS -> zh , windows CHT ->zh-TW,
                            //like PC CHS -> zh_CN or zh_HK or zh_TW
                            //like PC CHT -> zh_HK or zh_TW
                            if (CultureInfo.CurrentUICulture.Parent.ThreeLetterWindowsLanguageName == CHS)
                            {                              
                                if (string.Equals(twoLetterISOCurrentCountry, CN, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    dynamicContentFolder = Path.Combine(contentRoot, xLangRestwoLetterISO);
                                }
                                else //if country is hongkong or taiwan
                                {
                                    dynamicContentFolder = Path.Combine(contentRoot, ZH + "_" + XX);
                                }
                            }
                            else if (CultureInfo.CurrentUICulture.Parent.ThreeLetterWindowsLanguageName == CHT)
                            {
                                if (string.Equals(twoLetterISOCurrentCountry, HK, StringComparison.InvariantCultureIgnoreCase)
                                    || string.Equals(twoLetterISOCurrentCountry, TW, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    dynamicContentFolder = Path.Combine(contentRoot, xLangRestwoLetterISO);
                                }
                                else // if country is china
                                {
                                    dynamicContentFolder = Path.Combine(contentRoot, ZH + "_" + HK);
                                }
                            }
                            if (!Directory.Exists(dynamicContentFolder))
                            {
                                dynamicContentFolder = checkedFolder;
                                dynamicContentLanguage = checkedLanguage;
                                dynamicContentCountry = checkedCountry;
                            }
                        }
                    }
                    //Content Root does not exist
                    else if (Directory.Exists(GetAdvisorPath()))
                    {
                        dynamicContentFolder = GetAdvisorPath();
                        dynamicContentLanguage = "";
                        dynamicContentCountry = "";
                    }
                    //Neither content root and Advisor path exists
                    else
                    {
                        throw new ArgumentException(contentRoot + " does not exists and Default content in Advisor Path cannot be found");
                    }
                }
                //Platform's information not present in HKLM
                else
                {
                    throw new ArgumentException("Platform not present in registry path" + SYSPROP_LOC);
                }
            }
            catch (Exception)
            {
                dynamicContentFolder = null;
                dynamicContentLanguage = null;
                dynamicContentCountry = null;
            }
        }

        /// <summary>
        /// Worlds the wide.
        /// </summary>
        public static string WorldWide
        {
            get
            {
                return XX;
            }
        }
    }
}
