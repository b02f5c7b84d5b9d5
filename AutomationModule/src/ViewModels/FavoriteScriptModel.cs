/*
 * Holds one priority entry (a numeric value, an id and a display name) as an object a UI can bind
 * to. Every setter goes through SetProperty, which stores the value, raises PropertyChanged only
 * when the value differs from the current one, and reports whether it changed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AutomationModule.ViewModels
{
    public class FavoriteScriptModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            // Static object.Equals treats two nulls as equal, so setting null over null raises
            // nothing.
            if (!Equals(field, newValue))
            {
                field = newValue;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }

                return true;
            }
            return false;
        }

        private long _priorityValue;
        private long _priorityId;
        private string _priorityDisplayName;

        public long PriorityValue
        {
            get => _priorityValue;
            set => this.SetProperty(ref _priorityValue, value, "PriorityValue");
        }

        public long PriorityId
        {
            get => _priorityId;
            set => this.SetProperty(ref _priorityId, value, "PriorityId");
        }

        public string PriorityDisplayName
        {
            get => _priorityDisplayName;
            set => this.SetProperty(ref _priorityDisplayName, value, "PriorityDisplayName");
        }
    }
}
