using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

using NorraVio.LicenseServerInterfaceTypes;

namespace NorraVio
{
    /// <summary>
    /// Serves as its own packet encryptor: the constructor hands this instance to its ProxyManager
    /// as PacketEncryptor, so the proxy and the manager stay paired for the instance's whole life.
    /// </summary>
    class LicenseServerProxy : ILicenseServerProxy, ILicenseServer, IPacketEncryptor, IDisposable
    {
        /// <summary>
        /// Protocol version reported by GetServerVersion; 0 until ObtainServerVersion succeeds.
        /// ObtainPublicKey treats any value of 5 or less as a server without encryption, and only
        /// values of 6 or more lead to the major/minor query.
        /// </summary>
        protected int m_server_version;
        /// <summary>
        /// Major and minor are filled only when the server version is 6 or more; otherwise they
        /// stay 0, and IsLaterThan then compares against 0.0.
        /// </summary>
        protected UInt32 m_server_ver_major;
        protected UInt32 m_server_ver_minor;
        
        /// <summary>
        /// Must be assigned before ObtainPublicKey runs against a server of version 6 or later,
        /// because the constructor leaves m_cryptoManager unset and ObtainPublicKey calls
        /// ImportPublicKeySign on it.
        /// </summary>
        public MCryptoManager CryptoManager
        {
            get { return m_cryptoManager; }
            set { m_cryptoManager = value; }
        }
        /// <summary>
        /// After a successful ObtainPublicKey only the key id is left filled here; the blob and
        /// signature are set back to null once the key has been imported.
        /// </summary>
        public NorraVio.LicenseServerInterfaceTypes.PublicKeyInfo PubKeyInfo
        {
            get { return m_pubKeyInfo; }
            set { m_pubKeyInfo = value; }
        }
        /// <summary>
        /// Read-only view of m_server_version; reflects the last ObtainServerVersion call, and 0
        /// before any call or after a failed one.
        /// </summary>
        public int ServerVersion { get { return m_server_version; } }

        protected NorraVio.LicenseServerInterfaceTypes.PublicKeyInfo m_pubKeyInfo;
        /// <summary>
        /// Kept only through the LicServerData setter so this copy and the ProxyManager's copy stay
        /// the same object; null until first assigned.
        /// </summary>
        LicMgrServerData m_data;
        protected MCryptoManager m_cryptoManager;
        ProxyManager m_proxyManager;

        public LicMgrServerData LicServerData
        {
            get { return m_data; }
            set 
            { 
                // Forwarding to the proxy manager in the same setter matters: assigning m_data
                // alone would leave the manager working with the old server data.
                m_data = value;
                m_proxyManager.LicServerData = m_data;
            }
        }

        public UInt32 VersionMajor
        {
            get { return m_server_ver_major; }
        }

        public UInt32 VersionMinor
        {
            get { return m_server_ver_minor; }
        }

        /// <summary>
        /// Creates the ProxyManager first, because registering this instance as its PacketEncryptor
        /// needs the manager to exist; a fresh PublicKeyInfo is created so RequestPublicKey has a
        /// target to fill.
        /// </summary>
        public LicenseServerProxy()
        {
            m_proxyManager = new ProxyManager();
            m_proxyManager.PacketEncryptor = this;
            m_pubKeyInfo = new PublicKeyInfo();
        }

        /// <summary>
        /// Disposes the owned ProxyManager; the field is not cleared, so calling Dispose twice
        /// calls ProxyManager.Dispose twice.
        /// </summary>
        public void Dispose()
        {
            if (m_proxyManager != null)
            {
                m_proxyManager.Dispose();
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Fetches the server's public key. The reply is laid out as a fixed-size key id, then a
        /// UInt32 blob length and the blob, then a UInt32 signature length and the signature. Both
        /// declared lengths are checked against the bytes still unread before anything is
        /// allocated.
        /// </summary>
        protected virtual int RequestPublicKey(ref LicenseServerInterfaceTypes.PublicKeyInfo o_keyInfo)
        {
            // The key id buffer is allocated, and the blob cleared, before the call, so a failed
            // or empty reply leaves a zeroed id and a null blob rather than data from an earlier
            // request.
            o_keyInfo.m_key_Id = new byte[(uint)LicSrvDefines.KeyIdBinSize];
            o_keyInfo.m_key_blob = null;
            var inPacket = new MPacket();
            var outPacket = new MPacket();
            
            var methodResult = m_proxyManager.InvokeMethod((int)MethodID.eGetPublicKey, ref inPacket, ref outPacket);
            // A negative result or an empty reply ends the method with that result and nothing is
            // parsed; a non-negative result with no data therefore reaches the caller as a success
            // code with no key.
            if (methodResult < 0 || outPacket.Length == 0)
            {
                return methodResult;
            }
            
            // The reader works directly on the reply packet, and the stream's Length and Position
            // drive the bounds checks below.
            BinaryReader r = new BinaryReader(outPacket);
            r.Read(o_keyInfo.m_key_Id, 0, (int)LicSrvDefines.KeyIdBinSize);
            UInt32 dataLength = r.ReadUInt32();
            // Example: a length field of 300 with only 200 bytes left after it fails this check
            // and throws instead of allocating 300 bytes and reading past the data.
            if (dataLength > r.BaseStream.Length - r.BaseStream.Position)
            {
                r.Close();
                throw new EndOfStreamException("Public key length exceeds received data");
            }
            // Only reached when the declared length fits within the remaining bytes, so the
            // allocation is bounded by the size of the reply.
            o_keyInfo.m_key_blob = new byte[dataLength];
            r.Read(o_keyInfo.m_key_blob, 0, (int)dataLength);
            UInt32 dataSignLength = r.ReadUInt32();
            // Same guard for the signature, measured from the position just after the blob.
            if (dataSignLength > r.BaseStream.Length - r.BaseStream.Position)
            {
                r.Close();
                throw new EndOfStreamException("Public key signature length exceeds received data");
            }
            o_keyInfo.m_key_signature = new byte[dataSignLength];
            r.Read(o_keyInfo.m_key_signature, 0, (int)dataSignLength);
            r.Close();
            
            return methodResult;
        }

        /// <summary>
        /// Loads the server's public key into the CryptoManager. It is skipped for versions of 5 or
        /// less, which also covers a version still at 0 because ObtainServerVersion has not run. An
        /// error code from the request is returned as is, and a failed import throws.
        /// </summary>
        public virtual int ObtainPublicKey()
        {
            if (m_server_version <= 5)
            {//old server version (does not support encryption) - no need to obtain public key
                return (int)LicSrvDefines.Codes.eNoError;
            }
            
            // Passes m_pubKeyInfo by reference, so the key id, blob and signature are written
            // straight into the instance's own field.
            var methodResult = RequestPublicKey(ref m_pubKeyInfo);
            if (methodResult != (int)LicSrvDefines.Codes.eNoError)
            {
                return methodResult;
            }
            
            // Only the blob is handed to the crypto manager; the signature read alongside it is
            // not passed here and is cleared below either way.
            if (!m_cryptoManager.ImportPublicKeySign(m_pubKeyInfo.m_key_blob))
            {
                throw new Exception("Error during public key request"); 
            }
            //reset buffers
            m_pubKeyInfo.m_key_blob = null;
            // The key id stays in m_pubKeyInfo after the blob and signature are dropped, so
            // PubKeyInfo still identifies which key was imported.
            m_pubKeyInfo.m_key_signature = null;
           
            return (int)LicSrvDefines.Codes.eNoError;
        }

        /// <summary>
        /// Always returns eNoError here; being virtual, a derived proxy can override it with a real
        /// check.
        /// </summary>
        virtual public int IsAccessAllowed()
        {
            return (int)LicSrvDefines.Codes.eNoError;
        }
        /// <summary>
        /// Checks validity of proxy object. Must be called after creating and connecting
        /// </summary>
        public int ObtainServerVersion()
        {
            // All three version fields are zeroed first, so a failure leaves them at 0 rather than
            // holding values from an earlier server.
            m_server_version = 0;
            m_server_ver_major = 0;
            m_server_ver_minor = 0;
            int version;
            int result_code;
            // The base version is stored only when this first call succeeds, and only that stored
            // value decides whether the extended query follows.
            result_code = GetServerVersion(out version);
            if(result_code >= 0)
            {
                m_server_version = version;
                if(m_server_version >= 6) // newest version: server version + major + minor
                {
                    // The version returned by the extended call goes into the local variable and
                    // is discarded; m_server_version keeps the value from the first call. Its
                    // result code replaces the first one. Example: the server reports 7, so major
                    // and minor come from this call. If it fails, both were already set to 0 by
                    // GetServerVersionEx.
                    result_code = GetServerVersionEx(out version, out m_server_ver_major, out m_server_ver_minor);
                }
            }
            return result_code;
        }
        /// <summary>
        /// Obtains license server version
        /// </summary>
        /// <param name="o_version">lServerVersion receiver</param>
        /// <returns>0 on success, error code otherwise (LicSrvDefines.Codes.eNoError if OK)</returns>
        public int GetServerVersion(out int o_version)
        {
            // Set to 0 first so every return path leaves a defined value, including a successful
            // but empty reply.
            o_version = 0;
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetRemoteServerVersion, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            BinaryReader r = new BinaryReader(outPacket);
            // BinaryReader reads a little-endian 4-byte integer; the reply is expected to start
            // with it.
            o_version = r.ReadInt32();
            r.Close();
            return result;
        }

        /// <summary>
        ///  Obtains license server version
        /// </summary>
        /// <param name="o_version">lServerVersion receiver</param>
        /// <param name="o_major">Server major version receiver</param>
        /// <param name="o_minor">Server minor version receiver</param>
        /// <returns>0 on success, error code otherwise</returns>
        public int GetServerVersionEx(out int o_version, out UInt32 o_major, out UInt32 o_minor)
        {
            o_version = 0;
            o_major = 0;
            o_minor = 0;
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetRemoteServerVersionEx, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }

            BinaryReader r = new BinaryReader(outPacket);
            o_version = r.ReadInt32();
            o_major = r.ReadUInt32();
            o_minor = r.ReadUInt32();
            r.Close();
            return result;
        }

        /// <summary>
        /// Sends the application version and reads one string back as the computer id; o_id stays
        /// null on a failed or empty reply.
        /// </summary>
        public int GetComputerID(out string o_id, UInt32 i_app_version)
        {
            o_id = null;
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            // The request is the raw 4-byte UInt32 written by a BinaryWriter, while the reply is
            // decoded with MfcArchive, so the two directions use different encodings.
            BinaryWriter w = new BinaryWriter(inPacket);
            w.Write(i_app_version);
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetComputerID, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            var mfcAr = new MfcArchive(outPacket, ArchiveOp.load);
            string id;
            mfcAr.Read(out id);
            o_id = id;
            return result;
        }
        /// <summary>
        /// Aquires a license for specified module.
        /// </summary>
        /// <param name="o_id">License receiver</param>
        /// <param name="o_type">License type recevier (LicenseSourceType::euLicenseType value received)</param>
        /// <param name="o_type_ex">License specific type (Floating or Personal)</param>
        /// <param name="o_platform">Platform receiver</param>
        /// <param name="i_module_id">Module to obtain license for</param>
        /// <param name="i_date">Date to obtain license for</param>
        /// <param name="i_local">Local/remote license</param>
        /// <param name="i_ipaddress">Remote machine IP address</param>
        /// <param name="i_allow_reuse">allow reuse license</param>
        public int GetLicenseEx3(ref UInt32 o_id, ref byte o_type, ref byte o_type_ex, ref byte o_platform, ModuleID i_module_id, UInt32 i_date, bool i_local, string i_ipaddress, bool i_allow_reuse)
        {
            // Requests a license for a module. The address sent is always the one returned by
            // Utilities.GetLocalIPAddress. Before any server call, a non-local request fails with
            // eHostResolveError when that address comes back empty.
            string local_ip_addr = "";
            local_ip_addr = Utilities.GetLocalIPAddress();
            // Example: i_local is false and no local address resolves, so eHostResolveError is
            // returned and the server is never contacted. When i_local is true, an empty address
            // is allowed and sent as is.
            if (!i_local && local_ip_addr == "")
            {
                return (int)LicSrvDefines.Codes.eHostResolveError;
            }
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            // Request order: module id as UInt32, date, local flag, address string, reuse flag;
            // the server side has to read the fields in this same order.
            MfcArchive w = new MfcArchive(inPacket, ArchiveOp.store);
            w.Write(i_module_id.ToUInt32());
            w.Write(i_date);
            w.Write(i_local);
            w.Write(local_ip_addr);
            w.Write(i_allow_reuse);
            
            // Only o_id is reset before the call; o_type, o_type_ex and o_platform keep whatever
            // the caller passed in if the call fails or the reply is empty.
            o_id = 0;
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetLicenseEx3, ref inPacket, ref outPacket);
            
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            // Reply layout: a UInt32 license id followed by three single bytes, for type, extended
            // type and platform.
            BinaryReader r = new BinaryReader(outPacket);
            o_id = r.ReadUInt32();
            o_type = r.ReadByte();
            o_type_ex = r.ReadByte();
            o_platform = r.ReadByte();
            r.Close();
            return result;
        }

        /// <summary>
        /// Same request as GetLicenseEx3 without the reuse flag, including the same empty-address
        /// check. The reply body is not read; the caller gets only the code returned by
        /// InvokeMethod.
        /// </summary>
        public int GetDaysLeftEx(ModuleID i_module_id, UInt32 i_date, bool i_local, string i_ipaddress)
        {
            string local_ip_addr = "";
            local_ip_addr = Utilities.GetLocalIPAddress();
            if (!i_local && local_ip_addr == "")
            {
                return (int)LicSrvDefines.Codes.eHostResolveError;
            }
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            MfcArchive w = new MfcArchive(inPacket, ArchiveOp.store);
            w.Write(i_module_id.ToUInt32());
            w.Write(i_date);
            w.Write(i_local);
            w.Write(local_ip_addr);
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetDaysLeftEx, ref inPacket, ref outPacket);
            return result;
        }
        /// <summary>
        /// Obtains days left count for specified module.
        /// </summary>
        /// <param name="o_type">License type recevier (LicenseSourceType::euLicenseType value received)</param>
        /// <param name="o_type_ex">License specific type (Floating or Personal)</param>
        /// <param name="o_platform">Platform receiver</param>
        /// <param name="i_module_id">Module to obtain license for</param>
        /// <param name="i_date">Date to obtain license for</param>
        /// <param name="i_local">Local/remote license</param>
        /// <param name="i_ipaddress">Remote machine IP address</param>
        /// <param name="i_allow_reuse">allow reuse license</param>
        public int GetDaysLeftEx3(ref byte o_type, ref byte o_type_ex, ref byte o_platform, ModuleID i_module_id, UInt32 i_date, bool i_local, string i_ipaddress, bool i_allow_reuse)
        {
            // Sends the GetLicenseEx3 request layout, reuse flag included, under its own MethodID
            // and uses the same empty-address check. It reads back the type, extended type and
            // platform bytes but no license id.
            string local_ip_addr = "";
            local_ip_addr = Utilities.GetLocalIPAddress();
            if (!i_local && local_ip_addr == "")
            {
                return (int)LicSrvDefines.Codes.eHostResolveError;
            }
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            MfcArchive w = new MfcArchive(inPacket, ArchiveOp.store);
            w.Write(i_module_id.ToUInt32());
            w.Write(i_date);
            w.Write(i_local);
            w.Write(local_ip_addr);
            w.Write(i_allow_reuse);
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetDaysLeftEx3, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            // On a failed or empty reply the three ref bytes keep the caller's values, since none
            // of them is reset beforehand.
            BinaryReader r = new BinaryReader(outPacket);
            o_type = r.ReadByte();
            o_type_ex = r.ReadByte();
            o_platform = r.ReadByte();
            r.Close();
            return result;

        }
        /// <summary>
        /// Releases license by lic id
        /// </summary>
        /// <param name="i_id">License</param>
        /// <returns>0 on success, error code otherwise (LicSrvDefines.Codes.eNoError if OK)</returns>
        public int ReleaseLicense(uint i_id)
        {
            // The license id is written as a raw 4-byte UInt32 by a BinaryWriter, here named r;
            // only the result code is returned.
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            BinaryWriter r = new BinaryWriter(inPacket);
            r.Write(i_id);
            int result = m_proxyManager.InvokeMethod((int)MethodID.eReleaseLicense, ref inPacket, ref outPacket);
            return result;
        }
        /// <summary>
        /// Reveal if server requires password before the licenses could be added. (access to server)
        /// </summary>
        /// <param name="o_requires_password">true if server requires authentication</param>
        public int GetRequiresPassword(out bool o_requires_password)
        {
            // Defaults to false, so a failed call or empty reply reads as "no password required".
            o_requires_password = false;
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetRequiresPassword, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            BinaryReader r = new BinaryReader(outPacket);
            // The reply is a single byte decoded by BinaryReader.ReadBoolean, where any non-zero
            // byte means true.
            o_requires_password = r.ReadBoolean();
            r.Close();
            return result;
        }

        /// <summary>
        /// Adds licenses presented in provided license file to server.
        /// </summary>
        /// <param name="i_password">Password for protected licenses or blank string, must not be NULL.</param>
        /// <returns>0 on success, error code otherwise (LicSrvDefines.Codes.eNoError if OK)</returns>
        public int AddLicenses(string i_password)
        {
            // Sends only the password string; the doc comment's rule that it must not be null
            // carries over to the MfcArchive write.
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            MfcArchive ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(i_password); // writes string with length to a buffer of parent archive !!!
            int result = m_proxyManager.InvokeMethod((int)MethodID.eAddLicenses, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Sends session id, system id and the XML text as three archive strings in that order;
        /// only the result code comes back.
        /// </summary>
        public int AddLicenseRemoteXML(string i_session_id, string i_system_id, string i_xml)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            MfcArchive ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(i_session_id); // writes string with length to a buffer of parent archive !!!
            ar.Write(i_system_id);
            ar.Write(i_xml);
            int result = m_proxyManager.InvokeMethod((int)MethodID.eAddLicenseRemoteXML, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Sends one piece of license data for a session: session id, system id, the size, the data
        /// only when the size is non-zero, then the i_last flag. Calls sharing a session id go
        /// together, and AddLicenseRemoteFinalize completes them.
        /// </summary>
        public int AddLicenseRemote(string i_session_id, string i_system_id, byte[] i_data, UInt32 i_size, bool i_last)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            var ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(i_session_id); // writes string with length to a buffer of parent archive !!!
            ar.Write(i_system_id);
            // The size goes ahead of the data, and a size of 0 skips the data write entirely, so
            // the flag follows the size directly; the caller must keep i_size in step with i_data.
            ar.Write(i_size);
            if(i_size != 0 )
            {
                ar.Write(i_data);
            }
            ar.Write(i_last);
            int result = m_proxyManager.InvokeMethod((int)MethodID.eAddLicenseRemote, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Completes a remote add session and appends to o_list_not_added the module ids the server
        /// reports. The list is not cleared first, and it is left untouched on a failed or empty
        /// reply.
        /// </summary>
        public int AddLicenseRemoteFinalize(string i_session_id, List<ModuleID> o_list_not_added)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            // The new timeout stays on the shared proxy manager after this call, since nothing
            // here restores it.
            m_proxyManager.TimeOut = 10000; // 10 sec.
            BinaryWriter w = new BinaryWriter(inPacket);
            // Unlike AddLicenseRemote, the session id goes through BinaryWriter.Write(string),
            // which uses a 7-bit encoded length prefix followed by UTF-8 bytes, not the MfcArchive
            // string format.
            w.Write(i_session_id);
            int result = m_proxyManager.InvokeMethod((int)MethodID.eAddLicenseRemoteFinalize, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            BinaryReader r = new BinaryReader(outPacket);
            if(r.BaseStream.Length > 0)
            {
                // Reply: a UInt16 count, then that many UInt32 module ids. Example: a count of 2
                // followed by two ids adds two ModuleID entries.
                UInt16 cnt = r.ReadUInt16();
                for (UInt16 i = 0; i < cnt; i++)
                {
                    ModuleID id = new ModuleID(r.ReadUInt32());
                    o_list_not_added.Add(id);
                }                
            }
            return result;
        }

        /// <summary>
        /// Sends a file path string to the server; the path is only passed along here, never opened
        /// locally.
        /// </summary>
        public int AddLicensesFromKeyFile(string i_file_path)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            MfcArchive ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(i_file_path); // writes string with length to a buffer of parent archive !!!
            int result = m_proxyManager.InvokeMethod((int)MethodID.eAddLicensesFromKeyFile, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Reads one archive string as the reset code; on failure or an empty reply the ref string
        /// keeps what the caller passed.
        /// </summary>
        public int GetClockTamperResetCode(ref string o_reset_code)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetClockTamperResetCode, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            var ar = new MfcArchive(outPacket, ArchiveOp.load);
            ar.Read(out o_reset_code);
            return result;
        }
        /// <summary>
        /// Renews license with specified date (extends licensing period).
        /// </summary>
        /// <param name="i_id">License ID obtained by license acquire</param>
        /// <param name="i_date">Date to renew</param>
        /// <returns>0 on success, error code otherwise (LicSrvDefines.Codes.eNoError if OK)</returns>
        public int UpdateLicense(uint i_id, UInt32 i_date)
        {
            // Writes id and date as two raw 4-byte values with a BinaryWriter, 8 bytes in all;
            // only the result code is returned.
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            BinaryWriter w = new BinaryWriter(inPacket);
            w.Write(i_id);
            w.Write(i_date);
            int result = m_proxyManager.InvokeMethod((int)MethodID.eUpdateLicense, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Newest user query. The request is module, platform, license type, product key type, the
        /// product key when that type is non-zero, and the usage-counter flag. The reply carries
        /// connected users with system ids and then blocked users; everything is appended to the
        /// lists inside io_module_use_info.
        /// </summary>
        public int GetUsers5(NorraVio.LicenseServerInterfaceTypes.ModuleUseInfo io_module_use_info)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            var ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(io_module_use_info.m_module);
            ar.Write(io_module_use_info.m_platform);
            ar.Write(io_module_use_info.m_licenseType);
            ar.Write(io_module_use_info.m_product_key_type);
            // A product key type of 0 means no key field follows, so the server must apply the
            // same test when it reads the request.
            if (io_module_use_info.m_product_key_type != 0)
            {
                ar.Write(io_module_use_info.m_product_key);
            }
            // Only the usage-counter flag is sent here, never a counter value, whereas the delete,
            // enable and set-days calls also send the value when the flag is set.
            ar.Write(io_module_use_info.m_usage_counter_present);

            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetUsers5, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            string user;
            string pcName;
            string ipAddress = string.Empty;
            string systemID;
            int count;
            // Connected-user records arrive as user, PC name, IP address, system id, in that
            // order. This is not the order used by GetUsersList2, which puts the user name last.
            var resAr = new MfcArchive(outPacket, ArchiveOp.load);
            resAr.Read(out count);
            for (int i = 0; i < count; ++i)
            {
                resAr.Read(out user);
                resAr.Read(out pcName);
                resAr.Read(out ipAddress);
                resAr.Read(out systemID);
                io_module_use_info.m_users.Add(user);
                // One entry is added to m_users and one to m_resolved_users per user, so the two
                // lists stay index-aligned if they started the same length; the resolved name is
                // left empty for other code to fill.
                io_module_use_info.m_resolved_users.Add(String.Empty);
                io_module_use_info.m_connected_users.Add(new ConnectedUserInfoEx(user, pcName, ipAddress, systemID));
            }
            int count_blocked;
            // The blocked section has its own count and no system id per record, so it is built
            // from the three-argument ConnectedUserInfo.
            resAr.Read(out count_blocked);
            for (int i = 0; i < count_blocked; ++i)
            {
                resAr.Read(out user);
                resAr.Read(out pcName);
                resAr.Read(out ipAddress);
                io_module_use_info.m_blocked_users.Add(new ConnectedUserInfo(user, pcName, ipAddress));
            }
            return result;
        }

        /// <summary>
        /// Sends the same request fields as GetUsers5, but under its own MethodID. The reply's
        /// connected users lack a system id, so each is wrapped from a plain ConnectedUserInfo.
        /// </summary>
        public int GetUsers4(NorraVio.LicenseServerInterfaceTypes.ModuleUseInfo io_module_use_info)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            MfcArchive ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(io_module_use_info.m_module);
            ar.Write(io_module_use_info.m_platform);
            ar.Write(io_module_use_info.m_licenseType);
            ar.Write(io_module_use_info.m_product_key_type);
            if (io_module_use_info.m_product_key_type != 0)
            {
                ar.Write(io_module_use_info.m_product_key);
            }
            ar.Write(io_module_use_info.m_usage_counter_present);
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetUsers4, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            string user;
            string pcName;
            string ipAddress = string.Empty;
            int count;
            var resAr = new MfcArchive(outPacket, ArchiveOp.load);
            resAr.Read(out count);
            for (int i = 0; i < count; ++i)
            {
                resAr.Read(out user);
                resAr.Read(out pcName);
                resAr.Read(out ipAddress);
                io_module_use_info.m_users.Add(user);
                io_module_use_info.m_resolved_users.Add(String.Empty);
                io_module_use_info.m_connected_users.Add(new ConnectedUserInfoEx(new ConnectedUserInfo(user, pcName, ipAddress)));
            }
            int count_blocked;
            resAr.Read(out count_blocked);
            for (int i = 0; i < count_blocked; ++i)
            {
                resAr.Read(out user);
                resAr.Read(out pcName);
                resAr.Read(out ipAddress);
                io_module_use_info.m_blocked_users.Add(new ConnectedUserInfo(user, pcName, ipAddress));
            }
            return result;
        }

        /// <summary>
        /// Sends the same request as GetUsers4. The reply is only a count and user names, with no
        /// PC, address or blocked section, so m_connected_users and m_blocked_users are left alone.
        /// </summary>
        public int GetUsers3(NorraVio.LicenseServerInterfaceTypes.ModuleUseInfo io_module_use_info)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            MfcArchive ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(io_module_use_info.m_module);
            ar.Write(io_module_use_info.m_platform);
            ar.Write(io_module_use_info.m_licenseType);
            ar.Write(io_module_use_info.m_product_key_type);
            if (io_module_use_info.m_product_key_type != 0)
            {
                ar.Write(io_module_use_info.m_product_key);
            }
            ar.Write(io_module_use_info.m_usage_counter_present);
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetUsers3, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            string user = string.Empty;
            int count;
            var resAr = new MfcArchive(outPacket, ArchiveOp.load);
            resAr.Read(out count);
            for (int i = 0; i < count; ++i)
            {
                resAr.Read(out user);
                io_module_use_info.m_users.Add(user);
                io_module_use_info.m_resolved_users.Add(String.Empty);
            }
            return result;

        }

        /// <summary>
        /// Sends module, platform, product key type and the key when the type is non-zero. License
        /// type and the usage-counter flag are absent, which is the difference from GetUsers3.
        /// </summary>
        public int GetUsers2(NorraVio.LicenseServerInterfaceTypes.ModuleUseInfo io_module_use_info)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            MfcArchive ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(io_module_use_info.m_module);
            ar.Write(io_module_use_info.m_platform);
            ar.Write(io_module_use_info.m_product_key_type);
            if (io_module_use_info.m_product_key_type != 0)
            {
                ar.Write(io_module_use_info.m_product_key);
            }
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetUsers2, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            string user;
            int count;
            var resAr = new MfcArchive(outPacket, ArchiveOp.load);
            resAr.Read(out count);
            for (int i = 0; i < count; ++i)
            {
                resAr.Read(out user);
                io_module_use_info.m_users.Add(user);
                io_module_use_info.m_resolved_users.Add(String.Empty);
            }
            return result;
        }

        /// <summary>
        /// Oldest user query: only module and platform are sent, and the reply is a count followed
        /// by user names.
        /// </summary>
        public int GetUsers(NorraVio.LicenseServerInterfaceTypes.ModuleUseInfo io_module_use_info)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            MfcArchive in_ar = new MfcArchive(inPacket, ArchiveOp.store);
            in_ar.Write(io_module_use_info.m_module);
            in_ar.Write(io_module_use_info.m_platform);

            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetUsers, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            string user;
            int count;
            var resAr = new MfcArchive(outPacket, ArchiveOp.load);
            resAr.Read(out count);
            for (int i = 0; i < count; ++i)
            {
                resAr.Read(out user);
                io_module_use_info.m_users.Add(user);
                io_module_use_info.m_resolved_users.Add(String.Empty);
            }
            return result;
        }

        /// <summary>
        /// Looks up a custom property by module, type and property name and returns one string; the
        /// ref o_value is left as passed when the call fails.
        /// </summary>
        public int GetLicenseCustomPropertyValue(ref string o_value, ModuleID i_module, uint i_type, string i_property_name)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            MfcArchive ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(i_module.ToUInt32());
            ar.Write(i_type);
            ar.Write(i_property_name);
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetLicenseCustomPropertyValue, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            var resAr = new MfcArchive(outPacket, ArchiveOp.load);
            resAr.Read(out o_value);
            return result;
        }

        /// <summary>
        /// Same lookup keyed by a license id instead of module and type.
        /// </summary>
        public int GetLicenseCustomPropertyValue2(ref string o_value, uint i_id, string i_property_name)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            MfcArchive ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(i_id);
            ar.Write(i_property_name);
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetLicenseCustomPropertyValue2, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            var resAr = new MfcArchive(outPacket, ArchiveOp.load);
            resAr.Read(out o_value);
            return result;

        }

        /// <summary>
        /// Reply is a UInt32 count followed by that many strings, appended to o_values without
        /// clearing it first.
        /// </summary>
        public int GetLicenseCustomPropertyValues(List<string> o_values, ModuleID i_module, string i_property_name)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            MfcArchive ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(i_module.ToUInt32());
            ar.Write(i_property_name);
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetLicenseCustomPropertyValues, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            var resAr = new MfcArchive(outPacket,ArchiveOp.load);
            UInt32 cnt;
            resAr.Read(out cnt);
            for (UInt32 i = 0; i < cnt; ++i)
            {
                string val;
                resAr.Read(out val);
                o_values.Add(val);
            }
            return result;
        }

        /// <summary>
        /// Oldest license listing: per entry a module id, the license info, last date, usage count
        /// and deleted flag. The list is appended to, not cleared.
        /// </summary>
        public int GetLicensesInfo(List<ServerLicencesData> io_Licences)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            // The 20-second timeout is left on the shared proxy manager after this call, so later
            // calls that set no timeout of their own run with it too.
            m_proxyManager.TimeOut = 20000; // 20 sec.
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetLicensesInfo, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            var ar = new MfcArchive(outPacket, ArchiveOp.load);
            UInt32 cnt;
            ar.Read(out cnt);
            for (UInt32 i = 0; i < cnt; ++i)
            {
                ServerLicencesData sld = new ServerLicencesData();
                UInt32 idValue;
                ar.Read(out idValue);
                sld.m_ModuleID = new ModuleID(idValue);
                ar.Read(out sld.m_LicenceInfo);
                ar.Read(out sld.m_LastDate);
                ar.Read(out sld.m_UsageCount);
                ar.Read(out sld.m_Deleted);
                // This reply has no enabled field, so every entry is reported as enabled;
                // GetLicensesInfo2 and later read the real value.
                sld.m_Enabled = true;
                io_Licences.Add(sld);
            }
            return result;
        }

        /// <summary>
        /// Adds the enabled flag after the deleted flag; otherwise the same as GetLicensesInfo.
        /// </summary>
        public int GetLicensesInfo2(List<ServerLicencesData> io_Licences)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            m_proxyManager.TimeOut = 20000; // 20 sec.
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetLicensesInfo2, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            var ar = new MfcArchive(outPacket, ArchiveOp.load);
            UInt32 cnt;
            ar.Read(out cnt);
            for (UInt32 i = 0; i < cnt; ++i)
            {
                ServerLicencesData sld = new ServerLicencesData();
                UInt32 idValue;
                ar.Read(out idValue);
                sld.m_ModuleID = new ModuleID(idValue);
                ar.Read(out sld.m_LicenceInfo);
                ar.Read(out sld.m_LastDate);
                ar.Read(out sld.m_UsageCount);
                ar.Read(out sld.m_Deleted);
                ar.Read(out sld.m_Enabled);
                io_Licences.Add(sld);
            }
            return result;
        }

        /// <summary>
        /// Adds custom properties after the enabled flag: a UInt32 count, then name and value
        /// string pairs, stored in a fresh dictionary per license.
        /// </summary>
        public int GetLicensesInfo3(List<ServerLicencesData> io_Licences)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            m_proxyManager.TimeOut = 20000; // 20 sec.
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetLicensesInfo3, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            var ar = new MfcArchive(outPacket, ArchiveOp.load);
            UInt32 cnt;
            ar.Read(out cnt);
            for (UInt32 i = 0; i < cnt; ++i)
            {
                ServerLicencesData sld = new ServerLicencesData();
                UInt32 idValue;
                ar.Read(out idValue);
                sld.m_ModuleID = new ModuleID(idValue);
                ar.Read(out sld.m_LicenceInfo);
                ar.Read(out sld.m_LastDate);
                ar.Read(out sld.m_UsageCount);
                ar.Read(out sld.m_Deleted);
                ar.Read(out sld.m_Enabled);
                sld.m_custom_properties = new Dictionary<string, string>();
                UInt32 propertiesCnt = 0;
                ar.Read(out propertiesCnt);
                for (UInt32 j = 0; j < propertiesCnt; ++j)
                {
                    string propertyName;
                    ar.Read(out propertyName);
                    string propertyValue;
                    ar.Read(out propertyValue);
                    // Assigning through the indexer means a property name that repeats within one
                    // license keeps the last value read instead of throwing.
                    sld.m_custom_properties[propertyName] = propertyValue;
                }
                io_Licences.Add(sld);
            }
            return result;
        }

        /// <summary>
        /// Adds the product key type after the custom properties and reads the key only when that
        /// type is non-zero, matching how the request side writes keys.
        /// </summary>
        public int GetLicensesInfo4(List<ServerLicencesData> io_Licences)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            m_proxyManager.TimeOut = 20000; // 20 sec.
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetLicensesInfo4, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            var ar = new MfcArchive(outPacket, ArchiveOp.load);
            UInt32 cnt;
            ar.Read(out cnt);
            for (UInt32 i = 0; i < cnt; ++i)
            {
                ServerLicencesData sld = new ServerLicencesData();
                UInt32 idValue;
                ar.Read(out idValue);
                sld.m_ModuleID = new ModuleID(idValue);
                ar.Read(out sld.m_LicenceInfo);
                ar.Read(out sld.m_LastDate);
                ar.Read(out sld.m_UsageCount);
                ar.Read(out sld.m_Deleted);
                ar.Read(out sld.m_Enabled);
                sld.m_custom_properties = new Dictionary<string, string>();
                UInt32 propertiesCnt = 0;
                ar.Read(out propertiesCnt);
                for (UInt32 j = 0; j < propertiesCnt; ++j)
                {
                    string propertyName;
                    ar.Read(out propertyName);
                    string propertyValue;
                    ar.Read(out propertyValue);
                    sld.m_custom_properties[propertyName] = propertyValue;                    
                }
                ar.Read(out sld.m_product_key_type);
                if (sld.m_product_key_type != 0)
                {
                    ar.Read(out sld.m_product_key);
                }
                io_Licences.Add(sld);
            }
            return result;
        }

        /// <summary>
        /// Adds the usage-counter flag after the product key fields, followed by the counter value
        /// only when the flag is true; otherwise m_usage_counter_value keeps its default.
        /// </summary>
        public int GetLicensesInfo5(List<ServerLicencesData> io_Licences)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            m_proxyManager.TimeOut = 20000; // 20 sec.
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetLicensesInfo5, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            var ar = new MfcArchive(outPacket, ArchiveOp.load);
            UInt32 cnt;
            ar.Read(out cnt);
            for (UInt32 i = 0; i < cnt; ++i)
            {
                ServerLicencesData sld = new ServerLicencesData();
                UInt32 idValue;
                ar.Read(out idValue);
                sld.m_ModuleID = new ModuleID(idValue);
                ar.Read(out sld.m_LicenceInfo);
                ar.Read(out sld.m_LastDate);
                ar.Read(out sld.m_UsageCount);
                ar.Read(out sld.m_Deleted);
                ar.Read(out sld.m_Enabled);
                sld.m_custom_properties = new Dictionary<string, string>();
                UInt32 propertiesCnt = 0;
                ar.Read(out propertiesCnt);
                for (UInt32 j = 0; j < propertiesCnt; ++j)
                {
                    string propertyName;
                    ar.Read(out propertyName);
                    string propertyValue;
                    ar.Read(out propertyValue);
                    sld.m_custom_properties[propertyName] = propertyValue;
                }
                ar.Read(out sld.m_product_key_type);
                if (sld.m_product_key_type != 0)
                {
                    ar.Read(out sld.m_product_key);
                }
                ar.Read(out sld.m_usage_counter_present);
                if(sld.m_usage_counter_present)
                {
                    ar.Read(out sld.m_usage_counter_value);
                }
                io_Licences.Add(sld);
            }
            return result;
        }

        /// <summary>
        /// Same layout as GetLicensesInfo5 plus a storage version read as the last field of each
        /// entry.
        /// </summary>
        public int GetLicensesInfo6(List<ServerLicencesData> io_Licences)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            m_proxyManager.TimeOut = 20000; // 20 sec.
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetLicensesInfo6, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            var ar = new MfcArchive(outPacket, ArchiveOp.load);
            UInt32 cnt;
            ar.Read(out cnt);
            for (UInt32 i = 0; i < cnt; ++i)
            {
                ServerLicencesData sld = new ServerLicencesData();
                UInt32 idValue;
                ar.Read(out idValue);
                sld.m_ModuleID = new ModuleID(idValue);
                ar.Read(out sld.m_LicenceInfo);
                ar.Read(out sld.m_LastDate);
                ar.Read(out sld.m_UsageCount);
                ar.Read(out sld.m_Deleted);
                ar.Read(out sld.m_Enabled);
                sld.m_custom_properties = new Dictionary<string, string>();
                UInt32 propertiesCnt = 0;
                ar.Read(out propertiesCnt);
                for (UInt32 j = 0; j < propertiesCnt; ++j)
                {
                    string propertyName;
                    ar.Read(out propertyName);
                    string propertyValue;
                    ar.Read(out propertyValue);
                    sld.m_custom_properties[propertyName] = propertyValue;
                }
                ar.Read(out sld.m_product_key_type);
                if (sld.m_product_key_type != 0)
                {
                    ar.Read(out sld.m_product_key);
                }
                ar.Read(out sld.m_usage_counter_present);
                if(sld.m_usage_counter_present)
                {
                    ar.Read(out sld.m_usage_counter_value);
                }
                ar.Read(out sld.m_storage_version);
                io_Licences.Add(sld);
            }
            return result;
        }

        /// <summary>
        /// Deletes license.
        /// </summary>
        /// <param name="sld">Details of license to be deleted</param>
        /// <param name="i_permanently">May be used to delete license permanently if floating</param>
        /// <returns>0 on success, error code otherwise (LicSrvDefines.Codes.eNoError if OK)</returns>
        public int DeleteLicense(LicenseServerInterfaceTypes.ServerLicencesData sld, bool i_permanently)
        {
            // Identifies the license by module id and license info alone, followed by the
            // permanent flag.
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            var ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(sld.m_ModuleID.ToUInt32());
            ar.Write(sld.m_LicenceInfo);
            ar.Write(i_permanently);
            m_proxyManager.TimeOut = 20000; // 20 sec.
            int result = m_proxyManager.InvokeMethod((int)MethodID.eDeleteLicense, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Inserts the product key type, and the key when the type is non-zero, between the license
        /// info and the permanent flag.
        /// </summary>
        public int DeleteLicense2(LicenseServerInterfaceTypes.ServerLicencesData sld, bool i_permanently)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            var ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(sld.m_ModuleID.ToUInt32());
            ar.Write(sld.m_LicenceInfo);
            ar.Write(sld.m_product_key_type);
            if (sld.m_product_key_type != 0)
            {
                ar.Write(sld.m_product_key);
            }
            ar.Write(i_permanently);
            m_proxyManager.TimeOut = 20000; // 20 sec.
            int result = m_proxyManager.InvokeMethod((int)MethodID.eDeleteLicense2, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Extends DeleteLicense2 with the usage-counter flag and value, written after the
        /// permanent flag, not before it; moving either field would shift every later field on the
        /// server side.
        /// </summary>
        public int DeleteLicense3(LicenseServerInterfaceTypes.ServerLicencesData sld, bool i_permanently)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            var ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(sld.m_ModuleID.ToUInt32());
            ar.Write(sld.m_LicenceInfo);
            ar.Write(sld.m_product_key_type);
            if (sld.m_product_key_type != 0)
            {
                ar.Write(sld.m_product_key);
            }
            ar.Write(i_permanently);
            ar.Write(sld.m_usage_counter_present);
            if(sld.m_usage_counter_present)
            {
                ar.Write(sld.m_usage_counter_value);
            }
            m_proxyManager.TimeOut = 20000; // 20 sec.
            int result = m_proxyManager.InvokeMethod((int)MethodID.eDeleteLicense3, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Deletes several licenses in one call. It writes the list count as an int, then per
        /// license the same identifying fields as DeleteLicense3 but without a permanent flag. An
        /// empty list still sends a count of 0 and makes the call.
        /// </summary>
        public int DeleteLicenses(List<ServerLicencesData> i_sld_list)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            var ar = new MfcArchive(inPacket, ArchiveOp.store);
            // LINQ Count() returns an int, so the archive gets the int overload here, where other
            // list replies in this class carry UInt32 counts.
            ar.Write(i_sld_list.Count());
            foreach (var license in i_sld_list)
            {
                ar.Write(license.m_ModuleID.ToUInt32());
                ar.Write(license.m_LicenceInfo);
                ar.Write(license.m_product_key_type);
                if (license.m_product_key_type != 0)
                {
                    ar.Write(license.m_product_key);
                }
                ar.Write(license.m_usage_counter_present);
                if (license.m_usage_counter_present)
                {
                    ar.Write(license.m_usage_counter_value);
                }
            }
            m_proxyManager.TimeOut = 20000; // 20 sec.
            int result = m_proxyManager.InvokeMethod((int)MethodID.eDeleteLicenses, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Identifies the license by module id and license info and appends the enable flag; only
        /// the result code is returned.
        /// </summary>
        public int EnableLicense(LicenseServerInterfaceTypes.ServerLicencesData sld, bool i_enable)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            var ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(sld.m_ModuleID.ToUInt32());
            ar.Write(sld.m_LicenceInfo);
            ar.Write(i_enable);
            int result = m_proxyManager.InvokeMethod((int)MethodID.eEnableLicense, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Here the enable flag comes before the product key fields, where DeleteLicense2 writes
        /// its permanent flag after them, so the two layouts are not interchangeable.
        /// </summary>
        public int EnableLicense2(LicenseServerInterfaceTypes.ServerLicencesData sld, bool i_enable)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            var ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(sld.m_ModuleID.ToUInt32());
            ar.Write(sld.m_LicenceInfo);
            ar.Write(i_enable);
            ar.Write(sld.m_product_key_type);
            if(sld.m_product_key_type != 0)
            {
                ar.Write(sld.m_product_key);
            }
            int result = m_proxyManager.InvokeMethod((int)MethodID.eEnableLicense2, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Same as EnableLicense2 with the usage-counter flag and, when set, its value at the end.
        /// </summary>
        public int EnableLicense3(LicenseServerInterfaceTypes.ServerLicencesData sld, bool i_enable)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            var ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(sld.m_ModuleID.ToUInt32());
            ar.Write(sld.m_LicenceInfo);
            ar.Write(i_enable);
            ar.Write(sld.m_product_key_type);
            if (sld.m_product_key_type != 0)
            {
                ar.Write(sld.m_product_key);
            }
            ar.Write(sld.m_usage_counter_present);
            if(sld.m_usage_counter_present)
            {
                ar.Write(sld.m_usage_counter_value);
            }                    
            int result = m_proxyManager.InvokeMethod((int)MethodID.eEnableLicense3, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Sends module id and day count; there is no license info or key field, so the server must
        /// select the license by module alone.
        /// </summary>
        public int SetDaysLeft(ModuleID i_module, UInt32 i_days_left)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            MfcArchive ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(i_module.ToUInt32());
            ar.Write(i_days_left);
            int result = m_proxyManager.InvokeMethod((int)MethodID.eSetDaysLeft, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Adds product key type and optional key after the day count.
        /// </summary>
        public int SetDaysLeft2(LicenseServerInterfaceTypes.ServerLicencesData sld, UInt32 i_days_left)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            MfcArchive ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(sld.m_ModuleID.ToUInt32());
            ar.Write(i_days_left);
            ar.Write(sld.m_product_key_type);
            if(sld.m_product_key_type != 0)
            {
                ar.Write(sld.m_product_key);
            }
            int result = m_proxyManager.InvokeMethod((int)MethodID.eSetDaysLeft2, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Adds the usage-counter flag and optional value after the key fields.
        /// </summary>
        public int SetDaysLeft3(LicenseServerInterfaceTypes.ServerLicencesData sld, UInt32 i_days_left)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            var ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(sld.m_ModuleID.ToUInt32());
            ar.Write(i_days_left);
            ar.Write(sld.m_product_key_type);
            if (sld.m_product_key_type != 0)
            {
                ar.Write(sld.m_product_key);
            }
            ar.Write(sld.m_usage_counter_present);
            if(sld.m_usage_counter_present)
            {
                ar.Write(sld.m_usage_counter_value);
            }
            int result = m_proxyManager.InvokeMethod((int)MethodID.eSetDaysLeft3, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Asks the server to auto-update one license. The request is key, system id, major, minor
        /// and license version, followed by two checksum arrays written element by element. The
        /// server's UInt32 response is read into o_response, which is 0 when nothing is read.
        /// </summary>
        public int AutoUpdateLicence(out uint o_response, NorraVio.LicenseServerInterfaceTypes.AutoUpdateRequestData i_request)
        {
            o_response = 0;
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            var ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(i_request.CCKey);
            ar.Write(i_request.SystemID);
            ar.Write(i_request.Major);
            ar.Write(i_request.Minor);
            ar.Write(i_request.LicVersion);
            // Exactly AutoUpdateLicenseChecksumSize elements of each array are written, so
            // Checksum and ChecksumCheck must both hold at least that many or indexing throws; any
            // elements beyond that are not sent.
            for (int i = 0; i < (int)LicSrvDefines.AutoUpdateLicenseChecksumSize; ++i)
            {
                ar.Write(i_request.Checksum[i]);
            }
            for (int i = 0; i < (int)LicSrvDefines.AutoUpdateLicenseChecksumSize; ++i)
            {
                ar.Write(i_request.ChecksumCheck[i]);
            }
            m_proxyManager.TimeOut = 20000; // 20 sec.
            
            int result = m_proxyManager.InvokeMethod((int)MethodID.eAutoUpdateLicense, ref inPacket, ref outPacket);
            
            // && binds tighter than ||, so this returns early on a negative result other than
            // eLicenseAutoUpdateFailed, or on an empty reply. A result equal to
            // eLicenseAutoUpdateFailed still has its response decoded and is returned together
            // with that response.
            if (result < 0 && result != (int)LicSrvDefines.Codes.eLicenseAutoUpdateFailed || outPacket.Length == 0)
            {
                return result;
            }
            
            var resAr = new MfcArchive(outPacket, ArchiveOp.load);
            resAr.Read(out o_response);
            return result;
        }

        /// <summary>
        /// Triggers auto-update on the server and collects three result lists: keys, responses and
        /// per-key result codes. The early-exit rule matches AutoUpdateLicence, so
        /// eLicenseAutoUpdateFailed still fills the lists.
        /// </summary>
        public int AutoUpdateCCKLicences(List<string> o_ccks, List<UInt32> o_responses, List<int> o_results)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            // The 120-second timeout stays set on the shared proxy manager afterwards.
            m_proxyManager.TimeOut = 120000; // 120 sec.                                    
            int result = m_proxyManager.InvokeMethod((int)MethodID.eAutoUpdateCCKLicences, ref inPacket, ref outPacket);
            if (result < 0 && result != (int)LicSrvDefines.Codes.eLicenseAutoUpdateFailed || outPacket.Length == 0)
            {
                return result;
            }
            var ar = new MfcArchive(outPacket, ArchiveOp.load);
            UInt32 num;
            // Each of the three sections carries its own UInt32 count, so nothing here forces the
            // lists to come out the same length. Entries are appended to whatever the lists
            // already hold.
            ar.Read(out num);
            for (UInt32 i = 0; i < num; ++i)
            {
                string cck;
                ar.Read(out cck);
                o_ccks.Add(cck);
            }
            ar.Read(out num);
            for (UInt32 i = 0; i < num; ++i)
            {
                UInt32 response;
                ar.Read(out response);
                o_responses.Add(response);
            }
            ar.Read(out num);
            for (UInt32 i = 0; i < num; ++i)
            {
                int res;
                ar.Read(out res);
                o_results.Add(res);
            }
            return result;
        }

        /// <summary>
        /// All outputs are set before the call, so a failed call or empty reply yields false, false
        /// and 0 days.
        /// </summary>
        public int GetAutoUpdateConfiguration(out bool o_autoupdate_cckey_licenses, out bool o_autoupdate_voucher_licenses, out UInt64 o_autoupdate_licenses_days_left)
        {
            o_autoupdate_cckey_licenses = false;
            o_autoupdate_voucher_licenses = false;
            o_autoupdate_licenses_days_left = 0;

            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();

            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetAutoUpdateConfiguration, ref inPacket, ref outPacket);

            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            var ar = new MfcArchive(outPacket, ArchiveOp.load);
            ar.Read(out o_autoupdate_cckey_licenses);
            ar.Read(out o_autoupdate_voucher_licenses);
            ar.Read(out o_autoupdate_licenses_days_left);
            return result;
        }

        /// <summary>
        /// Writes the two flags and the 64-bit day count in the same order
        /// GetAutoUpdateConfiguration reads them back.
        /// </summary>
        public int SetAutoUpdateConfiguration(bool i_autoupdate_cckey_licenses, bool i_autoupdate_voucher_licenses, UInt64 i_autoupdate_licenses_days_left)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            var ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(i_autoupdate_cckey_licenses);
            ar.Write(i_autoupdate_voucher_licenses);
            ar.Write(i_autoupdate_licenses_days_left);
            int result = m_proxyManager.InvokeMethod((int)MethodID.eSetAutoUpdateConfiguration, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Sends a system id; the answer is carried only in the returned code, with no reply body
        /// read.
        /// </summary>
        public int GetAccessAllowed(string i_systemid)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            MfcArchive ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(i_systemid);
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetAccessAllowed, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Fills three lists from one reply: connected, blocked and allowed, each section led by
        /// its own UInt32 count. Nothing is cleared first; a failed or empty reply adds nothing.
        /// </summary>
        public int GetUsersList2(List<ConnectedUserInfoEx> o_userlistConnected, List<ConnectedUserInfo> o_userlistBlocked, List<ConnectedUserInfo> o_userlistAllowed)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetUsersList2, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            var ar = new MfcArchive(outPacket, ArchiveOp.load);
            UInt32 cnt;
            ar.Read(out cnt);
            for (UInt32 i = 0; i < cnt; ++i)
            {
                // Connected records are PC name, IP address, system id, user name, then the
                // allowed flag. The user name here comes after the system id, unlike in GetUsers5.
                ConnectedUserInfoEx cui = new ConnectedUserInfoEx();
                string s;
                ar.Read(out s);
                cui.PCName = s;
                ar.Read(out s);
                cui.IPAddress = s;
                ar.Read(out s);
                cui.SystemID = s;
                ar.Read(out s);
                cui.UserName = s;
                bool b;
                ar.Read(out b);
                cui.ConnectionAllowed = b;
                o_userlistConnected.Add(cui);
            }
            // blocked
            ar.Read(out cnt);
            for (UInt32 i = 0; i < cnt; ++i)
            {
                // Blocked and allowed records carry no user name: PC name, IP address, system id,
                // allowed flag.
                ConnectedUserInfo cui = new ConnectedUserInfo();
                string s;
                ar.Read(out s);
                cui.PCName = s;
                ar.Read(out s);
                cui.IPAddress = s;
                ar.Read(out s);
                cui.SystemID = s;
                bool b;
                ar.Read(out b);
                cui.ConnectionAllowed = b;
                o_userlistBlocked.Add(cui);
            }
            // allowed
            ar.Read(out cnt);
            for (UInt32 i = 0; i < cnt; ++i)
            {
                ConnectedUserInfo cui = new ConnectedUserInfo();
                string s;
                ar.Read(out s);
                cui.PCName = s;
                ar.Read(out s);
                cui.IPAddress = s;
                ar.Read(out s);
                cui.SystemID = s;
                bool b;
                ar.Read(out b);
                cui.ConnectionAllowed = b;
                o_userlistAllowed.Add(cui);
            }
            return result;
        }

        /// <summary>
        /// Same three-section reply as GetUsersList2, except that connected records also lack the
        /// user name and are stored as plain ConnectedUserInfo.
        /// </summary>
        public int GetUsersList(List<ConnectedUserInfo> o_userlistConnected, List<ConnectedUserInfo> o_userlistBlocked, List<ConnectedUserInfo> o_userlistAllowed)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetUsersList, ref inPacket, ref outPacket);
            if (result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            var ar = new MfcArchive(outPacket, ArchiveOp.load);
            UInt32 cnt;
            ar.Read(out cnt);
            for (UInt32 i = 0; i < cnt; ++i)
            {
                ConnectedUserInfo cui = new ConnectedUserInfo();
                string s;
                ar.Read(out s);
                cui.PCName = s;
                ar.Read(out s);
                cui.IPAddress = s;
                ar.Read(out s);
                cui.SystemID = s;
                bool b;
                ar.Read(out b);
                cui.ConnectionAllowed = b;
                o_userlistConnected.Add(cui);
            }
            // blocked
            ar.Read(out cnt);
            for (UInt32 i = 0; i < cnt; ++i)
            {
                ConnectedUserInfo cui = new ConnectedUserInfo();
                string s;
                ar.Read(out s);
                cui.PCName = s;
                ar.Read(out s);
                cui.IPAddress = s;
                ar.Read(out s);
                cui.SystemID = s;
                bool b;
                ar.Read(out b);
                cui.ConnectionAllowed = b;
                o_userlistBlocked.Add(cui);
            }
            // allowed
            ar.Read(out cnt);
            for (UInt32 i = 0; i < cnt; ++i)
            {
                ConnectedUserInfo cui = new ConnectedUserInfo();
                string s;
                ar.Read(out s);
                cui.PCName = s;
                ar.Read(out s);
                cui.IPAddress = s;
                ar.Read(out s);
                cui.SystemID = s;
                bool b;
                ar.Read(out b);
                cui.ConnectionAllowed = b;
                o_userlistAllowed.Add(cui);
            }

            return result;
        }

        /// <summary>
        /// Sends the four user fields PC name, IP address, system id and allowed flag. The server
        /// identifies the user from these fields, and the allowed flag carries the access setting.
        /// </summary>
        public int SetBlockUserAccess(ConnectedUserInfo i_user_info)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            var ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(i_user_info.PCName);
            ar.Write(i_user_info.IPAddress);
            ar.Write(i_user_info.SystemID);
            ar.Write(i_user_info.ConnectionAllowed);
            m_proxyManager.TimeOut = 20000; // 20 sec.
            int result = m_proxyManager.InvokeMethod((int)MethodID.eSetBlockUserAccess, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Sends the same four-field record as SetBlockUserAccess; only the MethodID differs.
        /// </summary>
        public int KickUser(ConnectedUserInfo i_user_info)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            var ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(i_user_info.PCName);
            ar.Write(i_user_info.IPAddress);
            ar.Write(i_user_info.SystemID);
            ar.Write(i_user_info.ConnectionAllowed);
            m_proxyManager.TimeOut = 20000; // 20 sec.
            int result = m_proxyManager.InvokeMethod((int)MethodID.eKickUser, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Writes the module fields in the same order as the GetUsers3 to GetUsers5 requests, then
        /// the four user fields, then the block flag last.
        /// </summary>
        public int SetBlockModuleForUser(ModuleUseInfo i_module_use_info, ConnectedUserInfo i_user_info, bool i_block)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            var ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(i_module_use_info.m_module);
            ar.Write(i_module_use_info.m_platform);
            ar.Write(i_module_use_info.m_licenseType);
            ar.Write(i_module_use_info.m_product_key_type);
            if (i_module_use_info.m_product_key_type != 0)
            {
                ar.Write(i_module_use_info.m_product_key);
            }
            ar.Write(i_module_use_info.m_usage_counter_present);
            ar.Write(i_user_info.PCName);
            ar.Write(i_user_info.IPAddress);
            ar.Write(i_user_info.SystemID);
            ar.Write(i_user_info.ConnectionAllowed);
            ar.Write(i_block);
            m_proxyManager.TimeOut = 20000; // 20 sec.
            int result = m_proxyManager.InvokeMethod((int)MethodID.eSetBlockModuleForUser, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Writes the two flags in the order GetUserMngmntConfigInfo reads them back.
        /// </summary>
        public int SetUserMngmntConfigInfo(bool i_block_all_not_in_list, bool i_allow_any_ip)
        {
            int result = 0;
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            var ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(i_block_all_not_in_list);
            ar.Write(i_allow_any_ip);
            m_proxyManager.TimeOut = 20000; // 20 sec.
            result = m_proxyManager.InvokeMethod((int)MethodID.eSetUserMngmntConfigInfo, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Both flags are set to false first, so a failed call or empty reply reports both settings
        /// as off.
        /// </summary>
        public int GetUserMngmntConfigInfo(out bool o_block_all_not_in_list, out bool o_allow_any_ip)
        {
            o_block_all_not_in_list = false;
            o_allow_any_ip = false;
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            m_proxyManager.TimeOut = 20000; // 20 sec.
            int result = m_proxyManager.InvokeMethod((int)MethodID.eGetUserMngmntConfigInfo, ref inPacket, ref outPacket);
            if(result < 0 || outPacket.Length == 0)
            {
                return result;
            }
            var ar = new MfcArchive(outPacket, ArchiveOp.load);
            bool b;
            ar.Read(out b);
            o_block_all_not_in_list = b;
            ar.Read(out b);
            o_allow_any_ip = b;
            return result;
        }

        /// <summary>
        /// Sends the four-field user record; the server matches on the fields as given, so they
        /// should come from a record it returned.
        /// </summary>
        public int RemoveUser(ConnectedUserInfo i_user_info)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            var ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(i_user_info.PCName);
            ar.Write(i_user_info.IPAddress);
            ar.Write(i_user_info.SystemID);
            ar.Write(i_user_info.ConnectionAllowed);
            m_proxyManager.TimeOut = 20000; // 20 sec.
            int result = m_proxyManager.InvokeMethod((int)MethodID.eRemoveUser, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Sends the old record and then the new one, four fields each. Swapping the order would
        /// make the server treat the new values as the record to find.
        /// </summary>
        public int ChangeUserInfo(ConnectedUserInfo i_user_info_old, ConnectedUserInfo i_user_info_new)
        {
            MPacket inPacket = new MPacket();
            MPacket outPacket = new MPacket();
            var ar = new MfcArchive(inPacket, ArchiveOp.store);
            ar.Write(i_user_info_old.PCName);
            ar.Write(i_user_info_old.IPAddress);
            ar.Write(i_user_info_old.SystemID);
            ar.Write(i_user_info_old.ConnectionAllowed);
            ar.Write(i_user_info_new.PCName);
            ar.Write(i_user_info_new.IPAddress);
            ar.Write(i_user_info_new.SystemID);
            ar.Write(i_user_info_new.ConnectionAllowed);
            m_proxyManager.TimeOut = 20000; // 20 sec.
            int result = m_proxyManager.InvokeMethod((int)MethodID.eChangeUserInfo, ref inPacket, ref outPacket);
            return result;
        }

        /// <summary>
        /// Compares the cached server major.minor with the arguments; with i_equal true an exact
        /// match also counts. It reads only the fields set by ObtainServerVersion, so before that
        /// call, or for servers below version 6, the server counts as 0.0.
        /// </summary>
        public bool IsLaterThan(uint i_major, uint i_minor, bool i_equal)
        {
            // Major goes into the upper 32 bits and minor into the lower, so one unsigned
            // comparison orders major first. Example: 5.2 packs to 21474836482 and 5.1 to
            // 21474836481, so IsLaterThan(5, 1, false) is true. 4.99 packs below 5.0, so minor can
            // never outweigh major.
            UInt64 thisVer = ((UInt64)m_server_ver_major & 0xFFFFFFFF) << 32 | ((UInt64)m_server_ver_minor & 0xFFFFFFFF);
            UInt64 otherVer = ((UInt64)i_major & 0xFFFFFFFF) << 32 | ((UInt64)i_minor & 0xFFFFFFFF);
            // Example: with the server at 3.1, IsLaterThan(3, 1, false) is false and
            // IsLaterThan(3, 1, true) is true.
            if (!i_equal)
            {
                return thisVer > otherVer;
            }
            return thisVer >= otherVer;
        }
    }
}
