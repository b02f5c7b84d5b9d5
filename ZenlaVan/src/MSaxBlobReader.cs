/*
 * Fills a byte array through Reader.UnzipFile from the SAX file and an inner file name, then hands
 * out copies of one fixed byte range of it.
 */
using System;

namespace ZenlaVan
{
    public class MSaxBlobReader
    {        
        private byte[] m_blob;        
        private int m_position;
        private int m_size;
        public MSaxBlobReader(string i_filename_sax_file, string i_filename_file, int i_position, int i_size)
        {            
            m_position = i_position;
            m_size = i_size; 
            Reader.UnzipFile(i_filename_sax_file, i_filename_file, out m_blob);
            
        }
        public byte[] GetBytes()
        {
            if (m_blob == null)
                return m_blob;
            byte[] data = new byte[m_size];
            // Copies bytes from position up to position+size-1; for position 10 and size 20 that
            // is bytes 10 to 29, and Array.Copy throws if the range runs past the blob.
            Array.Copy(m_blob, m_position, data, 0, m_size);
            return data;
        }
    }
}
