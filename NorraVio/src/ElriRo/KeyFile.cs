/*
 * Parses a signed license key file through an event-driven XML reader. LicKeyFile receives each
 * start tag and handles the root and the Licenses container itself. For each LicenseInfo it
 * creates a KeyFileRecord and pushes a KeyFileRecordSAXHelper, so that record's tags reach the
 * helper; every other tag goes to KeyFileHeader.HandleTag. After parsing, CheckHeaderSignature
 * verifies the header signature against the bytes from GetDataToSign, and GetLicenses converts
 * each record. LicKeyFileXML routes tags the same way but keeps each LicenseInfo as its raw XML
 * node.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZenlaVan;

namespace NorraVio.ElriRo
{
    /// <summary>
    /// Holds the file-level fields read from the header, and produces the exact byte sequence that
    /// the header signature covers.
    /// </summary>
    internal class KeyFileHeader : ISignable
    {
        public UInt32 Version { get; set; }
        public String SystemID { get; set; }

        public LicInfoData LicInfoData { get; set; }

        /// <summary>
        /// This is a plain field rather than an auto-property because HandleTag passes it by ref to
        /// SAXBlobHelper, and C# cannot pass a property by ref.
        /// </summary>
        byte[] m_signature;
        public byte[] Signature
        {
            get { return m_signature; }
            set { m_signature = value; }
        }

        byte[] m_signature_old;
        public byte[] SignatureOld
        {
            get { return m_signature_old; }
            set { m_signature_old = value; }
        }

        public bool TestKey { get; set; }

        /// <summary>
        /// Chooses the layout GetDataToSign writes. Both CheckHeaderSignature methods reset it to
        /// false before verifying, so only SystemID is checked there.
        /// </summary>
        public bool OldSignature { get; set; }

        public KeyFileHeader()
        {
            LicInfoData = new LicInfoData();
            Version = 0;
            TestKey = false;
            OldSignature = false;
        }

        /// <summary>
        /// Writes SystemID with BinaryWriter.Write(string), which emits a length prefix and then
        /// the UTF-8 bytes; LicInfoData follows only when OldSignature is true. The bytes must
        /// match the signer's exactly, so changing the order or the encoding breaks verification.
        /// If no SystemID tag was read, SystemID is null and Write throws ArgumentNullException.
        /// </summary>
        public void GetDataToSign(BinaryWriter o_writer)
        {
            o_writer.Write(SystemID);

            if (OldSignature == true)
            {
                LicInfoData.GetDataToSign(o_writer);
            }
        }

        /// <summary>
        /// Returns true when it consumes the tag and false when it does not recognise it. Most tags
        /// are accepted only when GetParentTag(1) names the expected enclosing tag, so a tag with
        /// the same name under a different parent is not taken as a header field.
        /// </summary>
        public static Boolean HandleTag(String i_tag, MSaxReader i_reader, KeyFileHeader i_header)
        {
            if ((i_tag == "Version") && (i_reader.GetParentTag(1) == "MatKeyFile"))
            {
                UInt32 version = 0;
                i_reader.ReadValue(ref version);
                i_header.Version = version;

                return true;
            }

            if ( i_tag == "Header" )
            {
                return true;
            }

            if ((i_tag == "SystemID") && (i_reader.GetParentTag(1) == "Header"))
            {
                string system_id = null;
                i_reader.ReadValue(ref system_id);
                i_header.SystemID = system_id;

                return true;
            }

            // The pushed LicInfoSaxHelper receives the nested tags and fills the header's own
            // LicInfoData instance.
            if ((i_tag == "LicInfo") && (i_reader.GetParentTag(1) == "Header"))
            {
                LicInfoSaxHelper helper = new LicInfoSaxHelper(i_header.LicInfoData);
                i_reader.PushCurrentTagHandlerHelper(helper);

                return true;
            }

            if ((i_tag == "Signature") && (i_reader.GetParentTag(1) == "Header"))
            {
                return true;
            }

            // SignatureSize and SignatureData are accepted only two levels inside Signature, and
            // their values are never read.
            if ((i_tag == "SignatureSize") && (i_reader.GetParentTag(1) == "Signature") && (i_reader.GetParentTag(2) == "Signature"))
            {
                return true;
            }

            if ((i_tag == "SignatureData") && (i_reader.GetParentTag(1) == "Signature") && (i_reader.GetParentTag(2) == "Signature"))
            {
                return true;
            }

            // The base64 content is decoded straight into m_signature, which is the value
            // CheckHeaderSignature verifies.
            if ((i_tag == "Signature2") && (i_reader.GetParentTag(1) == "Header"))
            {
                return SAXBlobHelper.HandleBlobTagBase64(ref i_header.m_signature, i_reader);
            }

            if ((i_tag == "IsTestKey") && (i_reader.GetParentTag(1) == "Header"))
            {
                Boolean is_test_key = false;
                i_reader.ReadValue(ref is_test_key);
                i_header.TestKey = is_test_key;

                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// One LicenseInfo entry of the file. Its signature is stored on LicModuleData.Signature, not
    /// on this object.
    /// </summary>
    internal class KeyFileRecord : ISaxReferenceSignable
    {
        public LicModuleData LicModuleData { get; set; }

        byte[] m_signature_old;
        public byte[] SignatureOld
        {
            get { return m_signature_old; }
            set { m_signature_old = value; }
        }

        public KeyFileRecord()
        {
            LicModuleData = new LicModuleData(); 
        }

        /// <summary>
        /// The signed bytes are the module ID data, followed by each custom property in list order,
        /// but only when FileVersion is at least 2. For example, a record with FileVersion 1 signs
        /// only its ID bytes, so any custom properties it carries are not covered.
        /// </summary>
        public void GetDataToSign(BinaryWriter o_writer)
        {
            LicModuleData.ModuleIDData.GetDataToSign(o_writer);

            if (LicModuleData.FileVersion >= 2)
            {
                foreach (CustomPropertyData custom_data in LicModuleData.m_custom_properties)
                {
                    custom_data.GetDataToSign(o_writer);
                }
            }
        }
    }

    internal class KeyFileRecordSAXHelper : MSaxPersistHelper<KeyFileRecord>
    {
        public KeyFileRecordSAXHelper(KeyFileRecord i_key_rec)
            : base(i_key_rec)
        {
        }

        /// <summary>
        /// Signature2 is decoded into LicModuleData.Signature, and the blob helper's result is
        /// returned. Every other tag goes to Utilities.HandleLicModuleDataTag.
        /// </summary>
        public override Boolean HandleTag(String i_tag, MSaxReader i_reader)
        {
            if (i_tag == "Signature")
            {
                return true;
            }
            else if (i_tag == "SignatureSize")
            {
                // SignatureSize and SignatureData only clear SignatureOld; no value is read from
                // them.
                mp_object.SignatureOld = null;
                return true;
            }
            else if (i_tag == "SignatureData")
            {
                mp_object.SignatureOld = null;
                return true;
            }
            else if (i_tag == "Signature2")
            {
                byte[] sig = null;

                Boolean res = SAXBlobHelper.HandleBlobTagBase64(ref sig, i_reader);
                mp_object.LicModuleData.Signature = sig;

                return res;
            }

            return Utilities.HandleLicModuleDataTag(i_tag, i_reader, mp_object.LicModuleData);
        }
    }

    /// <summary>
    /// Fully parsed key file: one header plus records kept in document order.
    /// </summary>
    internal class LicKeyFile : ISaxPersist
    {
        KeyFileHeader m_header;

        public KeyFileHeader MKeyFileHeader
        {
            get { return m_header; }
            set { m_header = value; }
        }

        List<KeyFileRecord> m_records;

        public LicKeyFile()
        {
            m_header = new KeyFileHeader();
            m_records = new List<KeyFileRecord>();
        }

        public override Boolean HandleTag(String i_tag, MSaxReader i_reader)
        {
            if (i_tag == "MatKeyFile")
            {
                return true;
            }
            else if (i_tag == "Licenses")
            {
                return true;
            }
            else if ((i_tag == "LicenseInfo") && (i_reader.GetParentTag(1) == "Licenses"))
            {
                // The record is added to m_records before its helper is pushed, so every
                // LicenseInfo in the file gets an entry.
                KeyFileRecord license_info = new KeyFileRecord();
                m_records.Add(license_info);

                KeyFileRecordSAXHelper helper = new KeyFileRecordSAXHelper(license_info);
                i_reader.PushCurrentTagHandlerHelper(helper);

                return true;
            }

            return KeyFileHeader.HandleTag(i_tag, i_reader, m_header);
        }

        /// <summary>
        /// Appends to o_list without clearing it, adding one MLicModuleData per record in file
        /// order.
        /// </summary>
        public void GetLicenses(List<MLicModuleData> o_list)
        {
            foreach (KeyFileRecord record in m_records)
            {
                MLicModuleData mlic_module_data = new MLicModuleData();
                record.LicModuleData.GetLicModuleData(mlic_module_data);
                o_list.Add(mlic_module_data);
            }
        }

        public Boolean CheckHeaderSignature(MCryptoManager i_crypto_manager)
        {
            MKeyFileHeader.OldSignature = false;
            return Utilities.CheckSignature(MKeyFileHeader, i_crypto_manager, MKeyFileHeader.Signature); 
        }
    }

    /// <summary>
    /// Wraps one LicenseInfo element as its unparsed XML node.
    /// </summary>
    internal class KeyFileRecordXML : ZenlaVan.ISaxReference
    {
        System.Xml.XmlNode m_node;
        List<System.Xml.XmlNode> m_nodes_list;

        public KeyFileRecordXML()
        {
            m_node = null;
            m_nodes_list = new List<System.Xml.XmlNode>();
        }

        /// <summary>
        /// Captures the node only on the first call; later calls return false and keep the first
        /// node.
        /// </summary>
        public Boolean HandleStartTag(String i_tag, MSaxReader i_reader)
        {
            if (m_node != null)
            {
                return false;
            }

            m_node = i_reader.GetCurrentNode();
            return true;
        }

        /// <summary>
        /// OuterXml includes the element's own start and end tags as well as its children.
        /// </summary>
        public String GetXMLString()
        {
            return m_node.OuterXml;
        }
    }

    internal class LicKeyFileXML : ISaxPersist
    {
        KeyFileHeader m_header;

        public KeyFileHeader MKeyFileHeader
        {
            get { return m_header; }
        }

        public List<KeyFileRecordXML> m_records;

        public LicKeyFileXML()
        {
            m_header = new KeyFileHeader();
            m_records = new List<KeyFileRecordXML>();
        }

        public override Boolean HandleTag(String i_tag, MSaxReader i_reader)
        {
            if (i_tag == "MatKeyFile")
            {
                return true;
            }
            else if (i_tag == "Licenses")
            {
                return true;
            }
            else if ((i_tag == "LicenseInfo") && (i_reader.GetParentTag(1) == "Licenses"))
            {
                // No helper is pushed here, so the record's content is kept only through the
                // captured node.
                KeyFileRecordXML rec = new KeyFileRecordXML();
                rec.HandleStartTag(i_tag, i_reader);
                m_records.Add(rec);

                return true;
            }

            return KeyFileHeader.HandleTag(i_tag, i_reader, m_header);
        }

        public Boolean CheckHeaderSignature(MCryptoManager i_manager)
        {
            m_header.OldSignature = false;
            return Utilities.CheckSignature(m_header, i_manager, m_header.Signature);
        }
    }
}
