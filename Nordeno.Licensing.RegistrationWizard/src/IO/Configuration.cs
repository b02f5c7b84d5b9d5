/*
 * Plain data shapes for the wizard's configuration: a root holding application details, the plugin
 * list with its default ID, and options. Plugins and licenses each carry a string-keyed property
 * bag, which is read through a lookup that tolerates a null bag.
 */
namespace Nordeno.Licensing.RegistrationWizard.IO
{
  internal class Configuration
  {
    public Application Application;
    public Plugins Plugins;
    public Options Options;
  }
  internal class Application
  {
    public string Title;
    public string Version;
    public uint? WindowHandle;
  }

  internal class Plugins
  {
    public string Default;
    public Plugin[] Available;
  }

  internal class Plugin
  {
    public const string OnlineActivateURLKey = "OnlineActivationURL";

    public string ID;
    public License[] Licenses;
    public string[] IdentificationCodes;
    public Properties Properties;
  }

  internal class License
  {
    public string ID;
    public string DisplayName;
    public bool Expired;
    public LicenseRole Role;
    public bool UseFloatingLicense;
    public string Version;
    public Properties Properties;
  }

  internal class Properties : System.Collections.Generic.Dictionary<string, string>
  {
    /// <summary>
    /// Pairs are added in order with Dictionary.Add, so a repeated key throws ArgumentException
    /// rather than overwriting; with no arguments the result is empty.
    /// </summary>
    public static Properties Create(params (string Key, string Value)[] values)
    {
      var p = new Properties();

      foreach (var v in values)
      {
        p.Add(v.Key, v.Value);
      }

      return p;
    }
  }

  internal static class PropertiesExtensions
  {
    public static string Get(this Properties properties, string key, string @default = null)
    {
      if (properties == null)
      {
        return @default;
      }

      if (properties.TryGetValue(key, out var value))
      {
        return @value;
      }

      return @default;
    }
  }

  internal class Options
  {
    public bool EnableFLSOptOut;
    public string Locale;
    public bool RequireOnlySingleMainLicense = false;
  }
}
