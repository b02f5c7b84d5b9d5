/*
 * Records a successful code activation. It keeps the identification code through the base
 * constructor and always reports OK importance.
 */
using Nordeno.UI.VisualComponents.Controls;



namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
	internal class CodeActivatedSuccessfully: CodeActivationResult
	{
		public override Importance State
		{
			get { return Importance.OK; }
		}

		public CodeActivatedSuccessfully(string identificationCode) : base(identificationCode) { }
	}
}
