/*
 * View model for the renewal window. It loads the expired modules and main-license availability
 * off the UI thread, then publishes them on the view dispatcher and raises Initialized.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Nordeno.Licensing.RegistrationWizard.InformationPage;
using Module = Nordeno.Licensing.RegistrationWizard.InformationPage.Module;

namespace Nordeno.Licensing.RegistrationWizard.Startup
{
	internal class RenewalViewModel : StartupViewModel
	{
		private bool _areMainLicensesAvailable;
		private Action _initialized;
		private Module[] _modules;
		private bool _suppressNextTime;

		public RenewalViewModel(Context context) : base(context)
		{
			
		}

		public void Initialize()
		{
			// The plugin is queried on a worker thread, and the properties and the event are set
			// through the dispatcher so bindings update on the UI thread. A PluginException leaves
			// both properties unset and Initialized unraised.
			Task.Run(() =>
			{
				try
				{
					var plugin = _context.Licensing.Plugin;
					var expiredModules = plugin.ExpiredModules();
					var areMainLicensesAvailable = plugin.AreMainLicensesAvailable;
					_context.ViewDispatcher.Dispatch(() =>
					{
						AreMainLicensesAvailable = areMainLicensesAvailable;
						Modules = expiredModules.Select(Module.Convert).ToArray();
						_initialized?.Invoke();
					});
				}
				catch (Licensing.PluginException)
				{
				}
			});
		}

		public bool AreMainLicensesAvailable { get { return _areMainLicensesAvailable; } set { _areMainLicensesAvailable = value; RaisePropertyChanged(nameof(AreMainLicensesAvailable)); } }

		public event Action Initialized
		{
			add { _initialized += value; }
			remove { _initialized -= value; }
		}

		public Module[] Modules { get { return _modules; } set { _modules = value; RaisePropertyChanged(nameof(Modules)); } }
		/// <summary>
		/// Also writes the choice straight into the settings' SuppressLicenseExpiration.
		/// </summary>
		public bool SuppressNextTime { get { return _suppressNextTime; } set { _suppressNextTime = value; _context.Settings.SuppressLicenseExpiration = value; RaisePropertyChanged(nameof(SuppressNextTime)); } }
	}
}
