/*
 * Shared base for code activation outcomes, storing the identification code that each subclass
 * constructor passes in.
 */
namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
	internal abstract class CodeActivationResult: RegistrationResult
	{
		public string IdentificationCode { get; set; }

		public CodeActivationResult(string identificationCode)
		{
			IdentificationCode = identificationCode;
		}
	}
}
