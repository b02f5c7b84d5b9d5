using System;
using System.Collections.Generic;

namespace NorraVio
{
    /// <summary>
    /// The license information of a record: type, start date, period, users; packed into 64 bits
    /// as it is signed and carried, from the lowest bits up: type extension, version, type, day,
    /// month, year (12 bits each but day and month, 5 and 4 bits), period (16) and max users (8).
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
            return (ulong)(TypeEx & 0x3FF) | (ulong)(Version & 0x3F) << 10 | (ulong)(Type & 0xF) << 16 | (ulong)(Day & 0x1F) << 20
                | (ulong)(Month & 0xF) << 25 | (ulong)(Year & 0xFFF) << 29 | (ulong)Period << 41 | (ulong)(MaxUsers & 0xFF) << 57;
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
    /// A license of a module as a key file records it.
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
