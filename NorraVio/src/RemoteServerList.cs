/*
 * Loads the list of remote license servers from the server-list file, keyed by server ID. Parsing
 * drives HandleTag and HandleEndTag: a Server tag starts a new RemoteServerData in
 * m_serverBeingRead, its child tags fill it, and the end of the Server tag adds it to m_servers.
 */
using System;
using System.Collections.Generic;


using ZenlaVan;
using Microsoft.Win32;

namespace NorraVio
{
    public class RemoteServerList : ServersListBase<RemoteServerData>
    {
        public RemoteServerList(bool i_autoLoad = true) :
            base(ServersListBase<RemoteServerData>.EDataLocation.DATA_LOCATION_FILE, LicSrvDefines.RemoteServersListFilename, LicSrvDefines.RemoteServersListRegkeyName)
        {
            // With i_autoLoad false the list stays empty until Reload is called.
            if (i_autoLoad)
            {
                _Load();
            }
        }

        public bool GetServerData(out RemoteServerData o_serverData, string i_id)
        {
            return m_servers.TryGetValue(i_id, out o_serverData);
        }

        public void AddRemoteServer(string o_serverId, bool i_save = true)
        {
        }

        public void Reload()
        {
            // Clearing first lets _Load add the same IDs again without duplicate-key errors; if
            // loading throws, the list keeps only the entries added before the failure.
            m_servers.Clear();
            _Load();
        }

        public void GetServerIDsByIPAddress(out List<string> o_serverIDs, string i_ipaddress)
        {
            o_serverIDs = new List<string>();

            foreach (var it in m_servers)
            {
                // Exact, case-sensitive comparison; the ID added is the record's own, which equals
                // its dictionary key.
                if (it.Value.IPAddress == i_ipaddress)
                {
                    o_serverIDs.Add(it.Value.ID);
                }
            }
        }

        public override bool HandleTag(string i_tag, MSaxReader i_reader)
        {
            string cData = null;

            // Root and container tags carry no data and are simply accepted.
            if (i_tag == "mat:ProjectFile")
            {
                return true;
            }
            else if (i_tag == "RemoteLicServers")
            {
                return true;
            }
            else if (i_tag == "Server")
            {
                // Field tags below apply only while a Server element is open and are ignored
                // outside one; the Index value becomes the record's ID and dictionary key.
                m_serverBeingRead = new RemoteServerData();
                return true;
            }
            else if (i_tag == "Index" && m_serverBeingRead != null)
            {
                i_reader.ReadValue(ref cData);
                m_serverBeingRead.ID = cData;
                return true;
            }
            else if (i_tag == "IPAddress" && m_serverBeingRead != null)
            {
                i_reader.ReadValue(ref cData);
                m_serverBeingRead.IPAddress = cData;
                return true;
            }
            else if (i_tag == "IPPort" && m_serverBeingRead != null)
            {
                uint uiData = 0;
                i_reader.ReadValue(ref uiData);
                m_serverBeingRead.IpPort = uiData;
                return true;
            }
            else if (i_tag == "Description" && m_serverBeingRead != null)
            {
                i_reader.ReadValue(ref cData);
                m_serverBeingRead.Description = cData;
                return true;
            }
            else if (i_tag == "FLSPassword" && m_serverBeingRead != null)
            {
                i_reader.ReadValue(ref cData);
                m_serverBeingRead.FLSPassword = cData;
                return true;
            }

            return false;
        }

        public override void HandleEndTag(string i_tag)
        {
            if (i_tag == "Server")
            {
                if (m_serverBeingRead != null)
                {
                    // Dictionary.Add throws on a null or duplicate ID, and that exception surfaces
                    // from _Load wrapped as a server-list loading error.
                    m_servers.Add(m_serverBeingRead.ID, m_serverBeingRead);
                    m_serverBeingRead = null;
                }
            }
        }
    }
}
