using System;
using System.Windows.Input;

namespace AutomationModule.Util
{
    /// <summary>
    /// A generic ICommand-implementation which considerably
    /// simplifies the implementation of commanding in M-V-VM
    /// 
    /// Usage:
    /// // this creates an command-object which executes the passed lambda-function 
    /// // when executed
    /// ICommand command = new RelayCommand(x => Debug.WriteLine("It works" + x))
    /// 
    /// // now the command can be passed to a WPF-Control,
    /// // e.g. a button which will execute the lambda-function
    /// // when clicked
    /// myButton.Command = command;
    /// </summary>
    /// <typeparam name="T">
    /// The type of the command-parameter:
    /// It will be passed whenever this command is executed
    /// by the WPF-control
    /// </typeparam>
    public class RelayCommand<T> : ICommand
    {
        private Action<T> execute;
        private Func<T, bool> canExecute;

        private EventHandler canExecuteRaised;

        public RelayCommand(Action<T> executeMethod)
        {
            this.canExecuteRaised += (a, b) => { };
            this.execute = executeMethod;
        }

        public RelayCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            this.canExecuteRaised += (a, b) => { };
            this.execute = executeMethod;
            this.canExecute = canExecuteMethod;
        }

        /// <summary>
        /// Method to raise event. Usefull if user action has changed CanExecute status of command.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            canExecuteRaised(this, EventArgs.Empty);
        }

        /// <summary>
        /// Method to determine, if the command can execute with the given command-parameter
        /// </summary>
        /// <param name="parameter">
        /// The parameter to use in this context, if the command can be executed;
        /// if the command does not require the parameter to be passed,
        /// this object can be set to null
        /// </param>
        /// <returns></returns>
        bool ICommand.CanExecute(object parameter)
        {
            if (canExecute != null)
            {
                T parameterT = (T)parameter;
                return canExecute(parameterT);
            }

            if (execute != null)
            {
                return true;
            }

            return false;
        }

        #region ICommand Members

        /// <summary>
        /// Will be raised, if we can execute the command might have changed
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { canExecuteRaised += value; }
            remove { canExecuteRaised -= value; }
        }

        /// <summary>
        /// Method to execute the command with the given parameter
        /// </summary>
        /// <param name="parameter">
        /// The parameter to use in this command; if the command does not
        /// require a parameter, it can be set to null
        /// </param>
        void ICommand.Execute(object parameter)
        {
            if (execute != null)
            {
                execute((T)parameter);
            }
        }

        #endregion
    }
}
