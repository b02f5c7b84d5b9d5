/*
 * Keeps the connection info of every server already connected to and finds an entry by its server
 * data.
 */
using System;
using System.Collections.Generic;

namespace NorraVio
{
    //- List of all servers LicenseManager has been already connected to
    internal class TLicMgrServerConnectionInfoList
    {
        public List<LicMgrServerConnectionInfo> m_servInfo = null;

        public TLicMgrServerConnectionInfoList()
        {
            m_servInfo = new List<LicMgrServerConnectionInfo>();
        }

        public int FindServerInfo(LicMgrServerData i_data)
        {
            // Returns the first matching index, or -1 if none; entries compare by
            // LicMgrServerData.Equals, and a null entry matches only a null i_data.
            int ind = m_servInfo.FindIndex(delegate(LicMgrServerConnectionInfo info)
            {
                if (info != null)
                {
                    return info.ServerData.Equals(i_data);
                }
                else
                {
                    return i_data == null;
                }
            });

            return ind;
        }
    }
}
