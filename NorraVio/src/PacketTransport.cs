/*
 * Runs one request-response exchange per call. The request is encrypted with the next call
 * sequence number and sent over a new TCP connection. The length-prefixed answer is then read in
 * full and decrypted. A failure sets ErrorCode to a connect, send/receive or decrypt code and
 * returns false. Success resets ErrorCode to 0. The counter belongs to the instance, so successive
 * calls on one transport use successive numbers.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace NorraVio
{
    /// <summary>
    /// Sends one framed, encrypted request to a license server over TCP and receives its answer.
    /// Each packet starts with its whole size (4 bytes); the call sequence number of the answer must
    /// be the request's.
    /// </summary>
    internal class PacketTransport : IDisposable
    {
        private readonly PacketEncryptorProcessor m_processor = new PacketEncryptorProcessor();
        /// <summary>
        /// Incremented before each request, so the first request carries 1.
        /// </summary>
        private uint m_call_seq;

        public PacketTransport()
        {
            // The default 5000 ms applies separately to the connect wait, to the send and to each
            // receive.
            TimeOut = 5000;
        }

        public string HostName { get; set; }
        public int PortNumber { get; set; }

        /// <summary>
        /// Time allowed to connect, send and receive, in milliseconds.
        /// </summary>
        public int TimeOut { get; set; }

        public int ErrorCode { get; private set; }

        public IPacketEncryptor PacketEncryptor
        {
            set { m_processor.PacketEncryptor = value; }
        }

        public bool SendAndRecievePacket(ref MPacket i_request, ref MPacket o_response)
        {
            var request = new MPacket();
            uint call_seq = ++m_call_seq;
            m_processor.EncryptPacket(ref request, i_request, call_seq);
            MPacket answer;
            try
            {
                using (var client = new TcpClient())
                {
                    // Wait returns false if the connect has not finished in time. A connect that
                    // fails instead throws an AggregateException, which is caught below.
                    if (!client.ConnectAsync(HostName, PortNumber).Wait(TimeOut))
                    {
                        ErrorCode = LicenseMrgErrors.LICENCE_MGR_SERVER_CONNECT_FAILED;
                        return false;
                    }

                    client.SendTimeout = TimeOut;
                    client.ReceiveTimeout = TimeOut;
                    var stream = client.GetStream();
                    // Sends only the first Length bytes of the packet's buffer.
                    stream.Write(request.GetBuffer(), 0, (int)request.Length);
                    answer = ReadPacket(stream);
                }
            }
            catch (Exception e) when (e is SocketException || e is AggregateException)
            {
                ErrorCode = LicenseMrgErrors.LICENCE_MGR_SERVER_CONNECT_FAILED;
                return false;
            }
            catch (IOException)
            {
                // A read cut short throws EndOfStreamException, which is an IOException, so it
                // lands here together with receive timeouts.
                ErrorCode = (int)ProxyManager.PS_ERROR.PS_SendReceiveError;
                return false;
            }

            uint answer_seq = 0;
            // A decrypted reply carrying another call's number, for example 4 when this call sent
            // 5, is rejected like one that fails to decrypt.
            if (!m_processor.DecryptPacket(ref o_response, answer, ref answer_seq) || answer_seq != call_seq)
            {
                ErrorCode = (int)ProxyManager.PS_ERROR.PS_DecryptError;
                return false;
            }

            ErrorCode = 0;
            return true;
        }

        /// <summary>
        /// Reads a packet whose first four bytes give its whole size.
        /// </summary>
        public static MPacket ReadPacket(Stream i_stream)
        {
            var size = new byte[4];
            ReadFully(i_stream, size);
            // The size counts its own four bytes and is read in the machine's byte order. They are
            // copied back to the front, so a size of 20 reads 16 more bytes.
            var packet = new byte[BitConverter.ToUInt32(size, 0)];
            Array.Copy(size, packet, 4);
            ReadFully(i_stream, new ArraySegment<byte>(packet, 4, packet.Length - 4));
            var result = new MPacket();
            result.Write(packet, 0, packet.Length);
            // Rewinds so that the caller reads the packet from its start.
            result.Position = 0;
            return result;
        }

        private static void ReadFully(Stream i_stream, ArraySegment<byte> o_buffer)
        {
            int read = 0;
            while (read < o_buffer.Count)
            {
                // Read may return fewer bytes than asked for, so the loop repeats. A return of 0
                // means the peer closed before the packet was complete.
                int count = i_stream.Read(o_buffer.Array, o_buffer.Offset + read, o_buffer.Count - read);
                if (count == 0)
                {
                    throw new EndOfStreamException("The license server closed the connection.");
                }
                read += count;
            }
        }

        private static void ReadFully(Stream i_stream, byte[] o_buffer)
        {
            ReadFully(i_stream, new ArraySegment<byte>(o_buffer));
        }

        public void Dispose()
        {
        }
    }
}
