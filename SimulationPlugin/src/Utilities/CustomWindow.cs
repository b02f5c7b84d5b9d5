using System.Windows;

namespace SimulationPlugin.Utilities
{
    /// <summary>
    /// The plug-in's own window: kept invisible, it owns the engine's dialogs in the host
    /// application's stead.
    /// </summary>
    public class CustomWindow : Window
    {
    }
}
