/*
 * Turns a registration result object into the line of text the wizard shows for it, for use in WPF
 * bindings. Each known result type picks a translated text, and some add details the result
 * carries, such as an error code or an identification code. Any other value falls back to its own
 * ToString, and null stays null. The conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Nordeno.Licensing.RegistrationWizard.Resources.Translations;

namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
	/// <summary>
	/// The text that tells the user a registration result.
	/// </summary>
	public class RegistrationResultText : IValueConverter
	{
		/// <summary>
		/// The converter keeps no state, so one shared instance can serve every binding.
		/// </summary>
		public static RegistrationResultText Instance { get; } = new RegistrationResultText();

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			switch (value)
			{
				case RegistrationInProgress _: return Texts.ActivationInProgress;
				case SuccessfullyConnectedToServer _: return Texts.SuccessfullyConnectedToServer;
				case FailedToConnectToServer _: return Texts.ConnectionToServerFailed_;
				// For example, a result with title App and error code 12 gives the missing-licence
				// text followed by ": App (12)".
				case MainLicenseNotFound result: return $"{Texts.MissingMainProductLicense}: {result.ApplicationTitle} ({result.ErrorCode})";
				case CodeActivatedSuccessfully result: return $"{Texts.CCKActivatedSuccessfully_} {result.IdentificationCode} {Texts.CCKActivatedSuccessfully_EndOfSentence}";
				case CodeActivationFailed result: return $"{Texts.CCKActivationFailed_} {result.IdentificationCode} ({result.ErrorCode})";
				case KeyFileActivatedSuccessfully _: return Texts.KeyFileActivatedSuccessfully;
				case KeyFileActivationFailed result: return $"{Texts.KeyFileActivationFailed} ({result.ErrorCode})";
				case NotAKeyFile _: return Texts.ThisIsNotAFile;
				case AutoRenewalIsNotSupported _: return Texts.InstalledLLSDoesNotSupportAutoRenewalTitle;
				// Unknown result types still show readable text, and a null value yields null
				// rather than an empty string.
				default: return value?.ToString();
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
