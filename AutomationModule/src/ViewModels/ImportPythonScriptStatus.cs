/*
 * Carries the progress of one Python script import as four bindable strings: a task, its status, a
 * description and a path. The same object is also usable through the IImportPythonScriptStatus
 * interface. Each setter passes through SetProperty, which assigns the value and notifies
 * listeners only on a real change.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using AutomationModule.Helper.Model;

namespace AutomationModule.ViewModels
{
    public class ImportPythonScriptStatus : INotifyPropertyChanged, IImportPythonScriptStatus
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Returns true only when the value changed; the setters pass their property name
        /// explicitly, which overrides the CallerMemberName default.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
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

        private string _task;
        private string _status;
        private string _description;
        private string _path;

        public string Task
        {
            get => _task;
            set => this.SetProperty(ref _task, value, "Task");
        }
        
        public string Status
        {
            get => _status;
            set => this.SetProperty(ref _status, value, "Status");
        }

        public string Description
        {
            get => _description;
            set => this.SetProperty(ref _description, value, "Description");
        }

        public string Path
        {
            get => _path;
            set => this.SetProperty(ref _path, value, "Path");
        }
    }
}
