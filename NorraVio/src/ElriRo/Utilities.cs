/*
 * Shared helpers for license data files: building and verifying the byte blob a signature covers,
 * routing a license module's child tags during SAX parsing, and parsing a whole file.
 * GetSignDataBlob runs an ISignable's GetDataToSign into memory, and CheckSignature passes that
 * blob to the crypto manager. HandleLicModuleDataTag hands nested elements to per-element helpers
 * so they fill the LicModuleData's existing objects in place.
 */
using System;
using System.IO;
using ZenlaVan;

namespace NorraVio.ElriRo
{
    // utility functions for license files classes
    internal static class Utilities
    {
        public static void GetSignDataBlob(ref byte[] o_blob, ISignable i_signable)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            i_signable.GetDataToSign(bw);

            // GetBuffer returns the stream's whole internal array, which can be longer than the
            // written data, so only Length bytes are copied; when nothing was written the result
            // is null, not an empty array.
            long memSizeLength = ms.Length;

            if (memSizeLength > 0)
            {
                o_blob = new byte[memSizeLength];
                Array.Copy(ms.GetBuffer(), o_blob, memSizeLength);
            }
            else
            {
                o_blob = null;
            }
            // Closing the writer also closes the MemoryStream; the blob has already been copied
            // out.
            bw.Close();
        }

        public static bool CheckSignature(ISignable i_signable, MCryptoManager i_crypto_manager, byte[] i_signature)
        {
            byte[] blob = null;
            GetSignDataBlob(ref blob, i_signable);
            return i_crypto_manager.VerifySignature(blob, (uint)blob.Length, i_signature);
        }

        public static bool HandleLicModuleDataTag(string i_tag, MSaxReader i_reader, LicModuleData i_lic_module_data)
        {
            if (i_tag == "ModuleID")
            {
                // The helper writes into the module's existing ModuleIDData rather than a new
                // object.
                ModuleIDSaxHelper m_id_helper = new ModuleIDSaxHelper(i_lic_module_data.ModuleIDData);
                i_reader.PushCurrentTagHandlerHelper(m_id_helper);
                return true;
            }
            else if (i_tag == "CustomProperties")
            {
                // The container carries no data; returning true only marks it as handled.
                return true;
            }
            else if (i_tag == "LicenseCustomProperty" && i_reader.GetParentTag(1) == "CustomProperties")
            {
                // Each property joins the list as soon as its element starts, before its Name and
                // Value are read, so the list keeps document order, the order GetDataToSign signs
                // in. A LicenseCustomProperty outside CustomProperties returns false.
                CustomPropertyData cp = new CustomPropertyData();
                i_lic_module_data.m_custom_properties.Add(cp);
                CustomPropertySaxHelper m_helper = new CustomPropertySaxHelper(cp);
                i_reader.PushCurrentTagHandlerHelper(m_helper);
                return true;
            }
            else if (i_tag == "LicInfo")
            {
                LicInfoSaxHelper m_license_info_helper = new LicInfoSaxHelper(i_lic_module_data.LicInfoData);
                i_reader.PushCurrentTagHandlerHelper(m_license_info_helper);
                return true;
            }
            else if (i_tag == "ProductKeyType")
            {
                uint uiData = 0;
                i_reader.ReadValue(ref uiData);
                i_lic_module_data.ProductKeyType = uiData;
                return true;
            }
            else if (i_tag == "ProductKey")
            {
                String cData = null;
                i_reader.ReadValue(ref cData);
                i_lic_module_data.ProductKey = cData;
                return true;
            }
            else if (i_tag == "IsTestKey")
            {
                bool bData = false;
                i_reader.ReadValue(ref bData);
                i_lic_module_data.TestKey = bData;
                return true;
            }
            else if (i_tag == "SystemID")
            {
                String cData = null;
                i_reader.ReadValue(ref cData);
                i_lic_module_data.SystemID = cData;
                return true;
            }
            return false;
        }

        public static bool ReadFile(string i_file_name, ISaxPersist i_file_sax_persist)
        {
            if (!File.Exists(i_file_name))
            {
                return false;
            }
            // Any exception while parsing is reported only as false, and fields set before the
            // failure stay in i_file_sax_persist.
            try
            {
                MSaxReader reader = new MSaxReader();
                reader.Parse(i_file_name, i_file_sax_persist);
                return true; 
            }
            catch
            {
                return false;
            }
        }
    }
}
