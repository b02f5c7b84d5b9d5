/*
 * Encrypts a buffer four bytes at a time under a 32-bit key, using the cipher that PDESDecryptor
 * reverses. EncryptBuffer cuts the input into blocks, and PDESBlockEncryptor picks a 32-bit,
 * 16-bit or 8-bit variant by block size. Each variant mixes xors with round table entries,
 * multiply-and-add steps with odd multipliers, and full bit reversals. The key-derived multiplier
 * is used in the middle step and a fixed one elsewhere. Output length equals input length.
 */
using System;
using System.IO;

namespace ZenlaVan
{
    class PDESBlockEncryptor
    {
        byte[]m_buffer;
        public PDESBlockEncryptor(byte[] buffer, int size)
        {
            m_buffer=new byte[size]; //up to 32 bit
            Array.Copy(buffer,m_buffer, size); 
        }
        public byte[] GetEncryptedData(uint key)
        {
            uint tempShort = (uint)m_buffer.Length;
            var result = new byte[tempShort];
            byte tempByte = 0;

            // A 3-byte tail is encrypted as a 16-bit word plus a lone byte, the same split the
            // decryptor uses to recover it.
            switch (tempShort)
            {
                case 4:
                    Array.Copy(BitConverter.GetBytes(Encrypt(BitConverter.ToUInt32(m_buffer, 0), key)), result, 4);
                    break;
                case 3:
                    Array.Copy(BitConverter.GetBytes(Encrypt(BitConverter.ToUInt16(m_buffer, 0), key)), result, 2);
                    tempByte = Encrypt(m_buffer[2], key);
                    result[2] = tempByte;
                    break;
                case 2:
                    Array.Copy(BitConverter.GetBytes(Encrypt(BitConverter.ToUInt16(m_buffer, 0), key)), result, 2);
                    break;
                case 1:
                    tempByte = Encrypt(m_buffer[0], key);
                    result[0] = tempByte;
                    break;
            }
            return result;
        }

        static uint Encrypt(uint value, uint key)
        {
            const int k_rounds = 4;
            // An even key becomes odd by adding an odd constant, and Encode ORs in 1 as well, so
            // the keyed multiplier is odd.
            uint seedMask = (key & 1) == 0 ? key + 1664525 : key;

            uint[] s_rounds = new uint[k_rounds] { 
        	    0xBAA96887, 0x4B0F3B58, 0x1E17D32C, 0x0874F0C3
            };
            
            // Step order is xor, keyless Encode, bit reversal, xor, keyed Encode, xor, keyless
            // Encode, bit reversal, xor; the decryptor applies the inverses from the end.
            value = value ^ s_rounds[0];
            value = Encode(value);
            value = BitConverter.ToUInt32(BitMix(BitConverter.GetBytes(value)), 0);

            value = value ^ s_rounds[1];
            value = Encode(value, seedMask);			

            value = value ^ s_rounds[2];
            value = Encode(value);
            value = BitConverter.ToUInt32(BitMix(BitConverter.GetBytes(value)), 0);

            value = value ^ s_rounds[3];

            return value;
        }

        static ushort Encrypt(ushort value, uint key)
        {
            const int k_rounds = 4;
            uint seedMask = (key & 1) == 0 ? key + 1664525 : key;

            ushort[] s_rounds = new ushort[k_rounds] { 
                0x6887, 0x3B58, 0xD32C, 0xF0C3      
            };
            
            value = (ushort)(value ^ s_rounds[0]);
            value = Encode(value);

            value = BitConverter.ToUInt16(BitMix(BitConverter.GetBytes(value)), 0);

            value = (ushort)(value ^ s_rounds[1]);
            value = Encode(value, seedMask);
            value = (ushort)(value ^ s_rounds[2]);

            value = Encode(value);
            value = BitConverter.ToUInt16(BitMix(BitConverter.GetBytes(value)), 0);

            value = (ushort)(value ^ s_rounds[3]);
            return value;
        }

        static byte Encrypt(byte value, uint key)
        {
            const int k_rounds = 4;
            uint seedMask = (key & 1) == 0 ? key + 1664525 : key;

            byte[] s_rounds = new byte[k_rounds] { 
                0x87, 0x58, 0x2C, 0xC3
            };

            value = (byte)(value ^ s_rounds[0]);
            value = Encode(value);

            value = BitMix(value);

            value = (byte)(value ^ s_rounds[1]);
            value = Encode(value, seedMask);
            value = (byte)(value ^ s_rounds[2]);

            value = Encode(value);
            value = BitMix(value);

            value = (byte)(value ^ s_rounds[3]);
            return value;
        }
        
        static uint Encode(uint value, uint key)
        {
            uint mask = key | 1;
            // Multiplication and addition wrap modulo 2^32, and an odd multiplier makes the map
            // one-to-one, which is what lets Decode invert it.
            return value * mask + 0x3C6EF35F;   //(1013904223)
        }

        static ushort Encode(ushort value, uint key)
        {
            uint mask = (key | 1u);
            // The ushort operands are promoted to int and the cast keeps the low 16 bits, so this
            // works modulo 2^16 with the mask's low 16 bits, which stay odd.
            return (ushort)(value * (ushort)mask + 0xB74B); //(46923)
        }

        static byte Encode(byte value, uint key)
        {
            uint mask = (key | 1u);
            // Works likewise modulo 256 with the mask's low byte; for value 1 and mask 0x0D it
            // gives 0x0D + 0xB9 = 0xC6.
            return (byte)(value * (byte)mask + 0xB9);       //(185)
        }

        static uint Encode(uint value)
        {
            return Encode(value, 0x19660D);
        }

        static ushort Encode(ushort value)
        {
            return Encode(value, 0x19660D);
        }

        static byte Encode(byte value)
        {
            return Encode(value, 0x19660D);
        }
        
        static byte[] BitMix(byte[] input)
        {
            var result = new byte[input.Length];

            for (var i = 0; i < input.Length; ++i)
            {
                // Mirroring each byte and reversing their order reverses every bit of the word,
                // and applying it twice gives back the input.
                result[result.Length - (i + 1)] = BitMix(input[i]);
            }

            return result;
        }

        static byte BitMix(byte inputValue)
        {
            var input = inputValue;
            byte output = 0;
            for (var i = 0; i < 8; ++i)
            {
                output = (byte)(output << 1);
                output = (byte)(output | (byte)(input & 0x01));
                input = (byte)(input >> 1);
            }
            return output;
        }
    }

    public class PDESEncryptor
    {
        public static byte[] EncryptBuffer(byte[] buffer, int bufSize, uint key)
        {
            
            MemoryStream inputstream = new MemoryStream(buffer);
            MemoryStream outputstream = new MemoryStream();

            byte[] in_buf = new byte[4];
            int bytes = 4;
            int start = 0;
            int counter = 0;
            // Encrypts blocks of four until a read returns fewer; an empty buffer ends at the
            // first read and yields an empty array.
            while (bytes == 4)
            {
                counter++;
                bytes = inputstream.Read(in_buf, start, bytes);
                if (bytes > 0)
                {
                    PDESBlockEncryptor encryptor = new PDESBlockEncryptor(in_buf, bytes);
                    byte[] encData = encryptor.GetEncryptedData(key);
                    outputstream.Write(encData, 0, encData.Length);
                }
            }            
            return outputstream.ToArray();
        }
    }

}
