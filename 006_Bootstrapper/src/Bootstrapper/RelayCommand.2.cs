using System;
using System.Diagnostics;
using System.Windows.Input;

namespace Bootstrapper
{
	public class RelayCommand : ICommand
	{
		#region Fields

		private readonly Action<object> execute;
		private readonly Predicate<object> canExecute;

		#endregion

		#region Constructors	

		public RelayCommand(Action<object> execute)
			: this(execute, null)
		{ }

		public RelayCommand(Action<object> execute, Predicate<object> canExecute)
		{
			this.execute = execute;
			this.canExecute = canExecute;
		}

		#endregion

		#region ICommand Members
		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		[DebuggerStepThrough]
		public bool CanExecute(object parameter)
		{
			return this.canExecute == null || this.canExecute(parameter);
		}

		public void Execute(object parameter)
		{
			this.execute(parameter);
		}

		public void RaiseCanExecuteChanged()
		{
			CommandManager.InvalidateRequerySuggested();
		}
		#endregion
	}
}
