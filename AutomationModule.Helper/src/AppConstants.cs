using System.IO;

namespace AutomationModule.Helper
{
    /// <summary>
    /// Where the AutomationModule plug-in keeps its files; paths with environment variables are
    /// expanded by their users.
    /// </summary>
    public static class AppConstants
    {
        public const string UserDataPath = @"%LOCALAPPDATA%\Nordeno\AutomationModule";

        public const string ContextPath = UserDataPath + @"\AutomationModule.db";

        /// <summary>The database file of earlier versions, moved to <see cref="ContextPath"/>.</summary>
        public const string BistContextEnvironmentPath = UserDataPath + @"\BistContext.db";

        /// <summary>The imported scripts, in a folder per script whose name comes from a hidden string (with its placeholder here, all scripts share one folder); the database's version upgrade empties it.</summary>
        public const string DefaultDirectoryPath = UserDataPath + @"\ExecutionFolder";

        public const string TempScriptExecutionPath = @"%TEMP%\Nordeno\AutomationModule";

        public const string LoggingPath = UserDataPath + @"\Logs\AutomationModule_";

        public const string Timestring = "yyyyMMdd_HHmmss";

        public const string LogFileFormat = ".log";

        /// <summary>Folder of the manuals, beside the plug-in.</summary>
        public const string Manuals = "Manuals";

        /// <summary>The bundled Python, from the root of the plug-in's drive.</summary>
        public const string PythonEnvironmentPath = @"Nordeno\AutomationModule\Python\python.exe";

        public const string ExpectedCondaVersion = "4.12.0";

        /// <summary>Files beside the plug-in, appended to its folder.</summary>
        public const string LicenseAgreementFile = @"\LicenseAgreement.pdf";

        public const string ThirdPartyLicencesFile = @"\ThirdPartyLicenses.pdf";

        /// <summary>
        /// Thumbprints of the certificates whose signature a script package must carry. The maker's
        /// certificates are not part of this code, so no package is trusted until they are set.
        /// </summary>
        public const string CertificateThumbprintDebug = "";

        public const string CertificateThumbprintRelease = "";

        public const string CertificateThumbprintReleaseV2 = "";

        /// <summary>The host application's version that scripts get.</summary>
        public const string MagicsVersion = "26.0";

        /// <summary>The model file that a script run takes as its input.</summary>
        public static readonly string InputPath = Path.Combine(Path.GetTempPath(), "AutomationModule", "Input.MatAMX");
    }
}
