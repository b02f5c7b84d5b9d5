/*
 * Owns the active licensing plugin and records which system it belongs to, along with one
 * alternative system. Initialize picks the configured default and the first other available ID.
 * SwitchTo disposes the previous plugin, builds the new one and then records both IDs, which
 * SwitchToOtherSystem swaps.
 */
using System;
using System.Linq;

using Nordeno.Licensing.RegistrationWizard.IO;

namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
  internal class PluginManager : IDisposable
  {
    private readonly Context _context = null;

    public string CurrentSystemID { get; private set; }
    public string OtherSystemID { get; private set; }

    public IPlugin Plugin { get; private set; }

    public PluginManager(Context context)
    {
      _context = context;
      Plugin = null;
      CurrentSystemID = null;
      OtherSystemID = null;
    }

    public void Initialize()
    {
      var plugins = _context.Configuration.Plugins;

      // The first available ID that differs from the default, or null if there is none; e.g.
      // Available [A, B] with Default A gives B.
      var other = plugins.Available.Where(p => p.ID != plugins.Default).Select(p => p.ID).FirstOrDefault();

      SwitchTo(plugins.Default, other);
    }
    /// <summary>
    /// Swaps the recorded pair, so two successful calls return to the starting system.
    /// </summary>
    public void SwitchToOtherSystem() => SwitchTo(OtherSystemID, CurrentSystemID);

    public void SwitchTo(string systemID, string otherSystemID = null)
    {
      (Plugin as IDisposable)?.Dispose();

      if (systemID == "AldaLor")
      {
        // Ignore 'otherSystemID' for now. This may change as the SPIKE continues and the license server changes

        Plugin = new Licensing.Plugin(_context, systemID, new LicensePluginsNet.AldaLorPluginBuilder().build());
      }
      else
      {
        throw new NotImplementedException();
      }

      // IDs are assigned only after the plugin is built, so an unknown ID leaves the previously
      // recorded IDs unchanged.
      OtherSystemID = otherSystemID;
      CurrentSystemID = systemID;
    }

    public void Dispose()
    {
      (Plugin as IDisposable)?.Dispose();
    }
  }
}
