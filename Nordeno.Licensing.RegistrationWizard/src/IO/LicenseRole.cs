/*
 * Licence roles after reading; Reader maps the XML roles onto these.
 */
namespace Nordeno.Licensing.RegistrationWizard.IO
{
  internal enum LicenseRole
  {
    Default,
    Main
  }
}
