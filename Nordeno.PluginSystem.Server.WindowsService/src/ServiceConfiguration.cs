/*
 * Supplies server configuration for the Windows service from a registry key under HKLM. The
 * constructor reads the storage directory once and builds a file-system storage over it, which
 * Storage returns and Dispose releases. Pending plugin registrations are registry values named by
 * GUID whose data is a definition path, and each is deleted once it has been handed out.
 */
namespace Nordeno.PluginSystem.Server.WindowsService
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using Microsoft.Win32;

  internal sealed class ServiceConfiguration : ServerConfiguration, IDisposable
  {
    private const string RegistryPath = @"Software\Nordeno\PluginSystem";

    private readonly IStorage _storage;

    public ServiceConfiguration()
    {
      _storage = new StorageFileSystem(GetStorageDirectory());
    }

    public void Dispose()
    {
      var disposable = _storage as IDisposable;

      if (disposable != null)
        disposable.Dispose();
    }

    public override string InstallationDirectory
    {
      get { return Utilities.GetThisAssemblyDirectory(); }
    }

    public override IStorage Storage
    {
      get { return _storage; }
    }

    /// <summary>
    /// Returns null when the key is missing or the value is absent; a value of another type makes
    /// the string cast throw.
    /// </summary>
    private static string GetStorageDirectory()
    {
      using (var key = Registry.LocalMachine.OpenSubKey(RegistryPath))
        return key == null ? null : (string)key.GetValue("StorageDirectory");
    }

    public static string WindowsServiceName
    {
      get { return "MatPluginSystem"; }
    }

    public static string EventLogName
    {
      get { return "Application"; }
    }

    /// <summary>
    /// Lazy iterator over a writable key: each value is deleted only when the caller asks for the
    /// next item, so stopping enumeration early leaves the last yielded entry in place. Names that
    /// do not parse as GUIDs are skipped and kept.
    /// </summary>
    public override IEnumerable<PluginRegistrationCard> GetPluginsPendingRegistration()
    {
      using (var pendingRegistration = Registry.LocalMachine.OpenSubKey(Path.Combine(RegistryPath, @"PendingRegistration"), true))
        if (pendingRegistration != null)
        {
          foreach (var valueName in pendingRegistration.GetValueNames())
          {
            Guid id;

            if (!Guid.TryParse(valueName, out id))
              continue;

            // A non-string value still yields a card, with a null path.
            var pluginDefinitionPath = pendingRegistration.GetValue(valueName) as string;

            yield return new PluginRegistrationCard
                         {
                           PluginId = id,
                           PluginDefinitionPath = pluginDefinitionPath,
                         };

            pendingRegistration.DeleteValue(valueName);
          }
        }

      // A 64-bit process reads LocalMachine through the 64-bit view, so entries written through
      // the 32-bit view are drained here as well.
      if (Environment.Is64BitProcess)
        using (var view32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
        using (var pendingRegistration = view32.OpenSubKey(Path.Combine(RegistryPath, @"PendingRegistration"), true))
          if (pendingRegistration != null)
          {
            foreach (var valueName in pendingRegistration.GetValueNames())
            {
              Guid id;

              if (!Guid.TryParse(valueName, out id))
                continue;

              var pluginDefinitionPath = pendingRegistration.GetValue(valueName) as string;

              yield return new PluginRegistrationCard
                           {
                             PluginId = id,
                             PluginDefinitionPath = pluginDefinitionPath,
                           };

              pendingRegistration.DeleteValue(valueName);
            }
          }
    }
  }
}
