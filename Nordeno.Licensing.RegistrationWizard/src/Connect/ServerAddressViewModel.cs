/*
 * View model for one editable server row. Host and Port are stored separately; Address joins them
 * as host:port and its setter splits the text with Parse. Every change to the address
 * re-validates: Status drops to Unknown, and for a row with a host the plug-in's ValidateServer
 * runs through LastUpdateViewModel. That callback sets Good or Error unless the row is marked
 * duplicate. The Delete command raises DeleteRequested so that whoever subscribed can remove the
 * row.
 */
using System;
using System.Windows.Input;
using Nordeno.Licensing.RegistrationWizard.Licensing;
using Nordeno.UI.MVVM;
using Nordeno.UI.VisualComponents.Controls;

namespace Nordeno.Licensing.RegistrationWizard.Connect
{
    /// <summary>
    /// One licence server address, host and port; it is checked against the licensing system whenever it changes.
    /// </summary>
    internal class ServerAddressViewModel : ViewModelBase
    {
        private readonly IPlugin _plugin;
        private readonly LastUpdateViewModel _validation;
        private string _host = "";
        private string _port = "";
        private Importance _status = Importance.Unknown;
        private bool _isDuplicate;
        private bool _hasFocus;
        /// <summary>
        /// Backing delegate for DeleteRequested; within this class only the Delete command invokes
        /// it.
        /// </summary>
        private event Action _deleteRequested;

        public ServerAddressViewModel(ViewDispatcher dispatcher, IPlugin plugin)
        {
            _plugin = plugin;
            _validation = new LastUpdateViewModel(dispatcher);
            Delete = new RelayCommand(() => _deleteRequested?.Invoke());
        }

        /// <summary>
        /// Splits "host:port" at its last colon.
        /// </summary>
        public static (string Host, string Port) Parse(string address)
        {
            // Splits at the last colon, so "a:b:27000" gives ("a:b", "27000"); with no colon the
            // whole text is the host and the port is empty.
            var colon = address.LastIndexOf(':');
            return colon < 0 ? (address, "") : (address.Substring(0, colon), address.Substring(colon + 1));
        }

        public string Address
        {
            get { return $"{Host}:{Port}"; }
            set
            {
                (_host, _port) = Parse(value);
                RaisePropertyChanged(nameof(Host));
                RaisePropertyChanged(nameof(Port));
                Validate();
            }
        }

        public string Host
        {
            get { return _host; }
            set
            {
                // Returns early on an equal value, so setting the same host again neither notifies
                // nor re-validates.
                if (_host == value)
                    return;

                _host = value;
                RaisePropertyChanged(nameof(Host));
                Validate();
            }
        }

        public string Port
        {
            get { return _port; }
            set
            {
                if (_port == value)
                    return;

                _port = value;
                RaisePropertyChanged(nameof(Port));
                Validate();
            }
        }

        public Importance Status
        {
            get { return _status; }
            set
            {
                if (_status == value)
                    return;

                _status = value;
                RaisePropertyChanged(nameof(Status));
            }
        }

        public bool IsDuplicate
        {
            get { return _isDuplicate; }
            set
            {
                if (_isDuplicate == value)
                    return;

                _isDuplicate = value;
                RaisePropertyChanged(nameof(IsDuplicate));
            }
        }

        /// <summary>
        /// An address without a host is a row still to be filled in, not one to apply.
        /// </summary>
        public bool IsApplicableForUpdates => !string.IsNullOrWhiteSpace(Host);

        public bool HasFocus
        {
            get { return _hasFocus; }
            set { _hasFocus = value; RaisePropertyChanged(nameof(HasFocus)); }
        }

        public ICommand Delete { get; }

        public event Action DeleteRequested
        {
            add { _deleteRequested += value; }
            remove { _deleteRequested -= value; }
        }

        private void Validate()
        {
            Status = Importance.Unknown;
            if (!IsApplicableForUpdates)
                return;

            // Copied into a local so the validation call uses the address as it was when this
            // change happened.
            var address = Address;
            _validation.Do(update => _plugin.ValidateServer(address), valid =>
            {
                // A duplicate row keeps its Unknown status whatever the server check returns.
                if (!IsDuplicate)
                    Status = valid ? Importance.Good : Importance.Error;
            });
        }
    }
}
