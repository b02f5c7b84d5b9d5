using System;
using Nordeno.Licensing.RegistrationWizard.Licensing;
using Nordeno.Licensing.RegistrationWizard.Navigation;
using Nordeno.UI.MVVM;

namespace Nordeno.Licensing.RegistrationWizard
{
	/// <summary>
	/// What the whole wizard shares: its input, its settings, the licensing system and its windows.
	/// </summary>
	internal class Context : IDisposable
	{
		public Context(IO.Configuration configuration, ViewDispatcher viewDispatcher)
		{
			Configuration = configuration;
			ViewDispatcher = viewDispatcher;
			Licensing = new PluginManager(this);
			Licensing.Initialize();
			Windows = new Navigation.Windows(this);
		}

		public IO.Configuration Configuration { get; }

		public Settings Settings { get; } = new Settings();

		public ViewDispatcher ViewDispatcher { get; }

		public PluginManager Licensing { get; }

		public IWindows Windows { get; }

		public bool CanExitApplication { get; set; } = true;

		public bool IsExitingApplication { get; set; }

		public void Dispose()
		{
			Licensing.Dispose();
			(Windows as IDisposable).Dispose();
		}
	}

	/// <summary>
	/// Choices of the user that go back to the program that started the wizard.
	/// </summary>
	internal class Settings
	{
		public bool? SuppressLicenseExpiration { get; set; }
	}
}
