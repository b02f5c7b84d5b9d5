/*
 * Abstract base for registration outcomes; each subclass reports an Importance level through
 * State.
 */
using Nordeno.UI.MVVM;



namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
	internal abstract class RegistrationResult
	{
		public abstract Nordeno.UI.VisualComponents.Controls.Importance State { get; }
	}
}
