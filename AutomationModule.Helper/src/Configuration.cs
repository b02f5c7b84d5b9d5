/*
 * Holds the plug-in's settings as plain mutable properties: script, user-data, temp and log paths,
 * license texts, certificate thumbprints and UI flags. Nothing here loads or checks them, so
 * whoever builds the object supplies every value.
 */
namespace AutomationModule.Helper
{

    public class Configuration : IConfiguration
    {
        public string WorkingDirectory { get; set; }
        public string ImportScriptDefaultDirectory { get; set; }
        public string UserDataDirectory { get; set; }
        public string TempScriptExecution { get; set; }
        public string ExpectedCondaVersion { get; set; }
        public bool ModifyStorageLocation { get; set; }
        public string ManualLocation { get; set; }
        public string AboutLicenseAgreement { get; set; }
        public string AboutThirdPartyLicenses { get; set; }
        public string[] CertificateThumbprints { get; set; }
        public string PathOfLogFile { get; set; }
        public bool UseOldUi { get; set; }
    }

}
