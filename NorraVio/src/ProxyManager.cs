using System;
using System.IO;

namespace NorraVio
{
    /// <summary>
    /// Класс, описывающий менеджера эластичных ключей вызывающего процесса
    /// </summary>
    internal class ProxyManager : IDisposable
    {
        private static readonly byte PROXY_VERSION = 3;

        public static readonly int PS_ERRORS = unchecked((int)0x80010000);

        public enum PS_ERROR : int {
            PS_OK = 0,
            PS_SendReceiveError = unchecked((int)0x80010001),
            PS_ProxyError = unchecked((int)0x80010002),
            PS_InvokeMethodFailed = unchecked((int)0x80010004),
            PS_IllegalMethodNumber = unchecked((int)0x80010005),
            PS_WrongStubVersion = unchecked((int)0x80010006),
            PS_WrongProxyVersion = unchecked((int)0x80010007),
            PS_DecryptError = unchecked((int)0x80010008)
        };

        /// <summary>
        /// Конструктор класса ProxyManager
        /// </summary>
        public ProxyManager()
        {
            this.m_transport_packet = new PacketTransport();
        }

        public void Dispose()
        {
            if (m_transport_packet != null)
            {
                m_transport_packet.Dispose();
            }
            GC.SuppressFinalize(this);
        }

        //--------------------------------------------------------------------------------//
        //-------------------------- ПУБЛИЧНЫЕ СВОЙСТВА --------------------------------//
        //------------------------------------------------------------------------------//

        /// <summary>
        /// Установка IP адреса и PORT сервера
        /// </summary>
        public LicMgrServerData LicServerData
        {
            get { return m_data; }
            set
            {
                m_data = value;
                this.m_transport_packet.HostName = m_data.IPAddress;
                this.m_transport_packet.PortNumber = (int)m_data.IPPort;
            }
        }

        /// <summary>
        /// Установка тайм аута
        /// </summary>
        public int TimeOut
        {
            set { this.m_transport_packet.TimeOut = value; }
        }

        /// <summary>
        /// Установка упаковщика-распаковщика данных
        /// </summary>
        public IPacketEncryptor PacketEncryptor
        {
            set
            {
                m_transport_packet.PacketEncryptor = value;
            }
        }

        //--------------------------------------------------------------------------------//
        //--------------------------------- МЕТОДЫ ---------------------------------------//
        //------------------------------------------------------------------------------//

        /// <summary>
        /// Выполняет запрос на server by Method_id
        /// </summary>
        /// <param name="i_method_id">(На вход) номер запроса</param>
        /// <param name="i_source_packet">(На вход) пакет с параметрами запроса</param>
        /// <param name="i_res_packet">(На выход) пакет с результатом выполнения запроса</param>
        /// <returns>HRESULT</returns>
        public int InvokeMethod(byte i_method_id, ref MPacket i_source_packet, ref MPacket i_res_packet)
        {
            int ret = -1;
            try
            {
                ret = this.InvokeMethodInternal(i_method_id, ref i_source_packet, ref i_res_packet);
            }
            catch (Exception)
            {
                ret = unchecked((int)0x80020002);
            }

            return ret;
        }

        /// <summary>
        /// Выполняет запрос на server by Method_id
        /// </summary>
        /// <param name="i_method_id">(На вход) номер запроса</param>
        /// <param name="i_source_packet">(На вход) пакет с параметрами запроса</param>
        /// <param name="o_res_packet">(На выход) пакет с результатом выполнения запроса</param>
        /// <returns>HRESULT</returns>
        private int InvokeMethodInternal(byte i_method_id, ref MPacket i_source_packet, ref MPacket o_res_packet)
        {
            MPacket packet_1 = new MPacket();

            //отправка версии протокола
            byte protocol_version = ProxyManager.PROXY_VERSION;
            packet_1.WriteByte(protocol_version);

            //отправка номера запроса
            packet_1.WriteByte(i_method_id);

            //отправка данных если есть
            if (i_source_packet.Length != 0)
            {
                packet_1.Write(i_source_packet.GetBuffer(), 0, (int)i_source_packet.Length);
            }

            MPacket recieved_packet = new MPacket();

            if (!m_transport_packet.SendAndRecievePacket(ref packet_1, ref recieved_packet))
            {
                return m_transport_packet.ErrorCode;
            }

            recieved_packet.Seek(0, SeekOrigin.Begin);
            BinaryReader reader = new BinaryReader(recieved_packet);

            //Проверяем версию. Если не наша - ошибка.
            if (reader.ReadByte() != protocol_version)
            {
                return (int)ProxyManager.PS_ERROR.PS_WrongProxyVersion;
            }

            int hr = reader.ReadInt32();

            //проверяем, что не кастомная ошибка
            if ((hr & unchecked((int)0xFFFF0000)) != PS_ERRORS && o_res_packet != null)
            {
                //если есть - выделяем ее и передаем на выход, сдвинув индекс на корректность работы
                o_res_packet.Write(recieved_packet.GetBuffer(), (int)recieved_packet.Position, (int)(recieved_packet.Length - recieved_packet.Position));
                o_res_packet.Seek(0, SeekOrigin.Begin);
            }

            reader.Close();
            return hr;
        }

        private PacketTransport m_transport_packet; //ключ сетевого протокола
        //Данные о сервере лицензирования
        private LicMgrServerData m_data;
    }

    class MPacket : MemoryStream
    {
        public MPacket()
            : base()
        {
        }

        public MPacket(byte[] buffer)
            : base(buffer)
        {
        }

        public MPacket(byte[] buffer, int index, int count)
			: base(buffer, index, count)
        {
        }
    }
}
