/*
 * Declares two msi.dll imports and helpers for Win32 error codes and HRESULTs.
 * MsiGetProductInfoWrapper parses the product code as a GUID and passes it in braced form. It
 * enlarges its buffer and retries until the value fits, and it throws Win32Exception on any other
 * result.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bootstrapper
{
    public static class WinApi
    {
        #region Constants

        private const int FACILITY_WIN32 = 7;

        public const int ERROR_SUCCESS = 0x00000000;
        public const int ERROR_MORE_DATA = 0x000000EA;
        public const int ERROR_NO_MORE_ITEMS = 0x00000103;
        public const int ERROR_CANCELLED = 0x000004C7;
        public const int ERROR_INSTALL_USEREXIT = 1602;
        public const int ERROR_INSTALL_FAILURE = 1603;
        public const int ERROR_PRODUCT_UNINSTALLED = 1614;
        public const int ERROR_PRODUCT_VERSION = 1638;
        public const int ERROR_SUCCESS_REBOOT_INITIATED = 1641;
        public const int ERROR_SUCCESS_REBOOT_REQUIRED = 3010;

        public const string INSTALLPROPERTY_VERSIONSTRING = "VersionString";

        #endregion

        #region P/Invoke

        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        public static extern Int32 MsiEnumRelatedProducts(String strUpgradeCode, Int32 reserved, Int32 iIndex,
            System.Text.StringBuilder sbProductCode);
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        public static extern int MsiGetProductInfo(string product, string property, [Out] StringBuilder valueBuf, ref int len);

        #endregion

        #region Methods

        /// <summary>Converts a Win32 error code to an HRESULT.</summary>
        public static int HRESULT_FROM_WIN32(int errorCode)
        {
            // Zero and negative codes pass through unchanged, so success stays 0 and an existing
            // HRESULT is not wrapped again.
            if (0 >= errorCode)
                return errorCode;

            // Keeps the low 16 bits, puts facility 7 in bits 16 and up, and sets the sign bit; for
            // example, 1603 (0x643) becomes 0x80070643.
            return ((errorCode & 0xFFFF) | (FACILITY_WIN32 << 16) | -2147483648);
        }

        /// <summary>Determines if an HRESULT indicates success.</summary>
        public static bool SUCCEEDED(int hResult)
        {
            // Any non-negative value counts as success, including warning codes above zero.
            return (hResult >= ERROR_SUCCESS);
        }

        public static string MsiGetProductInfoWrapper(string productCode, string propertyName)
        {
            StringBuilder sb = new StringBuilder(32);
            int length;

            while (true)
            {
                // length works both ways: it passes in the buffer capacity and comes back as the
                // characters written or needed.
                length = sb.Capacity;

                // Guid.Parse throws FormatException on a malformed code, and the "B" format adds
                // the braces.
                Guid productGuid = Guid.Parse(productCode);
                int ret = MsiGetProductInfo(productGuid.ToString("B"), propertyName, sb, ref length);

                if (ret == ERROR_SUCCESS)
                {
                    // Cuts the builder to the returned character count.
                    sb.Length = length;
                    return sb.ToString();
                }
                else if (ret == ERROR_MORE_DATA)
                {
                    // On ERROR_MORE_DATA, length excludes the terminating null, so the added 1
                    // leaves room for it.
                    sb.Capacity = length + 1;
                    continue;
                }
                else
                    throw new Win32Exception(ret);
            }
        }

        #endregion
    }
}
