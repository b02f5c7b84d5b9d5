/*
 * Carries the numeric error code of a failed key file activation, given at construction, and
 * always reports Error importance.
 */
using Nordeno.UI.VisualComponents.Controls;



namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
	internal class KeyFileActivationFailed: RegistrationResult
	{
		public int ErrorCode { get; set; }

		public override Importance State
		{
			get { return Importance.Error; }
		}

		public KeyFileActivationFailed(int errorCode)
		{
			ErrorCode = errorCode;
		}
	}
}
