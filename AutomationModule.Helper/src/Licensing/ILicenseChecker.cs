/*
 * Contract with a single check that returns whether a license is present.
 */
namespace AutomationModule.Helper.Licensing
{
    public interface ILicenseChecker
    {
        bool HasLicense();
    }
}
