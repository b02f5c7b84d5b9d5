using System;
using System.IO;

namespace NorraVio
{
    /// <summary>
    /// Поставщик услуг по шифрованию/дешифрованию сообщений
    /// </summary>
    internal class PacketEncryptorProcessor
    {
        /// <summary>
        /// Пакет содержит служебную информацию?
        /// </summary>
        /// <param name="i_packet">(На вход) Пакет</param>
        private bool _IsServicePacket(MPacket i_packet)
        {
            byte[] ba_known_methods = new byte[]{
                13, 
                19,
                22, 
                29,
                32,
                33
             };
            BinaryReader b_reader = new BinaryReader(new MPacket(i_packet.GetBuffer()));
            b_reader.ReadByte();
            byte b_method = b_reader.ReadByte();
            b_reader.Close();

            foreach (byte b_dest_method in ba_known_methods)
            {
                if (b_dest_method == b_method) return true;
            }
            
            return false;
        }

        /// <summary>
        /// Поставщик услуг по шифрованию
        /// </summary>
        public IPacketEncryptor PacketEncryptor
        {
            set { m_packetEncryptor = value; }
        }

        private readonly byte PROTOCOL_VERSION_MAJOR = 2;
        private readonly byte PROTOCOL_VERSION_MINOR = 1;

        /// <summary>
        /// Шифрование пакета
        /// </summary>
        /// <param name="o_packet">(На выход) Результирующий пакет</param>
        /// <param name="i_packet">(На вход) Пакет для выполнения шифрации</param>
        /// <param name="i_call_seq">(На вход) Номер сообщения</param>
        public bool EncryptPacket(ref MPacket o_packet, MPacket i_packet, uint i_call_seq)
        {
            bool b_is_service_packet = _IsServicePacket(i_packet) || m_packetEncryptor.ServerVersion <= 5;
            MPacket packet = new MPacket();
            BinaryWriter writer = new BinaryWriter(packet);

            byte[] PublicKeyId = new byte[(int)LicSrvDefines.KeyIdBinSize];

            if (!b_is_service_packet)
            {
                writer.Write(PublicKeyId, 0, (int)LicSrvDefines.KeyIdBinSize);
            }

            writer.Write(i_call_seq);
            //Обеспечиваем вход i_packet, в packet после PublicID
            packet.Write(i_packet.GetBuffer(), 0, (int)i_packet.Length);

            //Получаем случайное число для шифрации
            uint i_sec_key = GetNextRand();

            //Производим шифрацию посредством EncryptBuffer
            byte[] ba_enc_data = new byte[(int)packet.Length];
            byte[] ba_enc_data_in = new byte[(int)packet.Length];
            int i_enc_data_out = (int)packet.Length;
            System.Array.Copy(packet.GetBuffer(), ba_enc_data_in, packet.Length);

            ba_enc_data = ZenlaVan.PDESEncryptor.EncryptBuffer(ba_enc_data_in, i_enc_data_out, i_sec_key);

            //Обеспечиваем заголовок. Первые 4 байта - размер пакета
            _AddEmptyHeader(ref o_packet);

            BinaryWriter o_packet_writer = new BinaryWriter(o_packet);
            o_packet_writer.Write(i_sec_key);
            o_packet_writer.Write(ba_enc_data, 0, i_enc_data_out);

            uint block_size = (uint)o_packet.Length;

            byte i_ver_maj = 1;
            byte i_ver_min = 1;

            if (!b_is_service_packet)
            {
                i_ver_maj = PROTOCOL_VERSION_MAJOR;
                i_ver_min = PROTOCOL_VERSION_MINOR;
            }

            _FillHeader(ref o_packet, block_size, i_ver_maj, i_ver_min);

            writer.Close();
            return true;
        }

        /// <summary>
        /// Обеспечивает пустышку пакета
        /// </summary>
        /// <param name="o_packet">выходной пакет</param>
        private void _AddEmptyHeader(ref MPacket o_packet)
        {
            BinaryWriter o_packet_writer = new BinaryWriter(o_packet);
            UInt32 emptyBlock = 0;
            byte emptyProtocol = 0;
            
            o_packet_writer.Write(emptyBlock);
            o_packet_writer.Write((byte)emptyProtocol);
            o_packet_writer.Write((byte)emptyProtocol);
        }

        /// <summary>
        /// Обеспечивает заголовок пакета
        /// </summary>
        /// <param name="o_packet">выходной пакет</param>
        /// <param name="block_size">длина пакета</param>
        /// <param name="i_ver_maj">pvma</param>
        /// <param name="i_ver_min">pvmi</param>
        private void _FillHeader(ref MPacket o_packet, UInt32 block_size, byte i_ver_maj, byte i_ver_min)
        {
            BinaryWriter o_packet_writer = new BinaryWriter(o_packet);
            o_packet_writer.Seek(0, SeekOrigin.Begin);
            o_packet_writer.Write(block_size);
            o_packet_writer.Write(i_ver_maj);
            o_packet_writer.Write(i_ver_min);
        }

        /// <summary>
        /// Дешифровка пакета
        /// </summary>
        /// <param name="o_dec_packet">(На выход) Выходной пакет</param>
        /// <param name="i_enc_packet">(На вход) Пакет для расшифровки</param>
        /// <param name="o_call_seq">(На выход) Номер вызова</param>
        public bool DecryptPacket(ref MPacket o_dec_packet, MPacket i_enc_packet, ref uint o_call_seq)
        {
            BinaryReader reader = new BinaryReader(i_enc_packet);
            i_enc_packet.Seek(0, SeekOrigin.Begin);

            //Read block info
            uint block_size = reader.ReadUInt32();
            byte proto_major = reader.ReadByte();
            byte proto_minor = reader.ReadByte();

            if (block_size > i_enc_packet.Length)
            {
                reader.Close();
                return false;
            }

            MPacket packet = new MPacket();
            BinaryReader dec_reader = new BinaryReader(packet);

            if (proto_major == 1 && proto_minor == 1)
            {
                uint key = reader.ReadUInt32();

                long start_from = i_enc_packet.Position;
                byte[] dec_data = _DecryptRecievedDataVersion1(i_enc_packet.GetBuffer(), block_size, start_from, key);

                packet.Write(dec_data, 0, dec_data.Length);
            }
            else if (proto_major == PROTOCOL_VERSION_MAJOR && proto_minor == PROTOCOL_VERSION_MINOR)
            {
                long start_from = i_enc_packet.Position;
                byte[] dec_data = _DecryptRecievedDataVersion2(i_enc_packet.GetBuffer(), block_size, start_from);

                packet.Write(dec_data, 0, dec_data.Length);
            }

            if (packet.Length == 0)
            {
                reader.Close();
                dec_reader.Close();

                return false;
            }

            packet.Seek(0, SeekOrigin.Begin);
            o_call_seq = dec_reader.ReadUInt32();

            o_dec_packet.Write(packet.GetBuffer(), (int)packet.Position, (int)(packet.Length - packet.Position));
            
            reader.Close();
            dec_reader.Close();
            
            return true;
        }

        /// <summary>
        /// Расшифровка пакета в версии 2
        /// </summary>
        /// <param name="i_enc_data">(На вход) расшифровываемый пакет</param>
        /// <param name="i_block_size">(На вход) размер пакета</param>
        /// <param name="i_start_from">(На вход) позиция начала данных в пакете</param>
        /// <returns></returns>
        private byte[] _DecryptRecievedDataVersion2(byte[] i_enc_data, uint i_block_size, long i_start_from)
        {
            if (i_start_from > i_block_size)
            {
                return new byte[0];
            }

            //Выделим память под различные блоки
            byte[] buffer_in_1 = new byte[i_block_size - i_start_from];
            System.Array.Copy(i_enc_data, i_start_from, buffer_in_1, 0, ((int)i_block_size - (int)i_start_from));

            //окончательный выходной буфер
            byte[] buffer_out;
            //реально расшифрованный размер сообщения
            uint i_decrypted_size;

            MemoryStream str_1 = new MemoryStream(buffer_in_1);
            BinaryReader reader = new BinaryReader(str_1);

            NorraVio.LicenseServerInterfaceTypes.PublicKeyInfo pubKeyInfo = new NorraVio.LicenseServerInterfaceTypes.PublicKeyInfo();
            pubKeyInfo.m_key_Id = new byte[(int)LicSrvDefines.KeyIdBinSize];

            reader.Read(pubKeyInfo.m_key_Id, 0, (int)LicSrvDefines.KeyIdBinSize);
            m_packetEncryptor.PubKeyInfo = pubKeyInfo;
            
            i_decrypted_size = reader.ReadUInt32();
            if (i_decrypted_size > str_1.Length - str_1.Position)
            {
                throw new NorraVio.Exceptions.LicenseManagerCryptException("License manager failed durign crypt operation.");
            }
            byte[] sign = new byte[i_decrypted_size];

            reader.Read(sign, 0, (int)i_decrypted_size);

            long position = str_1.Position;
            uint len = i_block_size - ((uint)position + (uint)i_start_from);
            buffer_out = new byte[len];

            reader.Read(buffer_out, 0, (int)len);
            str_1.Position = position;

            reader.ReadUInt32(); //call seq read and skip

            if (m_packetEncryptor.CryptoManager.VerifySignature(buffer_out, len, sign))
            {
                //если подпись успешно проверена - отправляем полученный пакет на дальнейшую обработку
                return buffer_out;
            }
            else
            {
                throw new NorraVio.Exceptions.LicenseManagerCryptException("License manager failed durign crypt operation.");
            }
        }

        /// <summary>
        /// Расшифровка пакета в версии 1
        /// </summary>
        /// <param name="i_enc_data">(На вход) расшифровываемый пакет</param>
        /// <param name="i_block_size">(На вход) размер пакета</param>
        /// <param name="i_start_from">(На вход) позиция начала данных в пакете</param>
        /// <param name="i_key">(На вход) ключ для расшифровки</param>
        private byte[] _DecryptRecievedDataVersion1(byte[] i_enc_data, uint i_block_size, long i_start_from, uint i_key)
        {
            if (i_start_from > i_block_size)
            {
                return new byte[0];
            }

            byte[] buffer_in_1 = new byte[i_block_size - i_start_from];
            System.Array.Copy(i_enc_data, i_start_from, buffer_in_1, 0, ((int)i_block_size - (int)i_start_from));

            return ZenlaVan.PDESDecryptor.DecryptBuffer(buffer_in_1, (int)i_block_size - (int)i_start_from, i_key);
        }

        /// <summary>
        /// Генератор случайных чисел
        /// </summary>
        private uint NextRand8(uint x)
        {
            x = (x * 214013 + 2531011) >> 16 & 0x7fff;
            return x & 0xFF;
        }

        /// <summary>
        /// Генератор случайных чисел
        /// </summary>
        private uint GetNextRand()
        {
            return (((NextRand8(mg_RandSeed) << 8 | NextRand8(mg_RandSeed)) << 8 | NextRand8(mg_RandSeed)) << 8) | NextRand8(mg_RandSeed);
        }

        uint mg_RandSeed = (uint)System.DateTime.Now.Millisecond;

        private IPacketEncryptor m_packetEncryptor;
    }
}
