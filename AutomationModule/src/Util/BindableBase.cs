/*
 * Gives view models one setter that stores a value and raises PropertyChanged with the calling
 * property's name. It acts only when Equals finds the values different; an equal value leaves the
 * field alone and returns false.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AutomationModule.Util
{
    /// <summary>
    /// Base of the view models: tells the view which property changed.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, newValue))
            {
                return false;
            }

            field = newValue;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
