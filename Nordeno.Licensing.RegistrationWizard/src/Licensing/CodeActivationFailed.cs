/*
 * Records a failed code activation, keeping its numeric error code next to the identification code
 * held by the base class, and always reports Error importance.
 */
using Nordeno.UI.VisualComponents.Controls;



namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
	internal class CodeActivationFailed: CodeActivationResult
	{
		public int ErrorCode { get; set; }

		public override Importance State
		{
			get { return Importance.Error; }
		}

		public CodeActivationFailed(string identificationCode, int errorCode) : base(identificationCode)
		{
			ErrorCode = errorCode;
		}
	}
}
