/*
 * A key file activation result with no data of its own that always reports OK importance.
 */
namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
	using Nordeno.UI.VisualComponents.Controls;



	internal class KeyFileActivatedSuccessfully: RegistrationResult
	{
		public override Importance State
		{
			get { return Importance.OK; }
		}
	}
}
