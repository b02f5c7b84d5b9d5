/*
 * Factory contract that returns an ILicenseChecker chosen by a LicenseCheckerType value.
 */
namespace AutomationModule.Helper.Licensing
{
    public interface ILicenseCheckerFactory
    {
        ILicenseChecker Create(LicenseCheckerType licenseCheckerType);
    }
}
