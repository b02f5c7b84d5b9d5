using System;
using System.Windows.Input;

namespace Nordeno.UI.MVVM
{
	/// <summary>
	/// A command that runs an action.
	/// </summary>
	public class RelayCommand : ICommand
	{
		private readonly Action _execute;

		public RelayCommand(Action execute)
		{
			_execute = execute;
		}

		public event EventHandler CanExecuteChanged { add { } remove { } }

		public bool CanExecute(object parameter) => true;

		public void Execute(object parameter) => _execute();
	}

	/// <summary>
	/// A command that runs an action on its parameter.
	/// </summary>
	public class RelayCommand<T> : ICommand
	{
		private readonly Action<T> _execute;

		public RelayCommand(Action<T> execute)
		{
			_execute = execute;
		}

		public event EventHandler CanExecuteChanged { add { } remove { } }

		public bool CanExecute(object parameter) => true;

		public void Execute(object parameter) => _execute((T)parameter);
	}
}
