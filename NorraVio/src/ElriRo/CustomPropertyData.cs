/*
 * Holds one name/value custom property of a license module; CustomPropertySaxHelper fills it from
 * a file's Name and Value tags, and GetDataToSign adds the pair to the bytes a license signature
 * covers.
 */
using System;
using System.IO;
using ZenlaVan;

namespace NorraVio.ElriRo
{
    // Custom properties data field saving and loading
    internal class CustomPropertyData : ISaxReference
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public CustomPropertyData()
        {
        }

        public void GetDataToSign(System.IO.BinaryWriter o_writer)
        {
            // Name goes before Value and each is length-prefixed, so either text or the order
            // changes the signed bytes; BinaryWriter throws on a null string, so both must be set
            // first.
            o_writer.Write(Name);
            o_writer.Write(Value);
        }
    }

    internal class CustomPropertySaxHelper : MSaxPersistHelper<CustomPropertyData>
    {
        public CustomPropertySaxHelper(CustomPropertyData i_data)
            : base(i_data)
        {
        }

        public override bool HandleTag(String i_tag, MSaxReader i_reader)
        {
            String cData = null;
            if (i_tag == "Name")
            {
                i_reader.ReadValue(ref cData);
                this.mp_object.Name = cData;
                return true;
            }
            else if (i_tag == "Value")
            {
                i_reader.ReadValue(ref cData);
                this.mp_object.Value = cData;
                return true;
            }
            return false;
        }
    }
}
