/*
 * Declares an operation that can be executed, canceled and asked for its window.
 */
using System.Windows;

namespace AutomationModule.Processors
{
    public interface IAutomationModuleOperation
    {
        void Cancel();

        void Execute();

        Window GetWindow();
    }
}
