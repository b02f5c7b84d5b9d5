using System;
using System.Collections.Generic;

namespace NorraVio
{
    /// <summary>
    /// Where a license server is: the server ID "local" is this computer's server, any other ID an
    /// entry of the remote-server list; an ID that the list does not hold has no address.
    /// </summary>
    public class LicMgrServerData
    {
        public enum SERVER_TYPE
        {
            SERVER_TYPE_LOCAL,
            SERVER_TYPE_REMOTE
        }

        private int m_version;

        public LicMgrServerData()
        {
            IPAddress = "localhost";
            IPPort = LicSrvDefines.LicSrvKeyDefaultPortFloating;
        }

        public LicMgrServerData(LicMgrServerData i_other)
        {
            IPAddress = i_other.IPAddress;
            IPPort = i_other.IPPort;
            ServerType = i_other.ServerType;
            Initialised = i_other.Initialised;
            VersionChecked = i_other.VersionChecked;
            m_version = i_other.m_version;
        }

        public string IPAddress { get; set; }
        public uint IPPort { get; set; }
        public SERVER_TYPE ServerType { get; set; }
        public bool Initialised { get; set; }
        public bool VersionChecked { get; set; }

        public int Version
        {
            get { return m_version; }
            set
            {
                m_version = value;
                VersionChecked = true;
            }
        }

        public void InitByServerID(string i_id)
        {
            InitByServerID(i_id == "local" ? SERVER_TYPE.SERVER_TYPE_LOCAL : SERVER_TYPE.SERVER_TYPE_REMOTE, i_id);
        }

        public void InitByServerID(SERVER_TYPE i_type, string i_id)
        {
            ServerType = i_type;
            VersionChecked = false;
            if (i_id == "local")
            {
                IPAddress = "localhost";
                IPPort = LicSrvDefines.LicSrvKeyDefaultPortFloating;
                Initialised = true;
                return;
            }

            // An ID that no list holds gets no address, so a connection to it fails.
            RemoteServerData data = null;
            Initialised = i_id != null && new RemoteServerList().GetServerData(out data, i_id);
            IPAddress = Initialised ? data.IPAddress : null;
            IPPort = Initialised ? data.IpPort : 0;
        }

        public bool IsLocal()
        {
            return ServerType == SERVER_TYPE.SERVER_TYPE_LOCAL;
        }

        public override bool Equals(object obj)
        {
            var other = obj as LicMgrServerData;
            return other != null && other.ServerType == ServerType && other.IPAddress == IPAddress && other.IPPort == IPPort;
        }

        public override int GetHashCode()
        {
            return (IPAddress ?? "").GetHashCode() ^ (int)IPPort;
        }

        /// <summary>
        /// Appends the IDs of the remote-server list.
        /// </summary>
        internal static void GetRemoteServerList(TLicServerIDList o_list)
        {
            var ids = new List<string>();
            new RemoteServerList().GetServerIDs(ids);
            foreach (var id in ids)
            {
                o_list.m_licSrvs.Add(new LicServerID(id));
            }
        }
    }
}
