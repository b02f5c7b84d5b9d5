/*
 * Settings contract that exposes working and user data directories, help and license document
 * locations, certificate thumbprints, the log file path and UI flags.
 */
using AutomationModule.Helper.Model;

namespace AutomationModule.Helper
{
    public interface IConfiguration 
    {
        string WorkingDirectory { get;  }
        string UserDataDirectory { get;  }
        string TempScriptExecution { get; }
        /// <summary>
        /// ImportScriptDefaultDirectory is the only settable member here, so callers can redirect
        /// the import folder while running.
        /// </summary>
        string ImportScriptDefaultDirectory { get; set; }
        bool ModifyStorageLocation { get; }
        string ManualLocation { get;}
        string AboutLicenseAgreement { get;}
        string AboutThirdPartyLicenses { get;}
        string[] CertificateThumbprints { get;}
        string PathOfLogFile { get; }
        bool UseOldUi { get; }
    }
}
