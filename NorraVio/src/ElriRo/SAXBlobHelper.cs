/*
 * Static helpers that read byte blobs from a SAX-parsed file, either as a size tag and a data tag
 * under a named parent, or as one base64 text tag.
 */
using System;
using System.Text;
using ZenlaVan;

namespace NorraVio.ElriRo
{
    internal class SAXBlobHelper
    {
        public static bool HandleBlobSizeTag(ref byte[] io_buffer, MSaxReader i_reader, string i_parent_tag_name)
        {
            if (i_reader.GetParentTag(1) != i_parent_tag_name)
            {
                return false;
            }

            uint dataSize = 0;
            i_reader.ReadValue(ref dataSize);

            // Allocates a zero-filled buffer of the declared size; HandleBlobDataTag later
            // replaces this array rather than filling it.
            io_buffer = new byte[dataSize];

            return true;
        }

        public static bool HandleBlobDataTag(ref byte[] io_buffer, MSaxReader i_reader, string i_parent_tag_name)
        {
            if (i_reader.GetParentTag(1) != i_parent_tag_name)
            {
                return false;
            }

            MSaxBlobReader dr;
            // On a failed read the buffer is left as it was.
            if (!i_reader.ReadValue(out dr))
            {
                return false;
            }
            io_buffer = dr.GetBytes();

            return true;
        }

        public static bool HandleBlobTagBase64(ref byte[] io_buffer, MSaxReader i_reader)
        {
            string sCData = null;
            i_reader.ReadValue(ref sCData);

            // No parent check here; a null or malformed value makes Convert.FromBase64String throw
            // instead of returning false.
            io_buffer = Convert.FromBase64String(sCData);

            return true;
        }
    }
}
