/*
 * Each of these three operators runs one request against a license server through
 * ILicenseServerOperator and returns the server's integer result. The first two pass type,
 * type-extension and platform bytes by reference. Whatever the server writes into those bytes is
 * what their output getters return. The custom-property operator instead derives its outputs from
 * the module info and the module ID. Only the custom-property operator reports that it cannot
 * update the number of days.
 */
namespace NorraVio
{
    /// <summary>
    /// Asks a server for a license of a module, keeping the license ID that it grants.
    /// </summary>
    internal class LicServerOperatorCheckModule : ILicenseServerOperator
    {
        private readonly LicMgrModuleInfo m_module_info;
        private readonly ModuleID m_module_id;
        private byte m_type;
        private byte m_type_ex;
        private byte m_platform;

        public LicServerOperatorCheckModule(LicMgrModuleInfo i_module_info, ModuleID i_module_id)
        {
            m_module_info = i_module_info;
            m_module_id = i_module_id;
            // The type extension starts as the module ID's license type and the server may
            // overwrite it. Type and platform start at 0.
            m_type_ex = (byte)i_module_id.Type;
        }

        public int Operate(ref bool io_allow_reuse, LicMgrServerConnectionInfo i_server_info, ILicenseServer i_lic_server)
        {
            // Receives the granted license ID. It is stored only on a non-negative result, so a
            // failed request keeps the module info's earlier ID.
            uint id = 0;
            // Sends the current date in seconds, whether the server is local, this computer's
            // address and the reuse flag with the request.
            int result = i_lic_server.GetLicenseEx3(ref id, ref m_type, ref m_type_ex, ref m_platform, m_module_id,
                Utilities.GetCurrentDateInSeconds(), i_server_info.IsServerLocal(), Utilities.GetLocalIPAddress(), io_allow_reuse);
            if (result >= 0)
            {
                m_module_info.LicID = id;
            }
            return result;
        }

        public bool CanUpdateNumberOfDays() { return true; }
        public bool StopOnSuccess() { return true; }
        public byte GetOutputType() { return m_type; }
        public byte GetOutputTypeEx() { return m_type_ex; }
        public byte GetOutputPlatform() { return m_platform; }
    }

    /// <summary>
    /// Asks a server how many days are left on a license of a module.
    /// </summary>
    internal class LicServerOperatorGetDaysLeft : ILicenseServerOperator
    {
        private readonly ModuleID m_module_id;
        private byte m_type;
        private byte m_type_ex;
        private byte m_platform;

        public LicServerOperatorGetDaysLeft(ModuleID i_module_id, byte i_licensing_version)
        {
            m_module_id = i_module_id;
            // As in the check operator, the server may replace this starting value through the
            // reference.
            m_type_ex = (byte)i_module_id.Type;
        }

        public int Operate(ref bool io_allow_reuse, LicMgrServerConnectionInfo i_server_info, ILicenseServer i_lic_server)
        {
            return i_lic_server.GetDaysLeftEx3(ref m_type, ref m_type_ex, ref m_platform, m_module_id,
                Utilities.GetCurrentDateInSeconds(), i_server_info.IsServerLocal(), Utilities.GetLocalIPAddress(), io_allow_reuse);
        }

        public bool CanUpdateNumberOfDays() { return true; }
        public bool StopOnSuccess() { return true; }
        public byte GetOutputType() { return m_type; }
        public byte GetOutputTypeEx() { return m_type_ex; }
        public byte GetOutputPlatform() { return m_platform; }
    }

    /// <summary>
    /// Asks a server for the values of a custom property of a module's licenses, and keeps them.
    /// </summary>
    internal class LicServerOperatorGetCustomPropertyValues : ILicenseServerOperator
    {
        private readonly ModuleID m_module_id;
        private readonly LicMgrModuleInfo m_module_info;
        private readonly string m_property_name;

        public LicServerOperatorGetCustomPropertyValues(ModuleID i_module_id, LicMgrModuleInfo i_module_info, string i_property_name)
        {
            m_module_id = i_module_id;
            m_module_info = i_module_info;
            m_property_name = i_property_name;
        }

        public int Operate(ref bool io_allow_reuse, LicMgrServerConnectionInfo i_server_info, ILicenseServer i_lic_server)
        {
            // The server fills this fresh result object. Its time and result fields keep their
            // defaults here.
            var values = new LicMgrModuleInfo.CustomPropertyCheckResult();
            int result = i_lic_server.GetLicenseCustomPropertyValues(values.m_customPropertiesValues, m_module_id, m_property_name);
            // Only a result above zero stores the values. The stored entry replaces any earlier
            // one under the same property name. A zero or negative result leaves the cache as it
            // was.
            if (result > 0)
            {
                m_module_info.m_custom_properties_values[m_property_name] = values;
            }
            return result;
        }

        public bool CanUpdateNumberOfDays() { return false; }
        public bool StopOnSuccess() { return true; }
        public byte GetOutputType() { return (byte)m_module_info.Type; }
        public byte GetOutputTypeEx() { return (byte)m_module_id.Type; }
        public byte GetOutputPlatform() { return (byte)m_module_id.Platform; }
    }
}
