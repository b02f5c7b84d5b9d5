using System;
using System.Collections.Generic;

namespace NorraVio
{
    /// <summary>
    /// The license information of a record: type, start date, period, users; packed into 64 bits
    /// for its signature, in this library's own layout, from the lowest bit up: type extension (10
    /// bits), version (4), type (4), day (5), month (4), year (12), period (16) and max users (8).
    /// </summary>
    public class LicenseInfoBase
    {
        public ushort TypeEx { get; set; }
        public ushort Version { get; set; }
        public ushort Type { get; set; }
        public ushort Day { get; set; }
        public ushort Month { get; set; }
        public ushort Year { get; set; }
        public ushort Period { get; set; }
        public ushort MaxUsers { get; set; }
    }

    public class LicenseInfo : LicenseInfoBase
    {
        public ulong ToUInt64()
        {
            return (ulong)(TypeEx & 0x3FF) | (ulong)(Version & 0xF) << 10 | (ulong)(Type & 0xF) << 14 | (ulong)(Day & 0x1F) << 18
                | (ulong)(Month & 0xF) << 23 | (ulong)(Year & 0xFFF) << 27 | (ulong)Period << 39 | (ulong)(MaxUsers & 0xFF) << 55;
        }
    }

    public class LicProductKeyData
    {
        public enum EProductKeyType
        {
            None = 0,
            ProductKey = 1
        }

        public EProductKeyType ProductKeyType { get; set; }
        public string KeyString { get; set; }
    }

    /// <summary>
    /// A license of a module as a key file records it, in this library's own form.
    /// </summary>
    public class MLicModuleData
    {
        public MLicModuleData()
        {
            LicInfo = new LicenseInfoBase();
            LicenseProductKeyData = new LicProductKeyData();
        }

        public ModuleID MModuleID { get; set; }
        public LicenseInfoBase LicInfo { get; set; }
        public Dictionary<string, string> m_custom_properties = new Dictionary<string, string>();
        public LicProductKeyData LicenseProductKeyData { get; private set; }
        public bool TestKey { get; set; }
        public string SystemID { get; set; }
        public byte[] LicGenSignature { get; private set; }

        public void SetCustomPropertiesValue(string i_name, string i_value)
        {
            m_custom_properties[i_name] = i_value;
        }

        public void SetProductKeyData(LicProductKeyData.EProductKeyType i_type, string i_key)
        {
            LicenseProductKeyData.ProductKeyType = i_type;
            LicenseProductKeyData.KeyString = i_key;
        }

        public void SetLicGenSignature(byte[] i_signature)
        {
            LicGenSignature = i_signature;
        }
    }
}
