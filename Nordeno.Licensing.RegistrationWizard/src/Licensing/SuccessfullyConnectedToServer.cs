/*
 * A registration result with no data of its own that always reports OK, the success counterpart of
 * FailedToConnectToServer.
 */
using Nordeno.UI.MVVM;



namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
	internal class SuccessfullyConnectedToServer: RegistrationResult
	{
		public override Nordeno.UI.VisualComponents.Controls.Importance State
		{
			get { return Nordeno.UI.VisualComponents.Controls.Importance.OK; }
		}
	}
}
