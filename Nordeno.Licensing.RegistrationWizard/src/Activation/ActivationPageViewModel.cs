/*
 * Holds the activation page's codes text and key-file path, plus two commands. Each command starts
 * a registration and hands its handle to the base class for display. Init puts a single
 * in-progress entry in place until the results arrive.
 */
using System;
using System.IO;
using System.Windows.Input;
using Nordeno.Licensing.RegistrationWizard.Licensing;
using Nordeno.UI.MVVM;

namespace Nordeno.Licensing.RegistrationWizard.Activation
{
	/// <summary>
	/// Activates licences online by their codes, or from a key file, and shows the results.
	/// </summary>
	internal class ActivationPageViewModel : ShowResultViewModel
	{
		public const string PageID = "activation";
		public override string ID
		{
			get { return PageID; }
		}

		public ActivationPageViewModel(Context context, IMainNavigation mainNavigation) : base(context, mainNavigation)
		{
			// Codes are split on commas, semicolons, spaces and line breaks, and empty pieces are
			// dropped, so "A1, B2\nC3" yields three codes.
			ActivateCodes = new RelayCommand(() =>
				Show(_context.Licensing.Plugin.ActivateCode(Codes.Split(new[] { ',', ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))));
			ActivateKeyFile = new RelayCommand(() =>
			{
				if (File.Exists(KeyFile))
					Show(_context.Licensing.Plugin.RegisterKeyFile(KeyFile));
				else
					Results = new RegistrationResult[] { new NotAKeyFile() };
			});
		}

		public string Codes { get; set; } = "";

		public string KeyFile { get; set; } = "";

		public ICommand ActivateCodes { get; }

		public ICommand ActivateKeyFile { get; }

		protected override void Init()
		{
			Results = new RegistrationResult[] { new RegistrationInProgress() };
		}
	}
}
