/*
 * Reports the OS bitness and an edition code through ref parameters, using the same interop
 * queries and edition table as OSUtil.GetOS. Product types are compared as int, the product type
 * itself is not returned, and exceptions are logged through CommonLog before the method returns
 * false.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using IXVEVO.Framework.Interop;


namespace TotalCareSetup.Common.Utility
{
    public class PlatformUtils
    {
        
        /// <summary>
        /// Compared directly against the int filled in by GetProductInfo; the values match those in
        /// OSUtil.
        /// </summary>
        private const int PRODUCT_HOME_BASIC = 0x00000002;
        private const int PRODUCT_HOME_BASIC_N = 0x00000005;
        private const int PRODUCT_HOME_PREMIUM = 0x00000003;
        private const int PRODUCT_BUSINESS = 0x00000006;
        private const int PRODUCT_BUSINESS_N = 0x00000010;
        private const int PRODUCT_ULTIMATE = 0x00000001;
        private const int PRODUCT_STARTER = 0x0000000B;

        public static bool GetOS(ref string OSBit, ref string osType)
        {
            bool bReturn = true;
            bool is64bit = true;
            int iProductType = 0;

            try
            {
                OSVERSIONINFOEX ver = new OSVERSIONINFOEX();

                // is64bit stays true for a 64-bit process, while a 32-bit process lets
                // IsWow64Process decide.
                if (IntPtr.Size == 8)
                    is64bit = true;
                else
                {
                    CInteropServices.IsWow64Process(CInteropServices.GetCurrentProcess(), ref is64bit);
                }

                ver.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
                // When GetVersionEx fails, iProductType stays 0 and matches no case. osType is
                // then left unchanged while OSBit is still set.
                if (CInteropServices.GetVersionEx(ref ver))
                {
                    CInteropServices.GetProductInfo(ver.dwMajorVersion, ver.dwMinorVersion, 0, 0, ref iProductType);
                }
                
                if (is64bit)
                {
                    OSBit = "64";
                    // Starter sets no code on 64-bit but maps to "016" on 32-bit. Home Basic and
                    // its N variant share "017", and Business and its N variant share "019".
                    switch (iProductType)
                    {
                        case PlatformUtils.PRODUCT_STARTER:
                            break;
                        case PlatformUtils.PRODUCT_HOME_BASIC:
                        case PlatformUtils.PRODUCT_HOME_BASIC_N:
                            osType = "017";
                            break;
                        case PlatformUtils.PRODUCT_HOME_PREMIUM:
                            osType = "018";
                            break;
                        case PlatformUtils.PRODUCT_BUSINESS:
                        case PlatformUtils.PRODUCT_BUSINESS_N:
                            osType = "019";
                            break;
                        case PlatformUtils.PRODUCT_ULTIMATE:
                            osType = "020";
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    OSBit = "32";
                    switch (iProductType)
                    {
                        case PlatformUtils.PRODUCT_STARTER:
                            osType = "016";
                            break;
                        case PlatformUtils.PRODUCT_HOME_BASIC:
                        case PlatformUtils.PRODUCT_HOME_BASIC_N:
                            osType = "017";
                            break;
                        case PlatformUtils.PRODUCT_HOME_PREMIUM:
                            osType = "018";
                            break;
                        case PlatformUtils.PRODUCT_BUSINESS:
                        case PlatformUtils.PRODUCT_BUSINESS_N:
                            osType = "019";
                            break;
                        case PlatformUtils.PRODUCT_ULTIMATE:
                            osType = "020";
                            break;
                        default:
                            break;
                    }
                }
            }
            catch(Exception ex)
            {
                 // The caller sees only false; the exception detail goes to the log.
                 bReturn = false;
                CommonLog.AddLogRecord(ex, "Problem determining OS");
            }

            return bReturn;
        }
    }
}
