/*
 * Declares what the wizard asks of a licensing system. That covers state queries (expiry,
 * tampering, auto-renewal, servers), registration operations that return an IRegistrationHandle to
 * wait on, and module queries. KnownError and ModuleType are the plug-in-independent categories
 * that Plugin maps error codes and module properties onto.
 */
namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
  /// <summary>
  /// A licensing system: its licence servers, modules, activation and auto-renewal.
  /// </summary>
  internal interface IPlugin
  {
    IO.Plugin Configuration { get; }
    string[] ActiveIdentificationCodes { get; }
    bool AreAllMainLicensesExpired { get; }
    bool AreMainLicensesAvailable { get; }
    int AutoRenewalExpiryPeriod { get; }
    bool IsAutoRenewalEnabled { get; set; }
    bool IsAutoRenewalSupported { get; }
    bool IsTamperedWith { get; }
    Error LastError { get; }
    string[] Servers { get; }
    string SystemID { get; }

    IRegistrationHandle ActivateCode(params string[] codes);
    IRegistrationHandle RegisterKeyFile(string filePath);
    IRegistrationHandle UpdateServers(string[] servers);
    bool ValidateServer(string address);
    ModuleInformation[] AllModules();
    ModuleInformation[] ExpiredModules();
    BasicModuleInformation[] MainModules();
    ModuleInformation[] Modules();
    void UseFloatingLicense(string id, string version, bool use);
  }

  /// <summary>
  /// A registration running in the background.
  /// </summary>
  internal interface IRegistrationHandle
  {
    string FilePath { get; }
    RegistrationResult[] Results { get; }
    /// <summary>
    /// Blocks until the registration ends; callers read Results afterwards.
    /// </summary>
    void Wait();
  }

  internal enum KnownError
  {
    None,
    AccessDenied,
    Expired,
    InUse,
    MaxUsersReached,
    NotFound,
    StartsInFuture,
    Unknown
  }

  internal enum ModuleType
  {
    Local,
    Floating,
    Unknown
  }
}
