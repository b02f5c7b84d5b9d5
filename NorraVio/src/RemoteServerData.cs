/*
 * Plain settings record for one remote license server: ID, address, port, description and
 * password.
 */
using ZenlaVan;

namespace NorraVio
{
    public class RemoteServerData
    {
        public string ID { get; set; }

        public string IPAddress { get; set; }

        public uint IpPort { get; set; }

        public string Description { get; set; }

        public string FLSPassword { get; set; }

        public RemoteServerData()
        {
            // A new record points at localhost on the default floating port; ID, Description and
            // FLSPassword stay null.
            IPAddress = "localhost";
            IpPort = LicSrvDefines.LicSrvKeyDefaultPortFloating;
        }

        public RemoteServerData(RemoteServerData i_other)
        {
            ID = i_other.ID;
            IPAddress = i_other.IPAddress;
            IpPort = i_other.IpPort;
            Description = i_other.Description;
            FLSPassword = i_other.FLSPassword;
        }
    }
}
