using System;
using System.Collections.Generic;

namespace LicenseArchitectureNet
{
    /// <summary>
    /// Contains last error code.
    /// </summary>
    public class ErrorCode
    {
        public ErrorCode()
        {
            PublicError = KnownPublicErrorCode.Ok;
            InternalError = 0;
            What = string.Empty;
        }
        
        public ErrorCode(KnownPublicErrorCode publicError, int internalError, string internalErrorMessage)
        {
            PublicError = publicError;
            InternalError = internalError;
            What = internalErrorMessage;
        }

        /// <summary> Error code that is common for all plugins of this version. </summary>
        public KnownPublicErrorCode PublicError { get; set; }

        /// <summary>
        /// Error code that corresponds to the plugin in use.
        /// Can be zero if no error detected or there is no internal error code to return.
        /// </summary>
        public int InternalError { get; set; }
        
        /// <summary> Error description. </summary>
        public string What { get; set; }

        public bool IsSuccess()
        {
            return PublicError == KnownPublicErrorCode.Ok;
        }
    }
    
    /// <summary>
    /// Describes a module, license for modules uses.
    /// </summary>
    public class LicenseModule
    {
        public string ModuleName { get; set; }

        public string ModuleVersion { get; set; }
    }


    /// <summary>
    /// Specifies is license is locked or just verified.
    /// </summary>
    public enum CheckType
    {
        CHECK = 0,
        LOCK = 1
    }
    
    /// <summary>
    /// Licensing interface that allows to verify and lock licenses, get some license property.
    /// </summary>
    public interface ILicenseCheck : IDisposable
    {
        ErrorCode CheckLicense(string name, string version, CheckType type);
        IReadOnlyDictionary<string, ErrorCode> CheckLicenses(IReadOnlyDictionary<string, string> licenses, CheckType type = CheckType.CHECK);

        ErrorCode ReleaseLicense(string name, string version);
        ErrorCode ReleaseLicenses(IReadOnlyDictionary<string, string> licenses);

        ErrorCode ResetLicenses();
        ErrorCode ResetLicense(string name, string version);

        ErrorCode RefreshState();
        
        Tuple<DateTime, ErrorCode> GetEndDate(string name, string version);

        Tuple<string, ErrorCode> GetCustomProperty(string name, string version, string propertyName);
    }
    
    
    /// <summary>
    /// Counter interface for working with float licenses. Can update used counter, request counter value and check license expired state.
    /// </summary>
    public interface ILicenseCounterCheck : IDisposable
    {
        ErrorCode UpdateCounter(string name, string version, long value);
        Tuple<long, ErrorCode> GetCounterValue(string name, string version);
        Tuple<DateTime, ErrorCode> GetEndDate(string name, string version);
    }
    
    /// <summary>
    /// Provides methods for parsing, storing and activating license.
    /// </summary>
    public interface ILicenseManagement : IDisposable
    {
        /// <summary>
        /// Adds license to the provided path.
        /// </summary>
        /// <param name="licenseSource"> Source of license that is determined by plugin type. For the local plugin this is path to the directory, for the remote plugin this is a path to the file on a remote server or network share. </param>
        /// <returns>Returns a success code if license was found and added, else an error code.</returns>
        ErrorCode AddLicense(string licenseSource, string serverUrl = null);

        /// <summary>
        /// Returns system id and success/fail code.
        /// </summary>
        Tuple<string, ErrorCode> GetSystemUniqueID(string serverUrl = null);

        /// <summary>
        /// Download and adds a *.lic file at the specified address, targeting the web-request endpoint for this server.
        /// </summary>
        /// <param name="activationKey">Actual data to be passed with web-request.</param>
        /// <param name="webRequestUrl">Relative or absolute URL.</param>
        /// <param name="serverUrl">Must be a valid URL for a valid existing server; none means the plugin's own.</param>
        ErrorCode RequestLicense(string activationKey, string webRequestUrl, string serverUrl = null);

        /// <summary>
        /// If server already registered for some external storage (like local or remote for example) will do nothing.
        /// If not, will create a new storage, connects to it and loads new licenses.
        /// </summary>
        ErrorCode AddServer(string serverUrl);

        /// <summary>
        /// Returns list of all servers currently registered.
        /// </summary>
        Tuple<IList<string>, ErrorCode> GetServersList();

        /// <summary>
        /// Unregisters server and removes all stored info.
        /// </summary>
        ErrorCode DeleteServer(string serverUrl);

        /// <summary>
        /// Returns list of all licenses installed with version strings.
        /// For perpetual licenses (maintenance code and lock plan) version string will be empty.
        /// Method is applied to server, so will return actual server state.
        /// If you need to get plugin content you must apply this method to it, not server, because plugin state can differ from actual one.
        /// </summary>
        Tuple<IList<LicenseModule>, ErrorCode> GetLicensesList(string serverUrl = null);

        /// <summary>
        /// Returns version of a server with a name assembly name component put in here.
        /// </summary>
        Tuple<string, ErrorCode> GetServerVersion(string serverUrl);

        /// <summary>
        /// Checks up is it possible to operate with licenses.
        /// </summary>
        Tuple<bool, ErrorCode> IsClockTamperingDetected(string serverUrl = null);
    }

    /// <summary>
    /// Notifications of a plugin to its host.
    /// </summary>
    public interface ILicenseCallbacks
    {
    }

    /// <summary>
    /// Provides access to the check, management, counter and callbacks interfaces of a plugin.
    /// </summary>
    public interface ILicensePlugin : IDisposable
    {
        ILicenseCheck GetCheckInterface();
        ILicenseManagement GetManagementInterface();
        ILicenseCounterCheck GetLicenseCounterInterface();
        ILicenseCallbacks GetCallbacksInterface();
    }
    
    /// <summary>
    /// Codes of errors which can occur when working with the licenses. Public, common for all plugins.
    /// </summary>
    public enum KnownPublicErrorCode
    {
        /// <summary> No errors. </summary>
        Ok = 0,

        /// <summary> Unknown internal error occured. </summary>
        InternalError = -1,

        /// <summary> License was not found. </summary>
        LicenseNotFound = -2,

        /// <summary> License has expired. </summary>
        LicenseExpired = -3,

        /// <summary> License file was found corrupted or damaged. </summary>
        LicenseFileCorrupted = -4,

        /// <summary> Can't establish connection to server or server is down. </summary>
        ServerConnectionFailed = -5,

        /// <summary> Maximum amount of user allowed by license has been reached. </summary>
        UsageLimit = -6,

        /// <summary> some of the required custom properties not registered by license manager plugin. </summary>
        CustomPropertyNotRegistered = -7,

        /// <summary>The license not added to the server.</summary>
        LicenseNotAdded = -8,

        /// <summary> Cant load license. </summary>
        LicenseLoadFailed = -9,

        /// <summary> Method unimplemented. </summary>
        NotImplemented = -998,

        /// <summary> Method unsupported by server/plugin/setup. </summary>
        NotSupported = -999
    }
}
