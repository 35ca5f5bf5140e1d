/*
 * Decides whether the machine counts as a supported system by querying the OS version and product
 * type through interop. GetOS fills in the bitness ("64" or "32") and a three-digit edition code,
 * and returns false only when an exception occurs. IsVista calls it and also rejects the undefined
 * and unlicensed product types. Only IsVista is public, and it discards the bitness and code.
 */
using System;
using System.Runtime.InteropServices;
using IXVEVO.Framework.Interop;

namespace TotalCareSetup.Common.Utility
{
    public class OSUtil
    {

        /// <summary>
        /// Product type values compared against what GetProductInfo reports. PRODUCT_UNDEFINED is
        /// also the value left when no product type could be read.
        /// </summary>
        private const uint PRODUCT_HOME_BASIC = 0x00000002;
        private const uint PRODUCT_HOME_BASIC_N = 0x00000005;
        private const uint PRODUCT_HOME_PREMIUM = 0x00000003;
        private const uint PRODUCT_BUSINESS = 0x00000006;
        private const uint PRODUCT_BUSINESS_N = 0x00000010;
        private const uint PRODUCT_ULTIMATE = 0x00000001;
        private const uint PRODUCT_STARTER = 0x0000000B;
        private const uint PRODUCT_UNLICENCED = 0xABCDABCD;
        private const uint PRODUCT_UNDEFINED = 0x00000000;

        public static bool IsVista()
        {
            string OSBit = "";
            string osType = "";
            uint productType = 0;
            bool isVista = false;

            // Any exception from GetOS counts as not supported instead of propagating.
            try
            {
                isVista = GetOS(ref OSBit, ref osType, ref productType);
            }
            catch (Exception)
            {
                isVista = false;
            }
            // A successful query is still rejected for PRODUCT_UNLICENCED or PRODUCT_UNDEFINED.
            // Every other product type returns true, with no check of the major or minor version.
            if (isVista)
            {
                switch (productType)
                {
                    case PRODUCT_UNLICENCED:
                    case PRODUCT_UNDEFINED:
                        isVista = false;
                        break;
                    default:
                        isVista = true;
                        break;
                }
            }
            return isVista;
        }

        /// <summary>
        /// Get properties associated with the installed operating system
        /// </summary>
        /// <param name="OSBit">Output value which is set to 64 or 32 bit version of the current operating system</param>
        /// <param name="osType">Output value which represents the specific version of the operating system (e.g. Windows 7 Starter)</param>
        /// <param name="productType">output value which represents the current product type when checking the operating system type (e.g. Starter, Home Basic)</param>
        private static bool GetOS(ref string OSBit, ref string osType, ref uint productType)
        {
            bool bReturn = true;
            bool is64bit = true;
            System.OperatingSystem osVer = Environment.OSVersion;
            int iProductType = 0;
            // Reset first, so an exception before the assignment below leaves the caller with
            // PRODUCT_UNDEFINED.
            productType = PRODUCT_UNDEFINED;

            try
            {
                OSVERSIONINFOEX ver = new OSVERSIONINFOEX();

                // A 64-bit process needs no query. A 32-bit process asks IsWow64Process whether it
                // runs under WOW64 on a 64-bit system.
                if (IntPtr.Size == 8)
                    is64bit = true;
                else
                {
                    CInteropServices.IsWow64Process(CInteropServices.GetCurrentProcess(), ref is64bit);
                }

                // The structure size must be set before GetVersionEx is called. If GetVersionEx
                // fails, GetProductInfo is skipped, iProductType stays 0, and productType becomes
                // PRODUCT_UNDEFINED, which IsVista rejects.
                ver.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
                if (CInteropServices.GetVersionEx(ref ver))
                {
                    CInteropServices.GetProductInfo(ver.dwMajorVersion, ver.dwMinorVersion, 0, 0, ref iProductType);
                }

                productType = Convert.ToUInt32(iProductType);

                // Both branches map the same editions to the same codes except Starter, which gets
                // "016" only on 32-bit. A 64-bit Starter and any unlisted type leave osType as the
                // caller passed it.
                if (is64bit)
                {
                    OSBit = "64";

                    switch (productType)
                    {
                        case PRODUCT_STARTER:
                            break;
                        case PRODUCT_HOME_BASIC:
                        case PRODUCT_HOME_BASIC_N:
                            osType = "017";
                            break;
                        case PRODUCT_HOME_PREMIUM:
                            osType = "018";
                            break;
                        case PRODUCT_BUSINESS:
                        case PRODUCT_BUSINESS_N:
                            osType = "019";
                            break;
                        case PRODUCT_ULTIMATE:
                            osType = "020";
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    OSBit = "32";

                    switch (productType)
                    {
                        case PRODUCT_STARTER:
                            osType = "016";
                            break;
                        case PRODUCT_HOME_BASIC:
                        case PRODUCT_HOME_BASIC_N:
                            osType = "017";
                            break;
                        case PRODUCT_HOME_PREMIUM:
                            osType = "018";
                            break;
                        case PRODUCT_BUSINESS:
                        case PRODUCT_BUSINESS_N:
                            osType = "019";
                            break;
                        case PRODUCT_ULTIMATE:
                            osType = "020";
                            break;
                        default:
                            break;
                    }
                }
            }
            catch
            {
                // Failure is reported only through the false return. OSBit and osType may already
                // hold values set before the exception.
                bReturn = false;
            }

            return bReturn;
        }


    }


}
