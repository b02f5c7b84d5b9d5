/*
 * Pairs a numeric error code with a KnownError value, both of them settable.
 */
namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
	internal struct Error
	{
		public int Code { get; set; }
		public KnownError Known { get; set; }
	}
}
