/*
 * The four kinds of license checker that ILicenseCheckerFactory.Create selects between.
 */
namespace AutomationModule.Helper.Licensing
{
    public enum LicenseCheckerType
    {
        Product,
        ScriptImport,
        Fake,
        Register
    }
}
