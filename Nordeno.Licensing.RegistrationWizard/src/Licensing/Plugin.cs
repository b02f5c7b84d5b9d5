/*
 * Adapts one external licence plug-in to IPlugin. Licence checks go through the external check
 * interface and registrations through its management interface. Failing error codes map to
 * KnownError values, and Must records LastError and throws PluginException. Server-list reads and
 * changes go through one TaskQueue with RunSync, and registrations are wrapped in
 * RegistrationHandle. Auto-renewal state comes from a local licence server configurator and is
 * cached until a write clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;

using Nordeno.Licensing.RegistrationWizard.IO;
using Nordeno.UI.MVVM;
using Nordeno.UI.VisualComponents.Behaviors;

using static NorraVio.LocalLicenseServerConfigurator;

using ModuleType = Nordeno.Licensing.RegistrationWizard.Licensing.ModuleType;

namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
  internal class Plugin : IPlugin, IDisposable
  {
    #region formatting

    private PluginException CreateException(LicenseArchitectureNet.ErrorCode error)
    {
      var publicError = error.PublicError;

      var help = CreateHelpInstruction(error);

      return new PluginException($"Error while executing '{error.What}' ({error.InternalError})", help);
    }

    private string CreateHelpInstruction(LicenseArchitectureNet.ErrorCode error)
    {
      _ = error.PublicError;

      return null;
    }

    /// <summary>
    /// Unpacks a (value, error) pair, throws through Must on failure and otherwise returns the
    /// value.
    /// </summary>
    private T Must<T>(Func<Tuple<T, LicenseArchitectureNet.ErrorCode>> action)
    {
      var (result, error) = action();

      Must(error);

      return result;
    }

    /// <summary>
    /// LastError is set before the throw, so a caller that catches the exception can still read the
    /// error.
    /// </summary>
    private void Must(LicenseArchitectureNet.ErrorCode error)
    {
      if (error.IsSuccess())
      {
        return;
      }

      LastError = ToError(error);

      throw CreateException(error);
    }

    #endregion

    /// <summary>
    /// Applies each licence's UseFloatingLicense setting. The first exception ends the loop and is
    /// ignored, so the licences after it are left unchanged.
    /// </summary>
    private void Initialize()
    {
      try
      {
        foreach (var license in _licenses)
        {
          UseFloatingLicense(license.ID, license.Version, license.UseFloatingLicense);
        }
      }
      catch (Exception)
      {
        // Ignore
      }
    }

    private sealed class AutoRenewalInformation
    {
      public bool Supported { get; set; }
      public bool Enabled { get; set; }
      public int ExpiryPeriod { get; set; }
    }

    private AutoRenewalInformation _autoRenewal;

    /// <summary>
    /// Reads the configurator when nothing is cached, or on refresh when the cache says supported;
    /// a cached unsupported state is returned without reading. Result 0 gives supported, enabled if
    /// either flag is set, with the configured day count. The one other recognised code gives
    /// unsupported with 14 days. Any other result caches null, so the next call reads again.
    /// </summary>
    private AutoRenewalInformation AutoRenewal(bool refresh)
    {
      if (_autoRenewal == null || (refresh && _autoRenewal.Supported))
      {
        var result = _llsConfigurator.GetAutoUpdateConfiguration(out var automatic, out var other, out var days);

        if (result == 0)
        {
          _autoRenewal = new AutoRenewalInformation { Supported = true, Enabled = automatic | other, ExpiryPeriod = (int)days };
        }
        else if (result == unchecked((int)0x80010005))
        {
          _autoRenewal = new AutoRenewalInformation { Supported = false, Enabled = false, ExpiryPeriod = 14 };
        }
        else
        {
          _autoRenewal = null;
        }
      }

      return _autoRenewal;
    }

    /// <summary>
    /// All server-list access in this class goes through this queue with RunSync.
    /// </summary>
    private TaskQueue _serverManipulation;
    private readonly Context _context;
    private readonly LicenseArchitectureNet.ILicensePlugin _external;
    private readonly IO.Plugin _configuration;
    private readonly License[] _licenses;
    private readonly NorraVio.LocalLicenseServerConfigurator _llsConfigurator;

    public Plugin(Context context, string systemID, LicenseArchitectureNet.ILicensePlugin external)
    {
      _context = context;
      _external = external;
      _configuration = _context.Configuration.Plugins.Available.Single(p => p.ID == systemID);
      _licenses = _configuration.Licenses;
      _serverManipulation = new TaskQueue();
      _llsConfigurator = new NorraVio.LocalLicenseServerConfigurator();

      // Runs in the background, so the constructor returns before the settings are applied and
      // they may overlap early calls on the external plug-in.
      Task.Run(() =>
      {
        Initialize();
      });
    }

    public IO.Plugin Configuration => _configuration;
    public string[] ActiveIdentificationCodes => _configuration.IdentificationCodes;

    public bool AreAllMainLicensesExpired =>
      _licenses.All(l => l.Role == LicenseRole.Main) && _licenses.All(l => l.Expired);

    /// <summary>
    /// Each read refreshes the external check state through CheckMainLicense.
    /// </summary>
    public bool AreMainLicensesAvailable => CheckMainLicense() == null;

    public int AutoRenewalExpiryPeriod
    {
      get
      {
        var ar = AutoRenewal(false);

        return ar?.ExpiryPeriod ?? 14;
      }
    }

    public bool IsAutoRenewalEnabled
    {
      get
      {
        var ar = AutoRenewal(false);

        return ar?.Enabled ?? false;
      }
      set
      {
        // Refreshes first so the expiry period written back is current; when the state can't be
        // read, the set does nothing. Both flags get the same value, and the cache is cleared so
        // the next read reloads it.
        var ar = AutoRenewal(true);

        if (ar == null)
        {
          return;
        }

        _llsConfigurator.SetAutoUpdateConfiguration(value, value, (ulong)ar.ExpiryPeriod);

        _autoRenewal = null;
      }
    }

    public bool IsAutoRenewalSupported
    {
      get
      {
        var ar = AutoRenewal(false);

        return ar?.Supported ?? false;
      }
    }

    public bool IsTamperedWith
    {
      get
      {
        var (isTamperedWith, result) = _external.GetManagementInterface().IsClockTamperingDetected();

        // A failed tampering query counts as not tampered.
        return result.IsSuccess() ? isTamperedWith : false;
      }
    }

    public Error LastError { get; private set; }

    private string[] GetServers()
    {
      var result = _external.GetManagementInterface().GetServersList();

      Must(result.Item2);

      return result.Item1.ToArray();
    }

    public string[] Servers => _serverManipulation.RunSync(() => GetServers());

    #region Information

    public string SystemID => Must(() => _external.GetManagementInterface().GetSystemUniqueID());

    public IRegistrationHandle ActivateCode(params string[] codes)
      => RegistrationHandle.Register(() =>
      {
        var _ = _context.Configuration;
        var url = _configuration.Properties.Get("OnlineActivationURL");

        var results = new List<RegistrationResult>();

        // Each code is tried on its own, so one failure doesn't stop the rest, and results keep
        // the input order.
        foreach (var code in codes)
        {
          var result = _external.GetManagementInterface().RequestLicense(code, url);

          if (result.IsSuccess())
          {
            results.Add(new CodeActivatedSuccessfully(code));
          }
          else
          {
            results.Add(new CodeActivationFailed(code, result.InternalError));
          }
        }

        // Replaces the stored identification codes with those of the successful activations. If
        // none succeeded the list becomes empty and the main-licence check is skipped.
        _configuration.IdentificationCodes = results.OfType<CodeActivatedSuccessfully>().Select(r => r.IdentificationCode).ToArray();

        if (_configuration.IdentificationCodes.Any())
        {
          var check = CheckMainLicense();

          if (check != null)
            results.Add(check);
        }

        // Uses the cached auto-renewal state: an explicit unsupported state adds a notice, and
        // unreadable state adds nothing.
        var ar = AutoRenewal(false);

        if (ar != null && ar.Supported == false)
        {
          results.Add(new AutoRenewalIsNotSupported());
        }

        return results.ToArray();
      });

    /// <summary>
    /// Refreshes the check state and checks every main licence; ToDictionary throws if two share an
    /// ID. With RequireOnlySingleMainLicense one passing licence is enough; otherwise the first
    /// failure becomes a MainLicenseNotFound carrying its code, and null means no problem. Example:
    /// with one passing and one failing main licence, the result is null with the option and
    /// MainLicenseNotFound without it.
    /// </summary>
    private RegistrationResult CheckMainLicense()
    {
      _external.GetCheckInterface().RefreshState();

      var results = _external.GetCheckInterface().CheckLicenses(_licenses.Where(l => l.Role == LicenseRole.Main).ToDictionary(l => l.ID, l => l.Version));

      if (_context.Configuration.Options.RequireOnlySingleMainLicense)
      {
        if (results.Any(r => r.Value.IsSuccess()))
        {
          return null;
        }
      }

      var error = results.FirstOrDefault(r => !r.Value.IsSuccess()).Value;
      if (error != null)
      {
        return new MainLicenseNotFound(_context.Configuration.Application.Title, error.InternalError);
      }

      return null;
    }

    #endregion

    public void Dispose()
    {
      _external?.Dispose();
    }

    /// <summary>
    /// Looks up the module's non-counter entry: Local if its properties say local, Floating
    /// otherwise, and Unknown when there is no such entry.
    /// </summary>
    private ModuleType ModuleTypeByProperties(IDictionary<LicensePluginsNet.ModuleCheckKey, LicensePluginsNet.ModuleCheckProperties> properties, string id)
    {
      if (properties.TryGetValue(new LicensePluginsNet.ModuleCheckKey { moduleName = id, isCounter = false }, out var p))
      {
        if (p.isLocal)
        {
          return ModuleType.Local;
        }

        return ModuleType.Floating;
      }

      return ModuleType.Unknown;
    }

    /// <summary>
    /// Lists the installed licences from the management interface, or an empty array on failure.
    /// Entries that are not AldaLorModule are dropped, and only the first of each name-and-version
    /// pair is kept. The rest is sorted by name, then version, with NaturalOrder.StringComparer.
    /// Display names come from a matching configured licence, or else the module name.
    /// </summary>
    public ModuleInformation[] AllModules()
    {
      var (modules, result) = _external.GetManagementInterface().GetLicensesList();

      if (!result.IsSuccess())
      {
        return Array.Empty<ModuleInformation>();
      }

      var check = _external.GetCheckInterface() as LicensePluginsNet.IAldaLorCheck;

      var properties = check.GetCheckedModuleProperties();
      var unique = new List<(String, String)>();

      // Records each pair it accepts, so the first module with a given name and version passes and
      // later ones are filtered out.
      bool isFirstOccurrence(LicensePluginsNet.AldaLorModule l)
      {
        var nameAndVersion = (l.ModuleName, l.ModuleVersion);
        if (unique.Contains(nameAndVersion)) return false;

        unique.Add(nameAndVersion);
        return true;
      }

      string displayName(string id)
      {
        var license = _licenses.FirstOrDefault(l => l.ID == id);

        if (license == null) { return id; }

        return license.DisplayName;
      }

      var moduleInformation = modules.Distinct().OfType<LicensePluginsNet.AldaLorModule>().Where(isFirstOccurrence).OrderBy(l => l.ModuleName, Nordeno.UI.VisualComponents.Behaviors.NaturalOrder.StringComparer).ThenBy(l => l.ModuleVersion, Nordeno.UI.VisualComponents.Behaviors.NaturalOrder.StringComparer)
      .Select(l => new ModuleInformation
      {
        ID = l.ModuleName,
        DisplayName = displayName(l.ModuleName),
        Version = l.ModuleVersion,
        Type = ModuleTypeByProperties(properties, l.ModuleName),
        ExpiresAt = l.EndDate,
        Error = KnownError.None,
        ErrorCode = 0,
        Platform = l.Platform.ToString(),
        UseFloatingLicense = check.GetModuleUseRemoteServers(l.ModuleName, l.ModuleVersion)
      });

      // The query is enumerated here, so the duplicate filter and the per-module remote-server
      // queries run now.
      return moduleInformation.ToArray();
    }

    /// <summary>
    /// Expired and all modules are queried with type and floating details; main modules skip that
    /// lookup and are reduced to basic information.
    /// </summary>
    public ModuleInformation[] ExpiredModules() => QueryModules(_licenses.Where(l => l.Expired));
    public BasicModuleInformation[] MainModules() => QueryModules(_licenses.Where(l => l.Role == LicenseRole.Main), false).ToBasic();

    public ModuleInformation[] Modules() => QueryModules(_licenses);

    /// <summary>
    /// Checks all given licences in one call and builds one entry per licence in input order. Type
    /// and floating use come from IAldaLorCheck when it is available and requested; otherwise they
    /// stay Unknown and true. A failed check stores its mapped error and code, and a licence
    /// missing from the results gets NotFound with code -1. A passing licence asks for its end
    /// date, and ExpiresAt stays MinValue unless that call succeeds.
    /// </summary>
    private ModuleInformation[] QueryModules(IEnumerable<License> licenses, bool queryExtraInformation = true)
    {
      var check = _external.GetCheckInterface();

      check.RefreshState();

      var results = check.CheckLicenses(licenses.ToDictionary(l => l.ID, l => l.Version));

      var aldaLorCheck = check as LicensePluginsNet.IAldaLorCheck;

      var extraInformation = new Dictionary<string, (ModuleType Type, bool UseFloating)>();

      if (queryExtraInformation && aldaLorCheck != null)
      {
        var properties = aldaLorCheck.GetCheckedModuleProperties();

        foreach (var license in licenses)
        {
          var type = ModuleTypeByProperties(properties, license.ID);

          var useFloatingLicense = aldaLorCheck.GetModuleUseRemoteServers(license.ID, license.Version);

          extraInformation[license.ID] = (type, useFloatingLicense);
        }
      }

      var infos = licenses.Select(l =>
      {
        var info = new ModuleInformation
        {
          ID = l.ID,
          DisplayName = l.DisplayName,
          Type = ModuleType.Unknown,
          Version = l.Version,
          ExpiresAt = DateTime.MinValue,
          Error = KnownError.None,
          UseFloatingLicense = true
        };

        if (extraInformation.ContainsKey(l.ID))
        {
          var (type, useFloating) = extraInformation[l.ID];

          info.Type = type;
          info.UseFloatingLicense = useFloating;
        }

        if (results.TryGetValue(l.ID, out var r))
        {
          if (!r.IsSuccess())
          {
            info.Error = ToKnownError(r);
            info.ErrorCode = r.InternalError;

            return info;
          }
        }
        else
        {
          info.Error = KnownError.NotFound;
          info.ErrorCode = -1;

          return info;
        }

        var (endDate, result) = check.GetEndDate(l.ID, l.Version);

        info.Error = ToKnownError(result);
        info.ErrorCode = result.InternalError;
        if (info.Error == KnownError.None)
        {
          info.ExpiresAt = endDate;
        }

        return info;
      });

      return infos.ToArray();
    }

    /// <summary>
    /// Does nothing when the check interface isn't IAldaLorCheck.
    /// </summary>
    public void UseFloatingLicense(string id, string version, bool use)
    {
      if (!(_external.GetCheckInterface() is LicensePluginsNet.IAldaLorCheck check))
      {
        return;
      }

      check.SetModuleUseRemoteServers(id, version, use);
    }

    /// <summary>
    /// A failed AddLicense returns only its failure; a success is paired with the main-licence
    /// problem if one remains.
    /// </summary>
    public IRegistrationHandle RegisterKeyFile(string filePath)
      => RegistrationHandle.Register(() =>
      {
        var result = _external.GetManagementInterface().AddLicense(filePath);

        if (!result.IsSuccess())
        {
          return WrapRegistrationResult(new KeyFileActivationFailed(result.InternalError));
        }

        return AddMainLicenseResult(new KeyFileActivatedSuccessfully());
      });

    /// <summary>
    /// Runs on the server queue inside the registration. It adds servers that are in the new list
    /// but not the current one, with duplicates collapsed, then deletes current servers absent from
    /// the new list. Example: current {a, b} and new {b, c, c} adds c and deletes a. The result is
    /// success, or only the main-licence problem if one remains.
    /// </summary>
    public IRegistrationHandle UpdateServers(string[] servers)
      => RegistrationHandle.Register(() => _serverManipulation.RunSync(() =>
         {
           var all = TryGetServers();

           if (all == null)
           {
             return AddMainLicenseResult(new FailedToConnectToServer());
           }

           foreach (var server in FromSet(servers, all).Distinct())
           {
             _external.GetManagementInterface().AddServer(server);
           }

           foreach (var server in FromSet(all, servers))
           {
             _external.GetManagementInterface().DeleteServer(server);
           }

           return CheckMainLicenseResult(new SuccessfullyConnectedToServer());
         }));

    /// <summary>
    /// A PluginException from reading servers becomes an empty list; other exceptions pass through.
    /// </summary>
    private string[] TryGetServers()
    {
      try
      {
        return GetServers();
      }
      catch (PluginException) { return Array.Empty<string>(); }
    }

    /// <summary>
    /// Tests an address by adding it when it isn't already configured, asking that server for its
    /// version, then removing it again. An address that fails to add is invalid; otherwise valid
    /// means the version query succeeded. Runs on the same queue as UpdateServers.
    /// </summary>
    public bool ValidateServer(string address)
      => _serverManipulation.RunSync(() =>
      {
        var servers = TryGetServers();
        var management = _external.GetManagementInterface();

        var remove = servers == null || servers.Contains(address) == false;

        if (remove && !management.AddServer(address).IsSuccess())
        {
          return false;
        }

        var (_, version) = management.GetServerVersion(address);

        // Only an address added here is removed, so an already configured server stays.
        if (remove)
        {
          management.DeleteServer(address);
        }

        return version.IsSuccess();
      });

    private RegistrationResult[] WrapRegistrationResult(params RegistrationResult[] results)
    {
      return results;
    }

    /// <summary>
    /// Keeps the original result and appends the main-licence problem when there is one.
    /// </summary>
    private RegistrationResult[] AddMainLicenseResult(RegistrationResult result)
    {
      var check = CheckMainLicense();

      if (check != null)
      {
        return WrapRegistrationResult(result, check);
      }

      return WrapRegistrationResult(result);
    }

    /// <summary>
    /// Replaces the result with the main-licence problem when there is one.
    /// </summary>
    private RegistrationResult[] CheckMainLicenseResult(RegistrationResult result)
    {
      var check = CheckMainLicense();

      if (check == null)
      {
        return WrapRegistrationResult(result);
      }

      return WrapRegistrationResult(check);
    }

    private Error ToError(LicenseArchitectureNet.ErrorCode error)
    {
      return new Error
      {
        Code = error.InternalError,
        Known = ToKnownError(error)
      };
    }

    /// <summary>
    /// Success gives None, the listed internal codes map to their categories, and any other code
    /// gives Unknown.
    /// </summary>
    private KnownError ToKnownError(LicenseArchitectureNet.ErrorCode error)
    {
      if (error.IsSuccess())
      {
        return KnownError.None;
      }

      switch (error.InternalError)
      {
        case -9: return KnownError.MaxUsersReached;
        case -14: return KnownError.InUse;
        case -44: return KnownError.AccessDenied;
        case -2: return KnownError.NotFound;
        case -3: return KnownError.Expired;
        case -4: return KnownError.StartsInFuture;

        default: return KnownError.Unknown;
      }
    }

    /// <summary>
    /// Returns the items of set not in subtract, keeping order and duplicates: FromSet({a, b, a},
    /// {b}) gives {a, a}.
    /// </summary>
    internal static string[] FromSet(string[] set, string[] subtract)
    {
      return set.Where(i => subtract.Contains(i) == false).ToArray();
    }
  }
}
