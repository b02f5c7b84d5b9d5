/*
 * Declares a factory that produces an AboutWindow and takes no arguments.
 */
using AutomationModule.Views;

namespace AutomationModule.WindowFactories
{
    public interface IAboutWindowFactory
    {
        AboutWindow Create();
    }
}
