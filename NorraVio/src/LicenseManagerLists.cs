/*
 * Holds the license manager's in-memory lists: servers to try, registered modules, and per-module
 * license state with cached custom-property answers. Lookups match a module by module number plus
 * major and minor version, ignoring platform, license type and licensing version. They return the
 * list index, or -1 when nothing matches.
 */
using System;
using System.Collections.Generic;

namespace NorraVio
{
    /// <summary>
    /// A server to try, with the outcome of the last try.
    /// </summary>
    internal class LicServerID
    {
        public string m_serverId;
        /// <summary>
        /// The result code of the most recent attempt on this server.
        /// </summary>
        public int m_lastError;
        public uint m_lastConnected;

        public LicServerID(string i_id)
        {
            m_serverId = i_id;
        }
    }

    internal class TLicServerIDList
    {
        public List<LicServerID> m_licSrvs = new List<LicServerID>();
    }

    /// <summary>
    /// The registered modules; a module is the same whatever its license type.
    /// </summary>
    internal class TModuleIDList
    {
        public List<ModuleListItem> m_moduleList = new List<ModuleListItem>();

        public int FindModule(ModuleID i_id)
        {
            // Returns the first match. For example, module 12 at version 3.1 registered with type
            // 1 or with type 2 is found at the same index.
            return m_moduleList.FindIndex(m => m.m_moduleID.Module == i_id.Module && m.m_moduleID.Major == i_id.Major && m.m_moduleID.Minor == i_id.Minor);
        }

        public int FindModule(int i_module)
        {
            // Matches on the module number alone, across all versions. The first entry in list
            // order wins.
            return m_moduleList.FindIndex(m => m.m_moduleID.Module == i_module);
        }
    }

    /// <summary>
    /// What the manager knows of a checked module: the license it holds, on which server, and its
    /// cached answers.
    /// </summary>
    internal class LicMgrModuleInfo
    {
        /// <summary>
        /// The cached list of values for a multi-valued custom property.
        /// </summary>
        public class CustomPropertyCheckResult
        {
            public DateTime m_lastTimeChecked;
            public int m_lastResult;
            public List<string> m_customPropertiesValues = new List<string>();
        }

        /// <summary>
        /// The cached single value of a custom property.
        /// </summary>
        public class CustomPropertyCheckResultSecond
        {
            public DateTime m_lastTimeChecked;
            public int m_lastResult;
            public string m_Value;
        }

        public ModuleID ModuleID { get; set; }
        public uint LicID { get; set; }
        public int DaysLeft { get; set; }
        public string serverId { get; set; }
        public int FailCount { get; set; }
        public bool CheckedOnce { get; set; }
        public DateTime LastTimeChecked { get; set; }
        public long Time { get; set; }
        public bool GetDaysOnce { get; set; }
        public uint Type { get; set; }

        /// <summary>
        /// Keyed by property name. The custom-property operator replaces the entry for its name
        /// after a successful query.
        /// </summary>
        public Dictionary<string, CustomPropertyCheckResult> m_custom_properties_values = new Dictionary<string, CustomPropertyCheckResult>();
        public Dictionary<string, CustomPropertyCheckResultSecond> m_custom_properties_values_second = new Dictionary<string, CustomPropertyCheckResultSecond>();
    }

    internal class TLicMgrModuleInfoList
    {
        public List<LicMgrModuleInfo> m_moduleInfo = new List<LicMgrModuleInfo>();

        public int FindModuleInfo(ModuleID i_id)
        {
            // Uses the same rule as TModuleIDList.FindModule(ModuleID), so a module's info is
            // found regardless of license type or platform.
            return m_moduleInfo.FindIndex(m => m.ModuleID.Module == i_id.Module && m.ModuleID.Major == i_id.Major && m.ModuleID.Minor == i_id.Minor);
        }
    }
}
