/*
 * Defines a registration result whose State is always reported as Importance.Error.
 */
namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
	using Nordeno.UI.VisualComponents.Controls;



	internal class NotAKeyFile: RegistrationResult
	{
		public override Importance State
		{
			get { return Importance.Error; }
		}
	}
}
