/*
 * Holds one license server connection: the server data, two proxies sharing one crypto manager,
 * and the last connect time and error. Create must run before the proxies or IsServerLocal are
 * used. It builds the proxies, then asks the main proxy for the server version, the public key and
 * access permission in that order, stopping at the first negative result. Dispose releases
 * whichever proxies exist.
 */
using System;
using System.Linq;

namespace NorraVio
{
    //- Server connection information
    class LicMgrServerConnectionInfo
    {
        public LicMgrServerData ServerData
        {
            get { return m_serverData; }
            set { m_serverData = value; }
        }

        public ILicenseServer LicSrvProxyMainThread
        {
            get { return m_LicSrvProxyMainThread; }
        }

        public LicenseServerProxy LicSrvProxyForUpdateThread
        {
            get { return m_LicSrvPrxyForUpdateThread; }
        }

        public int LastConnectTime
        {
            get { return m_last_connect_time; }
            set { m_last_connect_time = value; }
        }

        public int LastConnectError
        {
            get { return m_last_connect_error; }
            set { m_last_connect_error = value; }
        }

        public LicMgrServerConnectionInfo()
        {
            ServerData = null;
            m_LicSrvProxyMainThread = null;
            m_LicSrvPrxyForUpdateThread = null;
            m_licensing_version = 0;

            m_last_connect_time = 0;
            m_last_connect_error = 0;

            m_crypto_manager = new MCryptoManager();
        }

        public void Dispose()
        {
            if (m_LicSrvProxyMainThread != null)
            {
                m_LicSrvProxyMainThread.Dispose();
            }

            if (m_LicSrvPrxyForUpdateThread != null)
            {
                m_LicSrvPrxyForUpdateThread.Dispose();
            }

            GC.SuppressFinalize(this);
        }

        public int Create(LicMgrServerData i_serverData, byte i_licensing_version)
        {
            int res = 0;

            m_licensing_version = i_licensing_version;

            // m_serverData is a copy, while both proxies keep a reference to the caller's
            // i_serverData, so later edits to the caller's object reach the proxies but not
            // ServerData.
            m_serverData = new LicMgrServerData(i_serverData);

            //- Create proxies
            m_LicSrvPrxyForUpdateThread = new LicenseServerProxy();
            // The update-thread proxy is always a plain LicenseServerProxy whatever the server
            // type; only the main-thread proxy is chosen by _CreateLicSrvProxy.
            m_LicSrvPrxyForUpdateThread.LicServerData = i_serverData;
            m_LicSrvPrxyForUpdateThread.CryptoManager = m_crypto_manager;

            m_LicSrvProxyMainThread = _CreateLicSrvProxy((i_serverData.ServerType == LicMgrServerData.SERVER_TYPE.SERVER_TYPE_LOCAL));
            m_LicSrvProxyMainThread.LicServerData = i_serverData;
            m_LicSrvProxyMainThread.CryptoManager = m_crypto_manager;

            //- Obtain server version
            res = m_LicSrvProxyMainThread.ObtainServerVersion();

            // A negative result returns at once and skips the later steps; the proxies stay
            // assigned, so Dispose still releases them.
            if (res < 0)
                return res;

            //- Obtain Public encryption key
            res = m_LicSrvProxyMainThread.ObtainPublicKey();
            if (res < 0)
                return res;

            //- Check for permission to access server from current host/PC
            res = m_LicSrvProxyMainThread.IsAccessAllowed();

            if (res < 0)
                return res;

            // 0 means all three steps gave non-negative results.
            return 0;
        }

        private LicenseServerProxy _CreateLicSrvProxy(bool i_local)
        {
            if (i_local)
            {
                return new LicenseServerProxyLocal();
            }
            else
            {
                return new LicenseServerProxyRemote();
            }
        }

        public bool IsServerLocal()
        {
            // Throws if Create has not run, since m_serverData starts null.
            return m_serverData.IsLocal();
        }

        LicMgrServerData m_serverData;

        LicenseServerProxy m_LicSrvProxyMainThread;
        LicenseServerProxy m_LicSrvPrxyForUpdateThread;

        int m_last_connect_time;
        int m_last_connect_error;

        MCryptoManager m_crypto_manager;

        byte m_licensing_version;
    }
}
