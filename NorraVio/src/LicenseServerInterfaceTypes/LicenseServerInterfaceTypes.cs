using System;
using System.Collections.Generic;
using System.Linq;

namespace NorraVio.LicenseServerInterfaceTypes
{
    public class ServerLicencesData
    {
        public ModuleID m_ModuleID;
        public UInt64 m_LicenceInfo;
        public UInt32 m_LastDate;
        public UInt32 m_UsageCount;
        public bool m_Deleted;
        public Boolean m_Enabled;

        public Dictionary<string, string> m_custom_properties;

        public byte m_product_key_type;
        public string m_product_key;

        public bool m_usage_counter_present;
        public UInt32 m_usage_counter_value;

        public string m_storage_version;
    }

    public class ModuleUseInfo
    {
        public UInt16 m_module;     // See licensing.h
        public byte m_platform;     // currently used to store licensing version (CUR_LICENSING_VERSION)
        public byte m_licenseType;

        public byte m_product_key_type;
        public string m_product_key;

        public string m_moduleName;

        public List<string> m_users; // list of user names, who want to use module
        public List<string> m_resolved_users; // list of resolved user names

        public bool m_usage_counter_present;

        public List<ConnectedUserInfoEx> m_connected_users; // List of users that allowed connection and have module,
                                                            // but did not use it yet: connection is allowed, no tokens are blocked.
        // Members below are used only by license server:
        public List<ConnectedUserInfo> m_blocked_users;       // List of blocked clients that have no licenses,
                                                              // but are waiting for license to become available.
                                                              // This list does NOT cover all blocked requests,
                                                              // only the 1st request from every connection is added to the list.
                                                              // There are 3 cases when connection is kept in the list:
                                                              // 1) when connection is blocked because of other reasons: connection is prohibited.
                                                              // 2) when connection is blocked because of other reasons: connection is still alive,
                                                              //    but no tokens are blocked or in use from this connection
                                                              // 3) when token request is denied and connection is dropped.

    }

    public class AutoUpdateRequestData
    {
        public string CCKey { get; set; }     // CodeConfigurator key
        public string SystemID { get; set; }  // SystemID
        public byte Major { get; set; }       // current MATLAB major version
        public byte Minor { get; set; }       // current MATLAB minor version
        public byte LicVersion { get; set; }  // current licensing version
        public Byte[] Checksum { get; set; }  // checksum for license data fields
        public Byte[] ChecksumCheck { get; set; } // secondary checksum for license data fields
    };

    public class ConnectedUserInfo
    {
        public ConnectedUserInfo()
        {
            this.ConnectionAllowed = true;
        }

        public ConnectedUserInfo(string i_pcname, string i_ipaddress, string i_systemid)
        {
            PCName = i_pcname;
            IPAddress = i_ipaddress;
            SystemID = i_systemid;
            ConnectionAllowed = true;
        }

        public string PCName { get; set; }
        public string IPAddress { get; set; }
        public string SystemID { get; set; }
        public bool ConnectionAllowed { get; set; }

        public Dictionary<ModuleUseInfo, bool> m_modulesAllowed;
    }

    public class ConnectedUserInfoEx : ConnectedUserInfo
    {
        public string UserName { get; set; }

        public ConnectedUserInfoEx()
        {
        }

        public ConnectedUserInfoEx(ConnectedUserInfo i_info)
            : base(i_info.PCName, i_info.IPAddress, i_info.SystemID)
        {
        }

        public ConnectedUserInfoEx(string i_pcname, string i_ipaddress, string i_systemid, string i_userName)
            : base(i_pcname, i_ipaddress, i_systemid)
        {
            UserName = i_userName;
        }
    }
}
