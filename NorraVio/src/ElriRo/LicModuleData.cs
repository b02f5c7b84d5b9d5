/*
 * Persistable, signable record of one license module: module ID, license info, custom properties,
 * product key, test flag, node-locked system ID and signature. SetLicModuleData and
 * GetLicModuleData copy between this record and the runtime MLicModuleData. GetDataToSign
 * concatenates the signed fields of the nested ModuleIDData, CustomPropertyData and LicInfoData
 * objects in a fixed order. The constructor creates the nested objects so file parsing can fill
 * them in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZenlaVan;

namespace NorraVio.ElriRo
{
    //- This object contains information about a license: module ID, number of
    //- users allowed for concurrent module use, module availability dates.
    class LicModuleData : ISaxReferenceSignable
    {
        public ModuleIDData ModuleIDData {get; set;}

        public LicInfoData LicInfoData { get; set; }

        public uint ProductKeyType { get; set; }
        public string ProductKey { get; set; }

        public bool TestKey { get; set; } // if uses test, non-production, key

        public string SystemID { get; set; } // node locked SystemID

        public uint FileVersion { get; set; }

        byte[] m_signature;
        public byte[] Signature 
        {
            get { return m_signature; }
            set { m_signature = value; }
        }

        /// <summary>
        /// Entries are signed in list order, so the list must keep the order the properties had
        /// when the signature was made.
        /// </summary>
        public List<CustomPropertyData> m_custom_properties;

        public LicModuleData()
        {
            m_custom_properties = new List<CustomPropertyData>();
            ProductKeyType = 0;
            ModuleIDData = new ModuleIDData();
            LicInfoData = new LicInfoData();
            TestKey = false;
            FileVersion = 0;
        }

        // copy LicModuleData to saved fields
        public void SetLicModuleData(NorraVio.MLicModuleData i_lic_module_data)
        {
            ModuleIDData.SetModuleID(i_lic_module_data.MModuleID);
            LicInfoData.SetLicenseInfo(i_lic_module_data.LicInfo);

            // Properties are appended, not replaced, so calling this on a record that already has
            // entries keeps the old ones alongside the new.
            foreach (KeyValuePair<string, string> item in i_lic_module_data.m_custom_properties)
            {
                CustomPropertyData cp = new CustomPropertyData();
                cp.Name = item.Key;
                cp.Value = item.Value;
                m_custom_properties.Add(cp);
            }
            ProductKeyType = (uint)i_lic_module_data.LicenseProductKeyData.ProductKeyType;
            // ProductKey is copied only for a non-zero key type; with type 0 it keeps whatever it
            // held, and the same zero test gates it in GetLicModuleData and GetDataToSign.
            if (ProductKeyType != 0)
            {
                ProductKey = i_lic_module_data.LicenseProductKeyData.KeyString;
            }
            TestKey = i_lic_module_data.TestKey;
            SystemID = i_lic_module_data.SystemID;

            // A null or empty source signature leaves m_signature unchanged; otherwise the bytes
            // go into a fresh array, so later changes to the source array don't reach this record.
            if (i_lic_module_data.LicGenSignature != null && i_lic_module_data.LicGenSignature.Length > 0)
            {
                m_signature = new byte[i_lic_module_data.LicGenSignature.Length];
                Array.Copy(i_lic_module_data.LicGenSignature, m_signature, i_lic_module_data.LicGenSignature.Length);
            }
        }

        // copy saved fields to LicenseInfo object
        public void GetLicModuleData(NorraVio.MLicModuleData o_lic_module_data)
        {
            // Clearing first makes the target end up with exactly this record's properties.
            o_lic_module_data.m_custom_properties.Clear();

            ModuleID id = new ModuleID();
            ModuleIDData.GetModuleID(id);
            o_lic_module_data.MModuleID = id;
            LicenseInfoBase li = new LicenseInfoBase();
            LicInfoData.GetLicenseInfo(li);
            o_lic_module_data.LicInfo = li;


            foreach (CustomPropertyData cp in m_custom_properties)
            {
                o_lic_module_data.SetCustomPropertiesValue(cp.Name, cp.Value);
            }
            if (ProductKeyType != 0)
            {
                o_lic_module_data.SetProductKeyData((LicProductKeyData.EProductKeyType)ProductKeyType, ProductKey);
            }
            o_lic_module_data.TestKey = TestKey;
            o_lic_module_data.SystemID = SystemID;
            o_lic_module_data.SetLicGenSignature(Signature);
        }

        /// <summary>
        /// Signed order: module ID, each custom property, license info, then key type and key when
        /// the type is non-zero, then SystemID when non-empty; TestKey, FileVersion and Signature
        /// are not written.
        /// </summary>
        public void GetDataToSign(System.IO.BinaryWriter o_writer)
        {
            ModuleIDData.GetDataToSign(o_writer);
            foreach (CustomPropertyData prop in m_custom_properties)
            {
                prop.GetDataToSign(o_writer);
            }
            LicInfoData.GetDataToSign(o_writer);
            if (ProductKeyType != 0)
            {
                o_writer.Write(ProductKeyType);
                o_writer.Write(ProductKey);
            }
            if (SystemID != null && SystemID.Length > 0)
            {
                o_writer.Write(SystemID);
            }
        }

        protected void _ClearCustomProperties()
        {
            m_custom_properties.Clear();
        }
    }
}
