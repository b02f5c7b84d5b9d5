/*
 * A registration result with no data of its own that reports Info, the same level as the control's
 * default State.
 */
namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
	using Nordeno.UI.VisualComponents.Controls;



	internal class RegistrationInProgress: RegistrationResult
	{
		public override Importance State
		{
			get { return Importance.Info; }
		}
	}
}
