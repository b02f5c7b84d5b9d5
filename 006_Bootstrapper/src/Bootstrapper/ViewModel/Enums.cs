namespace Bootstrapper.ViewModel
{
    public enum PackageState
    {
        Unknown,
        Pending,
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
