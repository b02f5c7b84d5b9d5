namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
	public partial class RegistrationResultControl
	{
	}
}
