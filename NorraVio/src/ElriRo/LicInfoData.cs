/*
 * Stores a license's info fields (type, version, date, period, user limit) as 32-bit values for
 * file persistence and converts them to and from a LicenseInfoBase, whose fields receive 16-bit
 * casts. LicInfoSaxHelper fills the fields one tag at a time while a file is parsed.
 * GetLicenseInfo then hands them to the API object, and GetDataToSign adds their packed form to a
 * license signature.
 */
using System;
using System.Linq;
using System.IO;
using ZenlaVan;

namespace NorraVio.ElriRo
{
    internal class LicInfoData : ISaxReference
    {
        public uint TypeEx { get; set; }
        public uint Version { get; set; }
        public uint Type { get; set; }
        public uint Day { get; set; }
        public uint Month { get; set; }
        public uint Year { get; set; }
        public uint Period { get; set; }        // used in time-limited licensing scenario only
        public uint MaxUsers { get; set; }      // used in node-locked licensing scenario only; maximum number of users for fixed period license

        /// <summary>
        /// Every field starts at zero, so a tag missing from the file leaves its field at zero.
        /// </summary>
        public LicInfoData()
        {
            TypeEx = 0;
            Version = 0;
            Type = 0;
            Day = 0;
            Month = 0;
            Year = 0;
            Period = 0;
            MaxUsers = 0;
        }

        // copy license info from LicenseInfo object to saved fields
        public void SetLicenseInfo(LicenseInfoBase i_license_info)
        {
            TypeEx = i_license_info.TypeEx;
            Version = i_license_info.Version;
            Type = i_license_info.Type;
            Day = i_license_info.Day;
            Month = i_license_info.Month;
            Year = i_license_info.Year;
            Period = i_license_info.Period;
            MaxUsers = i_license_info.MaxUsers;
        }

        // copy saved fields to LicenseInfo object
        public void GetLicenseInfo(LicenseInfoBase o_license_info)
        {
            // Each cast keeps only the low 16 bits, so a stored 70000 arrives as 4464 (70000 -
            // 65536); values above 65535 do not survive the conversion.
            o_license_info.TypeEx = (ushort)TypeEx;
            o_license_info.Version = (ushort)Version;
            o_license_info.Type = (ushort)Type;
            o_license_info.Day = (ushort)Day;
            o_license_info.Month = (ushort)Month;
            o_license_info.Year = (ushort)Year;
            o_license_info.Period = (ushort)Period;
            o_license_info.MaxUsers = (ushort)MaxUsers;
        }

        public void GetDataToSign(System.IO.BinaryWriter o_writer)
        {
            // The signed bytes come from the 64-bit value ToUInt64 packs after the 16-bit casts in
            // GetLicenseInfo, not from the raw stored fields, so only the low 16 bits of each
            // field are covered; BinaryWriter writes the value as 8 bytes.
            LicenseInfo li = new LicenseInfo();
            this.GetLicenseInfo(li);
            o_writer.Write(li.ToUInt64());
        }
    }

    /// <summary>
    /// Binds a LicInfoData to the SAX reader: the base keeps it as mp_object, and HandleTag writes
    /// each recognised child tag into it.
    /// </summary>
    internal class LicInfoSaxHelper : MSaxPersistHelper<LicInfoData>
    {
        public LicInfoSaxHelper(LicInfoData i_data)
            : base(i_data)
        {
        }

        public override bool HandleTag(String i_tag, MSaxReader i_reader)
        {
            // One uint buffer serves every tag; names match exactly and case-sensitively, a
            // repeated tag overwrites the earlier value, and unknown tags return false so the
            // reader can handle them elsewhere.
            uint data = 0;
            if (i_tag == "TypeEx")
            {
                i_reader.ReadValue(ref data);
                this.mp_object.TypeEx = data;
                return true;
            }
            else if (i_tag == "Version")
            {
                i_reader.ReadValue(ref data);
                this.mp_object.Version = data;
                return true;
            }
            else if (i_tag == "Type")
            {
                i_reader.ReadValue(ref data);
                this.mp_object.Type = data;
                return true;
            }
            else if (i_tag == "Day")
            {
                i_reader.ReadValue(ref data);
                this.mp_object.Day = data;
                return true;
            }
            else if (i_tag == "Month")
            {
                i_reader.ReadValue(ref data);
                this.mp_object.Month = data;
                return true;
            }
            else if (i_tag == "Year")
            {
                i_reader.ReadValue(ref data);
                this.mp_object.Year = data;
                return true;
            }
            else if (i_tag == "Period")
            {
                i_reader.ReadValue(ref data);
                this.mp_object.Period = data;
                return true;
            }
            else if (i_tag == "MaxUsers")
            {
                i_reader.ReadValue(ref data);
                this.mp_object.MaxUsers = data;
                return true;
            }
            return false;
        }
    }
}
