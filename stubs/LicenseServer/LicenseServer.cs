/*
 * Stand-in for the licence server that NorraVio talks to, on this computer's loopback at the
 * port that NorraVio gives the local server (LicSrvDefines.LicSrvKeyDefaultPortFloating). It speaks
 * the client's protocol (packets framed and PDES-encrypted as PacketEncryptorProcessor reads them,
 * answers to newer requests signed with its own RSA key) and always refuses: it tells its version,
 * its public key and a computer ID, lets every computer in, keeps the auto-update configuration it is
 * given, answers every request for a licence, its days or its properties, every key file and the
 * clock-tamper reset code with LICENCE_ILLEGAL_LOCAL_USAGE, and knows no other method.
 *
 *   LicenseServer.exe        (Enter stops it)
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using NorraVio;
using ZenlaVan;

namespace LicenseServer
{
    public sealed class Server : IDisposable
    {
        private const int ProxyVersion = 3;
        private const int IllegalMethodNumber = unchecked((int)0x80010005);

        private static readonly MethodID[] LicenseRequests =
        {
            MethodID.eGetLicenseEx3, MethodID.eGetDaysLeftEx, MethodID.eGetDaysLeftEx3, MethodID.eUpdateLicense,
            MethodID.eGetLicenseCustomPropertyValue, MethodID.eGetLicenseCustomPropertyValue2, MethodID.eGetLicenseCustomPropertyValues,
            MethodID.eAddLicenseRemoteXML, MethodID.eAddLicenseRemoteFinalize, MethodID.eAddLicensesFromKeyFile, MethodID.eGetClockTamperResetCode
        };

        private bool _autoUpdateCCKeyLicenses;
        private bool _autoUpdateVoucherLicenses;
        private ulong _autoUpdateDaysLeft;

        private readonly RSACryptoServiceProvider _key = new RSACryptoServiceProvider(1024);
        private readonly byte[] _keyId = new byte[LicSrvDefines.KeyIdBinSize];
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, (int)LicSrvDefines.LicSrvKeyDefaultPortFloating);

        public Server()
        {
            new Random().NextBytes(_keyId);
            _listener.Start();
            // Mono makes the key pair on its first use; make it before the first connection is taken, so the first answer comes within the client's time-out.
            _key.ExportParameters(false);
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private static void Main()
        {
            using (new Server())
            {
                Console.WriteLine("Licence server stand-in on {0}; it refuses every licence. Press Enter to stop.", LicSrvDefines.LicSrvKeyDefaultPortFloating);
                if (Console.ReadLine() == null)
                {
                    // No console: run until killed.
                    Thread.Sleep(Timeout.Infinite);
                }
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // Stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    while (true)
                    {
                        var request = PacketTransport.ReadPacket(stream);
                        var answer = Answer(request.ToArray());
                        stream.Write(answer, 0, answer.Length);
                    }
                }
                catch (IOException)
                {
                    // The client has gone.
                }
            }
        }

        /// <summary>
        /// Unframes a request and frames its answer the same way: [size][major][minor], then a
        /// PDES key and the encrypted call (1.1), or the key ID, the call encrypted (2.1 request)
        /// and the answer signed (2.1 answer).
        /// </summary>
        private byte[] Answer(byte[] request)
        {
            byte major = request[4];
            var key = BitConverter.ToUInt32(request, 6);
            var call = PDESDecryptor.DecryptBuffer(request.Skip(10).ToArray(), request.Length - 10, key);
            var offset = major == 2 ? LicSrvDefines.KeyIdBinSize : 0;
            var callSeq = BitConverter.ToUInt32(call, offset);
            var method = (MethodID)call[offset + 5];

            var reply = new MemoryStream();
            var writer = new BinaryWriter(reply);
            writer.Write(callSeq);
            writer.Write((byte)ProxyVersion);
            Reply(method, new MfcArchive(new MemoryStream(call, offset + 6, call.Length - offset - 6), ArchiveOp.load), writer);
            var body = reply.ToArray();

            var packet = new MemoryStream();
            var framer = new BinaryWriter(packet);
            framer.Write(0u);
            framer.Write(major);
            framer.Write((byte)1);
            if (major == 2)
            {
                var signature = _key.SignData(body, CryptoConfig.MapNameToOID("SHA256"));
                framer.Write(_keyId);
                framer.Write((uint)signature.Length);
                framer.Write(signature);
                framer.Write(body);
            }
            else
            {
                framer.Write(key);
                framer.Write(PDESEncryptor.EncryptBuffer(body, body.Length, key));
            }
            framer.Seek(0, SeekOrigin.Begin);
            framer.Write((uint)packet.Length);
            return packet.ToArray();
        }

        private void Reply(MethodID method, MfcArchive arguments, BinaryWriter writer)
        {
            switch (method)
            {
                case MethodID.eGetAccessAllowed:
                    writer.Write(0);
                    break;
                case MethodID.eGetAutoUpdateConfiguration:
                    writer.Write(0);
                    var configuration = new MfcArchive(writer.BaseStream, ArchiveOp.store);
                    configuration.Write(_autoUpdateCCKeyLicenses);
                    configuration.Write(_autoUpdateVoucherLicenses);
                    configuration.Write(_autoUpdateDaysLeft);
                    break;
                case MethodID.eSetAutoUpdateConfiguration:
                    arguments.Read(out _autoUpdateCCKeyLicenses);
                    arguments.Read(out _autoUpdateVoucherLicenses);
                    arguments.Read(out _autoUpdateDaysLeft);
                    writer.Write(0);
                    break;
                case MethodID.eGetRemoteServerVersion:
                    writer.Write(0);
                    writer.Write(6);
                    break;
                case MethodID.eGetRemoteServerVersionEx:
                    writer.Write(0);
                    writer.Write(6);
                    writer.Write(6u);
                    writer.Write(0u);
                    break;
                case MethodID.eGetPublicKey:
                    var blob = _key.ExportCspBlob(false);
                    writer.Write(0);
                    writer.Write(_keyId);
                    writer.Write((uint)blob.Length);
                    writer.Write(blob);
                    writer.Write(0u);
                    break;
                case MethodID.eGetComputerID:
                    writer.Write(0);
                    new MfcArchive(writer.BaseStream, ArchiveOp.store).Write(ComputerID());
                    break;
                default:
                    writer.Write(LicenseRequests.Contains(method) ? (int)LicenseErrors.LICENCE_ILLEGAL_LOCAL_USAGE : IllegalMethodNumber);
                    break;
            }
        }

        private static string ComputerID()
        {
            using (var sha = SHA1.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName))).Replace("-", "").Substring(0, 16);
            }
        }
    }
}
