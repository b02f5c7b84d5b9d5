/*
 * License checker whose HasLicense returns true on every call.
 */
namespace AutomationModule.Helper.Licensing
{
    public class FakeLicenseChecker : ILicenseChecker
    {
        public bool HasLicense()
        {
            return true;
        }
    }
}
