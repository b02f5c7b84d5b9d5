/*
 * Base for view models: derived setters call OnPropertyChanged so WPF bindings refresh.
 */
namespace Bootstrapper
{
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Linq.Expressions;
	using System.Reflection;

	/// <summary>
	/// Base class for classes that implement the <see cref="INotifyPropertyChanged"/> interface.
	/// </summary>
	public abstract class PropertyNotifyBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Calls to this method are left out of builds that do not define the DEBUG symbol.
		/// </summary>
		[Conditional("DEBUG")]
		[DebuggerStepThrough]
		public void VerifyPropertyName(string propertyName)
		{
			var property = TypeDescriptor.GetProperties(this)[propertyName];
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copying the delegate to a local means an unsubscribe between the null check and the
			// call cannot lead to a null invocation.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				var e = new PropertyChangedEventArgs(propertyName);
				handler(this, e);
			}
		}
	}
}
