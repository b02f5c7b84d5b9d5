/*
 * Public wrapper around one LicMgrServerConnectionInfo that connects to a license server by host
 * and port or by server ID, and exposes the main proxy, server version and last error. Each
 * ConnectToServer call disposes the current connection and starts a fresh one, so state from an
 * earlier server does not carry over.
 */
using System;
using NorraVio.LicenseServerInterfaceTypes;

namespace NorraVio
{
    public class ServerConnection : IDisposable
    {
        private LicMgrServerConnectionInfo m_server_connection;

#region Data Access

        public ILicenseServer LicenseServer
        {
            get { return m_server_connection.LicSrvProxyMainThread; }
        }

        public uint ServerVersionMajor
        {
            get 
            { 
                // Returns 0 while no proxy exists, as before the first ConnectToServer call.
                LicenseServerProxy serverProxy = (LicenseServerProxy)m_server_connection.LicSrvProxyMainThread;
                if (serverProxy != null)
                {
                    return serverProxy.VersionMajor;
                }
                return 0; 
            }
        }

        public uint ServerVersionMinor
        {
            get 
            {
                LicenseServerProxy serverProxy = (LicenseServerProxy)m_server_connection.LicSrvProxyMainThread;
                if (serverProxy != null)
                {
                    return serverProxy.VersionMinor;
                }
                return 0; 
            }
        }

        public int LastConnectError
        {
            get { return m_server_connection.LastConnectError; }
            set { m_server_connection.LastConnectError = value; }
        }

        public LicMgrServerData ServerData
        {
            get 
            {
                LicenseServerProxy serverProxy = (LicenseServerProxy)m_server_connection.LicSrvProxyMainThread;
                if (serverProxy != null)
                {
                    // This is the LicMgrServerData built in ConnectToServer, which the proxy holds
                    // by reference, not the copy kept in the connection info.
                    return serverProxy.LicServerData;
                }
                return null; 
            }
        }

        public int ConnectToServer(LicMgrServerData.SERVER_TYPE type, string host, uint port)
        {
            m_server_connection.Dispose();
            // A new connection info starts with LastConnectError 0, so errors recorded against the
            // previous server are dropped.
            m_server_connection = new LicMgrServerConnectionInfo();

            LicMgrServerData serverData = new LicMgrServerData();
            serverData.IPAddress = host;
            serverData.IPPort = port;
            serverData.ServerType = type;
            serverData.Initialised = true;

            // Passes 6 as the licensing version; the result is Create's: 0 on success, otherwise
            // the first negative step result.
            int res = (int)m_server_connection.Create(serverData, 6);

            return res;
        }

        public int ConnectToServer(LicMgrServerData.SERVER_TYPE type, string servId)
        {
            m_server_connection.Dispose();
            m_server_connection = new LicMgrServerConnectionInfo();

            LicMgrServerData serverData = new LicMgrServerData();
            // Host, port and type come from InitByServerID rather than being set here.
            serverData.InitByServerID(type, servId);

            int res = (int)m_server_connection.Create(serverData, 6);

            return res;
        }
#endregion

        public ServerConnection()
        {
            m_server_connection = new LicMgrServerConnectionInfo();
        }

        public void Dispose()
        {
            m_server_connection.Dispose();

            GC.SuppressFinalize(this);
        }
    }
}
