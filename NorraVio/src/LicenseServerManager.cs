/*
 * Declares the client's shared vocabulary for talking to a license server. It holds the
 * manager-level startup and connection codes, the LicenseErrors results, the server type and
 * protocol version numbers, and the interfaces for requesting, querying, updating and
 * administering licenses. Every ILicenseServer call returns an int status and hands back data
 * through out or ref parameters or through lists the caller supplies. Numbered variants sit side
 * by side, and the comments above them tie each one to a minimum server protocol version.
 */
using System;
using System.Collections.Generic;
using NorraVio.ElriRo;

namespace NorraVio
{
    /// <summary>
    /// Selects the direction of a serialization step: load is 0 and store is implicitly 1.
    /// </summary>
    internal enum ArchiveOp
    {
        load = 0,
        store
    };

    /// <summary>
    /// Manager-level failures, kept apart from LicenseErrors. Each literal exceeds int.MaxValue, so
    /// unchecked wraps it to a negative int; without unchecked the constant conversion would not
    /// compile.
    /// </summary>
    static class LicenseMrgErrors
    {
        public const int LICENCE_MGR_SERVER_START_FAILED = unchecked((int)0x80020001L);
        public const int LICENCE_MGR_SERVER_CONNECT_FAILED = unchecked((int)0x80020002L);       
        public const int LICENCE_MGR_SERVER_WRONG_PROTOCOL = unchecked((int)0x80020003L);
        public const int LICENCE_MGR_CANNOT_INIT_SOCKETS = unchecked((int)0x80020004L);
        public const int LICENCE_MGR_SERVER_NOT_INITIALIZED = unchecked((int)0x80020005L);
    }

    /// <summary>
    /// Success is 0 and every failure is negative, so a result can be tested with less than zero.
    /// No member has the value -17, so an int result of -17 cast to this enum yields an unnamed
    /// value.
    /// </summary>
    public enum LicenseErrors
    {
        LICENCE_OK = 0,
        LICENCE_INVALID = -1,
        LICENCE_NOT_FOUND = -2,
        LICENCE_EXPIRED = -3,
        LICENCE_UNREACHED = -4,          // network communication error
        LICENCE_REJECTED = -5,           // too many licences
        LICENCE_SYNCDATE = -6,           // date mismatch on server or timed out
        LICENCE_ILLEGAL_LOCAL_USAGE = -7,
        LICENCE_ADDED_NOT_ALL = -8,      // only a dongle licence(s) was added
        LICENCE_USAGE_LIMIT = -9,
        LICENCE_ID_NOT_FOUND = -10,
        LICENCE_BAD_PASSWORD = -11,
        LICENCE_NO_MODULES = -12,
        LICENCE_TYPE_UNSUPPORTED = -13,
        LICENCE_IN_USE = -14,
        LICENCE_LOADFAILED = -15,
        LICENCE_SAVEFAILED = -16,
        LICENCE_FUNC_NOT_SUPPORTED = -18,
        LICENCE_NO_LICENCE_FOR_COMPUTER_ID = -19,
        LICENCE_NO_IPADDRESS = -20,
        LICENCE_SERVER_INVALID = -21,
        LICENSE_BAD_KEY = -22,
        LICENCE_PUB_KEY_REQUEST = -23,
        LICENCE_PUB_KEY_NOT_AVAILABLE = -24,
        LICENCE_CRYPT_NOT_INITIALIZED = -25,
        LICENCE_AUTO_UPDATE_FAILED = -26,
        LICENCE_CUSTOM_PROPERTY_NOT_REGISTERED = -27,
        // clock tamper related
        LICENCE_FLS_PASSWORD_INCORRECT = -28,
        LICENCE_FLS_PASSWORD_REQUIRED = -29,
        LICENCE_FLS_PASSWORD_DECRYPTION = -30,
        LICENCE_FLS_RESET_CODE_INCORRECT = -31,
        // protocol ver 7+
        LICENCE_OLD_PROTOCOL_BLOCKED = -32,
        LICENCE_REMOTE_ADD_BLOCKED = -33,
        LICENCE_REMOTE_ADD_SESSION_ID_INVALID = -34,
        LICENCE_CLOCK_TAMPER_DETECTED = -35,
        LICENCE_CLOCK_NOT_TAMPERED = -36,
        LICENCE_PRODUCT_KEY_INCORRECT = -37,
        LICENCE_PRODUCT_KEY_UNREGISTERED = -38,
        LICENCE_PRODUCT_KEY_UNRESOLVED = -39,

        /// <summary>
        /// This value and LICENSE_ERROR lie outside the contiguous -1 to -39 range used by the
        /// other codes.
        /// </summary>
        LICENCE_SERVER_INTERNAL = -999,   // Server Internal error

        // internal codes 
        LICENSE_ERROR = -1000
    };

    /// <summary>
    /// Explicit values keep the numbers fixed wherever the type is stored or exchanged as an
    /// integer.
    /// </summary>
    public enum EServerType
    {
        TYPE_LOCAL = 0,
        TYPE_FLOATING = 1
    };

    /// <summary>
    /// Each module identifier is pinned explicitly, and the values are not contiguous, so
    /// reordering the members would not renumber them.
    /// </summary>
    internal enum MODULEID_RENAMED
    {
	    MODULEID_3MATIC_INSPECTION = 442	,
	    MODULEID_3MATIC_THICKNESS = 445,
	    MODULEID_3MATIC_CONSTRUCT = 446,
	    MODULEID_3MATIC_FINISH_TOOLS = 448
    }

    /// <summary>
    /// Values rise by one with each protocol step, matching the version thresholds noted on
    /// ILicenseServer's GetLicensesInfo variants.
    /// </summary>
    public enum LicenseServerVersion
    {
        MATLICENCE_VERSION_XA = 1,                   // this is old v1
        MATLICENCE_VERSION_XAT = 2,                   // this is old v2

        MATLICENCE_VERSION_XBT = 3,                   // this is new v3

        MATLICENCE_VERSION_XCT = 4,                   // this is server with listf and pipe client comm "2.22.0.0"

        MATLICENCE_VERSION_XDT = 5,                   // this is server with encrypted comm from server to client

        MATLICENCE_VERSION_XET = 6,                   // this is server with support for operation "remove" in module list
    };

    /// <summary>
    /// Operate runs one operation against a connected server and returns an int status. The reuse
    /// flag is passed by ref, so the operator can both read it and change it for the caller. The
    /// three byte getters match the o_type, o_type_ex and o_platform outputs of GetLicenseEx3 and
    /// GetDaysLeftEx3 in type.
    /// </summary>
    internal interface ILicenseServerOperator
    {
        int Operate(ref bool io_allow_reuse, LicMgrServerConnectionInfo i_server_info, ILicenseServer i_lic_server);

        bool CanUpdateNumberOfDays();
        bool StopOnSuccess();
        byte GetOutputType();
        byte GetOutputTypeEx();
        byte GetOutputPlatform();
    };

    /// <summary>
    /// The crypto manager and public key info can be set, but ServerVersion is read-only through
    /// this interface.
    /// </summary>
    internal interface IPacketEncryptor
    {
        MCryptoManager CryptoManager { get; set; }
        LicenseServerInterfaceTypes.PublicKeyInfo PubKeyInfo { get; set; }
        int ServerVersion { get; }
    }

    /// <summary>
    /// Repeats the auto-update pair of ILicenseServer with identical signatures. ILicenseServer
    /// does not derive from this interface, so an object implements each separately.
    /// </summary>
    public interface ILicenseServerConfigurator
    {
        int GetAutoUpdateConfiguration(
            out bool o_autoupdate_cckey_licenses,
            out bool o_autoupdate_voucher_licenses,
            out UInt64 o_autoupdate_licenses_days_left);

        int SetAutoUpdateConfiguration(
            bool i_autoupdate_cckey_licenses,
            bool i_autoupdate_voucher_licenses,
            UInt64 i_autoupdate_licenses_days_left);
    }

    /// <summary>
    /// Every member returns an int status. Results come back through out or ref parameters or
    /// through lists the caller passes in and the call fills.
    /// </summary>
    public interface ILicenseServer
    {
        int GetServerVersion(out int o_version);
        int GetComputerID(out String o_id, uint i_app_version);
        int GetServerVersionEx(out int o_version, out uint o_major, out uint o_minor);
        /// <summary>
        /// The outputs are ref rather than out, so callers must assign them before the call even
        /// though they are named as outputs.
        /// </summary>
        int GetLicenseEx3(
            ref UInt32 o_id,
            ref byte o_type,
            ref byte o_type_ex,
            ref byte o_platform,
            ModuleID i_module_id,
            UInt32 i_date,
            bool i_local,
            String i_ipaddress,
            bool i_allow_reuse);

        /// <summary>
        /// There is no output parameter, so any days-left value can come back only through the int
        /// return.
        /// </summary>
        int GetDaysLeftEx(ModuleID i_module_id, uint i_date, bool i_local, String i_ipaddress);
        int GetDaysLeftEx3(
            ref byte o_type,
            ref byte o_type_ex,
            ref byte o_platform,
            ModuleID i_module_id,
            uint i_date,
            bool i_local,
            String i_ipaddress,
            bool i_allow_reuse);

        int ReleaseLicense(uint i_id);
        /// <summary>
        /// The three add paths take a password, a key file path, or remotely sent data.
        /// </summary>
        int AddLicenses(String i_password);
        int AddLicensesFromKeyFile(String i_file_path);
        /// <summary>
        /// Remote adds are keyed by session and system ID. Data arrives in pieces with an explicit
        /// byte count and a last flag, and AddLicenseRemoteFinalize for the same session completes
        /// the sequence.
        /// </summary>
        int AddLicenseRemote(String i_session_id, String i_system_id, byte[] i_data, UInt32 i_size, bool i_last);
        int AddLicenseRemoteXML(String i_session_id, String i_system_id, String i_xml);
        /// <summary>
        /// The caller supplies o_list_not_added, and the call fills it with the modules that were
        /// not added.
        /// </summary>
        int AddLicenseRemoteFinalize(String i_session_id, List<ModuleID> o_list_not_added);
        int GetClockTamperResetCode(ref String o_reset_code);

        int UpdateLicense(UInt32 i_id, UInt32 i_date);
        /// <summary>
        /// One version selects a property by module and type, the other by a numeric license id;
        /// both return the value through a ref string.
        /// </summary>
        int GetLicenseCustomPropertyValue(ref String o_value, ModuleID i_module, UInt32 type, String i_property_name);
        int GetLicenseCustomPropertyValue2(ref String o_value, UInt32 i_id, String i_property_name);

        /// <summary>
        /// Fills the caller's list with every value of the named property for the module.
        /// </summary>
        int GetLicenseCustomPropertyValues(List<String> o_values, ModuleID i_module_id, String i_property_name);

        // GetLicensesInfo - supports only versions 3+
        int GetLicensesInfo(List<LicenseServerInterfaceTypes.ServerLicencesData> io_Licences);

        // GetLicensesInfo2 - supports only versions 4+
        int GetLicensesInfo2(List<LicenseServerInterfaceTypes.ServerLicencesData> io_Licences);

        // GetLicensesInfo3 - supports only versions 5+
        // Keep in mind this works only with key versions 6+ since old keys cant preform server operations because of signature failures due to new data added
        int GetLicensesInfo3(List<LicenseServerInterfaceTypes.ServerLicencesData> io_Licences);

        // GetLicensesInfo4 - supports only versions 5+. 
        // - supports versions 5 and 6
        // Keep in mind this works only with key versions 6+ since old keys cant preform server operations because of signature failures due to new data added
        int GetLicensesInfo4(List<LicenseServerInterfaceTypes.ServerLicencesData> io_Licences);

        // GetLicensesInfo5 - supports only versions 5+. 
        // - supports versions 5 and 6
        // SYSTEM ID added to data
        // Keep in mind this works only with key versions 7+ since old keys cant preform server operations because of signature failures due to new data added
        int GetLicensesInfo5(List<LicenseServerInterfaceTypes.ServerLicencesData> io_Licences);

        // GetLicensesInfo6 - supports only versions 6+. 
        // - supports versions 6 and newer
        int GetLicensesInfo6(List<LicenseServerInterfaceTypes.ServerLicencesData> io_Licences);

        /// <summary>
        /// The three numbered variants share one signature, and i_permanently selects the deletion
        /// mode.
        /// </summary>
        int DeleteLicense(LicenseServerInterfaceTypes.ServerLicencesData i_sld, bool i_permanently);
        int DeleteLicense2(LicenseServerInterfaceTypes.ServerLicencesData i_sld, bool i_permanently);
        int DeleteLicense3(LicenseServerInterfaceTypes.ServerLicencesData i_sld, bool i_permanently);

        int DeleteLicenses(List<LicenseServerInterfaceTypes.ServerLicencesData> i_sld_list);

        /// <summary>
        /// Each variant fills the caller's ModuleUseInfo in place rather than returning a new
        /// object.
        /// </summary>
        int GetUsers(LicenseServerInterfaceTypes.ModuleUseInfo io_module_use_info);
        int GetUsers2(LicenseServerInterfaceTypes.ModuleUseInfo io_module_use_info);
        int GetUsers3(LicenseServerInterfaceTypes.ModuleUseInfo io_module_use_info);
        int GetUsers4(LicenseServerInterfaceTypes.ModuleUseInfo io_module_use_info);
        int GetUsers5(LicenseServerInterfaceTypes.ModuleUseInfo io_module_use_info);
        
        /// <summary>
        /// The numbered variants share one signature, and i_enable switches the license on or off.
        /// </summary>
        int EnableLicense(LicenseServerInterfaceTypes.ServerLicencesData i_sld, bool i_enable);
        int EnableLicense2(LicenseServerInterfaceTypes.ServerLicencesData i_sld, bool i_enable);
        int EnableLicense3(LicenseServerInterfaceTypes.ServerLicencesData i_sld, bool i_enable);
        /// <summary>
        /// SetDaysLeft targets a module, while SetDaysLeft2 and SetDaysLeft3 target one specific
        /// license record.
        /// </summary>
        int SetDaysLeft(ModuleID i_module, UInt32 i_days_left);
        int SetDaysLeft2(LicenseServerInterfaceTypes.ServerLicencesData i_sld, UInt32 i_days_left);
        int SetDaysLeft3(LicenseServerInterfaceTypes.ServerLicencesData i_sld, UInt32 i_days_left);

        // Auto Update
        int AutoUpdateLicence(out UInt32 o_response, LicenseServerInterfaceTypes.AutoUpdateRequestData i_request);
        /// <summary>
        /// Fills three caller lists; the lists have no key other than their position, so entries
        /// with the same index belong together.
        /// </summary>
        int AutoUpdateCCKLicences(List<string> o_ccks, List<UInt32> o_responses, List<int> o_results);

        /// <summary>
        /// Has the same signature as the getter of ILicenseServerConfigurator.
        /// </summary>
        int GetAutoUpdateConfiguration(
            out bool o_autoupdate_cckey_licenses, 
            out bool o_autoupdate_voucher_licenses, 
            out UInt64 o_autoupdate_licenses_days_left);

        int SetAutoUpdateConfiguration(
            bool i_autoupdate_cckey_licenses, 
            bool i_autoupdate_voucher_licenses, 
            UInt64 i_autoupdate_licenses_days_left);

        // User Management
        int GetUsersList(
            List<LicenseServerInterfaceTypes.ConnectedUserInfo> o_userlistConnected,
            List<LicenseServerInterfaceTypes.ConnectedUserInfo> o_userlistBlocked,
            List<LicenseServerInterfaceTypes.ConnectedUserInfo> o_userlistAllowed);

        /// <summary>
        /// Differs from GetUsersList only in that connected users come back as ConnectedUserInfoEx;
        /// the blocked and allowed lists keep ConnectedUserInfo.
        /// </summary>
        int GetUsersList2(
            List<LicenseServerInterfaceTypes.ConnectedUserInfoEx> o_userlistConnected,
            List<LicenseServerInterfaceTypes.ConnectedUserInfo> o_userlistBlocked,
            List<LicenseServerInterfaceTypes.ConnectedUserInfo> o_userlistAllowed);

        /// <summary>
        /// The user-management calls that follow identify a user by a ConnectedUserInfo value.
        /// </summary>
        int SetBlockUserAccess(
            LicenseServerInterfaceTypes.ConnectedUserInfo i_user_info);

        int KickUser(
            LicenseServerInterfaceTypes.ConnectedUserInfo i_user_info);

        int RemoveUser(
            LicenseServerInterfaceTypes.ConnectedUserInfo i_user_info);

        /// <summary>
        /// Takes both the current and the new info, so the old value can identify which entry to
        /// change.
        /// </summary>
        int ChangeUserInfo(
            LicenseServerInterfaceTypes.ConnectedUserInfo i_user_info_old,
            LicenseServerInterfaceTypes.ConnectedUserInfo i_user_info_new);

        /// <summary>
        /// Combines a module and a user, and i_block either sets or lifts the block.
        /// </summary>
        int SetBlockModuleForUser(
            LicenseServerInterfaceTypes.ModuleUseInfo io_module_use_info,
            LicenseServerInterfaceTypes.ConnectedUserInfo i_user_info, bool i_block);

        /// <summary>
        /// Sets the two flags that GetUserMngmntConfigInfo reads back.
        /// </summary>
        int SetUserMngmntConfigInfo(bool i_block_all_not_in_list, bool i_allow_any_ip);

        int GetUserMngmntConfigInfo(
            out bool o_block_all_not_in_list, 
            out bool o_allow_any_ip);
    };
}
