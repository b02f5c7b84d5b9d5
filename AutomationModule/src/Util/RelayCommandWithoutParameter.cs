using System;

namespace AutomationModule.Util
{
    /// <summary>
    /// A command whose action takes no parameter.
    /// </summary>
    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action executeMethod) : base(_ => executeMethod())
        {
        }
    }
}
