/*
 * An Error-level result that keeps an application title and a numeric error code, both set by the
 * constructor and still changeable later through their public setters.
 */
using Nordeno.UI.VisualComponents.Controls;



namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
	internal class MainLicenseNotFound : RegistrationResult
	{
		public string ApplicationTitle { get; set; }

		public int ErrorCode { get; set; }

		public override Importance State
		{
			get
			{
				return Importance.Error;
			}
		}

		public MainLicenseNotFound(string applicationTitle, int errorCode)
		{
			ApplicationTitle = applicationTitle;
			ErrorCode = errorCode;
		}
	}
}
