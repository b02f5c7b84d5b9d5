/*
 * Serializes primitive values, strings, dates, decimals and GUIDs to a stream, or reads them back,
 * in a binary layout that each Write overload shares with its matching Read. The constructor fixes
 * the direction once: a load archive holds only a reader, and any other archive holds only a
 * writer. Nothing in the stream marks types or boundaries, so callers must read values back in the
 * same order and with the same types they were written. Strings carry an int length prefix, while
 * byte arrays and GUIDs carry none.
 */
using System;
using System.Text;
using System.IO;

namespace NorraVio
{
    class MfcArchive
    {
        protected BinaryWriter writer;
        protected BinaryReader reader;
        protected ArchiveOp op;

        const int m_Index = 0;

        /// <summary>
        /// Creates only the reader or the writer, never both, so a Write call on a load archive or
        /// a Read call on a store archive dereferences a null field.
        /// </summary>
        public MfcArchive(Stream _stream, ArchiveOp _op)
        {
            op = _op;
            if (_op == ArchiveOp.load)
                reader = new BinaryReader(_stream);
            else
                writer = new BinaryWriter(_stream);
        }

        /// <summary>
        /// Only ArchiveOp.store counts as storing, so any other op returns false even though the
        /// constructor gave such an archive a writer.
        /// </summary>
        public bool IsStoring()
        {
            if (op == ArchiveOp.store)
                return true;
            return false;
        }

        #region Explicit write methods

        public void Write(char ch)
        {
            // Stores the UTF-16 code unit as two bytes, which Read(out char) turns back into the
            // same char.
            writer.Write(System.Convert.ToUInt16(ch));
        }

        public void Write(ushort n)
        {
            writer.Write(n);
        }
        public void Write(byte n)
        {
            writer.Write(n);
        }

        public void Write(short n)
        {
            writer.Write(n);
        }

        public void Write(uint n)
        {
            writer.Write(n);
        }
        public void Write(int n)
        {
            writer.Write(n);
        }

        public void Write(ulong n)
        {
            writer.Write(n);
        }

        public void Write(long n)
        {
            writer.Write(n);
        }

        public void Write(float d)
        {
            writer.Write(d);
        }

        public void Write(double d)
        {
            writer.Write(d);
        }

        public void Write(decimal d)
        {
            // Currency form scales by 10000 into a long, so 1.5 is stored as 15000; digits past
            // four decimal places are rounded and values outside the currency range throw.
            long n = decimal.ToOACurrency(d);
            writer.Write(n);
        }

        public void Write(DateTime dt)
        {
            // ToBinary packs the DateTimeKind with the ticks, so Read(out DateTime) restores
            // local, UTC or unspecified as written.
            writer.Write(dt.ToBinary());
        }

        public void Write(bool b)
        {
            writer.Write(b);
        }

        public void Write(string s)
        {
            // The prefix counts chars, not bytes; the chars go through the writer's encoding, and
            // Read(out string) decodes that same count back.
            writer.Write(System.Convert.ToInt32(s.Length));
            writer.Write(s.ToCharArray());
        }

        public void Write(Guid guid)
        {
            byte[] buffer = guid.ToByteArray();
            // Writes 16 raw bytes with no length prefix, and Read(out Guid) relies on that fixed
            // size.
            this.Write(buffer);
        }

        public void Write(byte[] buffer)
        {
            // No length is written, so the reader must pass the exact size to Read(out byte[],
            // int).
            writer.Write(buffer);
        }
        #endregion

        #region Explicit read methods
        public void Read(out string s)
        {
            int nSize = 0;
            Read(out nSize);
            // A zero prefix gives an empty array and so an empty string.
            char[] theString = new char[nSize];
            reader.Read(theString, 0, nSize);
            StringBuilder myStr = new StringBuilder();
            myStr.Append(theString);
            s = myStr.ToString();
        }

        public void Read(out ushort n)
        {
            byte[] narr = new byte[2];
            reader.Read(narr, 0, 2);
            n = BitConverter.ToUInt16(narr, 0);
        }
        public void Read(out short n)
        {
            byte[] narr = new byte[2];
            reader.Read(narr, 0, 2);
            n = BitConverter.ToInt16(narr, 0);
        }

        public void Read(out uint n)
        {
            byte[] narr = new byte[4];
            reader.Read(narr, 0, 4);
            n = BitConverter.ToUInt32(narr, 0);
        }
        public void Read(out int n)
        {
            byte[] narr = new byte[4];
            reader.Read(narr, 0, 4);
            n = BitConverter.ToInt32(narr, 0);
        }

        public void Read(out ulong n)
        {
            byte[] narr = new byte[8];
            reader.Read(narr, 0, 8);
            n = BitConverter.ToUInt64(narr, 0);
        }
        public void Read(out long n)
        {
            byte[] narr = new byte[8];
            reader.Read(narr, 0, 8);
            n = BitConverter.ToInt64(narr, 0);
        }

        public void Read(out char ch)
        {
            ushort n;
            Read(out n);
            ch = System.Convert.ToChar(n);
        }

        public void Read(out float d)
        {
            byte[] narr = new byte[4];
            reader.Read(narr, 0, 4);
            d = BitConverter.ToSingle(narr, 0);
        }

        public void Read(out double d)
        {
            byte[] narr = new byte[8];
            reader.Read(narr, 0, 8);
            d = BitConverter.ToDouble(narr, 0);
        }

        public void Read(out decimal d)
        {
            byte[] narr = new byte[8];
            reader.Read(narr, 0, 8);
            long n = BitConverter.ToInt64(narr, 0);
            // Reverses Write(decimal), so a stored 15000 reads back as 1.5.
            d = decimal.FromOACurrency(n);
        }

        public void Read(out DateTime dt)
        {
            long n;
            Read(out n);
            dt = DateTime.FromBinary(n);
        }

        public void Read(out bool b)
        {
            byte[] narr = new byte[1];
            reader.Read(narr, 0, 1);
            // Any nonzero byte reads as true, not only the 1 that Write(bool) emits.
            b = BitConverter.ToBoolean(narr, 0);
        }
        public void Read(out Guid guid)
        {
            byte[] nbyte;
            Read(out nbyte, 16);
            guid = new Guid(nbyte);
        }
        public void Read(out byte[] buffer, int bufferSize)
        {
            buffer = new byte[bufferSize];
            reader.Read(buffer, 0, bufferSize);
        }
        public void Read(out byte bt)
        {
            bt = reader.ReadByte();
        }
        #endregion
    }
}
