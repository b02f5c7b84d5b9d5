/*
 * Members take implicit values from zero, so Unknown and None are each enum's default value.
 */
namespace Bootstrapper.ViewModel
{
    public enum PackageState
    {
        Unknown,
        AppliedOrIgnored,
        InProcess,
        Processed,
        Failed,
        Skipped,
    }

    public enum InstallationStage
    {
        None,
        Detection,
        LicenseAgreement,
        Installation,
        Maintenance,
    }
}
