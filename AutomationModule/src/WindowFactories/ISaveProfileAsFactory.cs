/*
 * Declares a factory that builds SaveProfileAs from a script id and a profile name.
 */
using AutomationModule.XamlTools;

namespace AutomationModule.WindowFactories
{
    public interface ISaveProfileAsFactory
    {
        SaveProfileAs Create(long scriptId, string profileName);
    }
}
