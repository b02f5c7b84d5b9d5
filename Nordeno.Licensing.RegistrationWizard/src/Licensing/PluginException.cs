/*
 * Plugin failure with an optional help instruction; CanHelpUser is true only through the
 * two-argument constructor, and every message gets a "Plugin failure: " prefix.
 */
using System;

namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
  internal class PluginException : Exception
  {
    public bool CanHelpUser { get; }
    public string HelpInstruction { get; }

    public PluginException(string message) : this(message, false, null) { }

    public PluginException(string message, string helpInstruction) : this(message, true, helpInstruction) { }

    PluginException(string message, bool canHelpUser, string helpInstruction) : base($"Plugin failure: {message}")
    {
      CanHelpUser = canHelpUser;
      HelpInstruction = helpInstruction;
    }
  }
}
