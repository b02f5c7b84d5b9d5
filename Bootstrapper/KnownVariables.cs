/*
 * Holds string names, each equal to its constant's identifier, so callers use a checked identifier
 * instead of a repeated literal. The desktop-shortcut, start-menu and program-menu names each come
 * paired with a "ForPackages" name, and the second launch group repeats the first with a "2"
 * suffix.
 */
namespace Bootstrapper
{
    static class KnownVariables
    {
        public const string GetInstalledProductVersion = "GetInstalledProductVersion";

        public const string DoNotRepair = "DoNotRepair";
        public const string LicenseAgreementFileName = "LicenseAgreementFileName";
        public const string UserLanguage = "UserLanguage";

        /// <summary>
        /// The three entry kinds follow one pattern, with a general name followed by its
        /// "ForPackages" counterpart.
        /// </summary>
        public const string CreateDesktopShortcut = "CreateDesktopShortcut";
        public const string CreateDesktopShortcutForPackages = "CreateDesktopShortcutForPackages";
        public const string CreateStartMenuEntry = "CreateStartMenuEntry";
        public const string CreateStartMenuEntryForPackages = "CreateStartMenuEntryForPackages";
        public const string CreateProgramMenuEntry = "CreateProgramMenuEntry";
        public const string CreateProgramMenuEntryForPackages = "CreateProgramMenuEntryForPackages";

        public const string LaunchApplicationName = "LaunchApplicationName";
        public const string LaunchApplicationTargetPath = "LaunchApplicationTargetPath";
        public const string LaunchApplicationArguments = "LaunchApplicationArguments";
        public const string LaunchApplicationAndWait = "LaunchApplicationAndWait";

        /// <summary>
        /// The names mirror the four launch names above, one for one, so that a second application
        /// can be described.
        /// </summary>
        public const string LaunchApplicationName2 = "LaunchApplicationName2";
        public const string LaunchApplicationTargetPath2 = "LaunchApplicationTargetPath2";
        public const string LaunchApplicationArguments2 = "LaunchApplicationArguments2";
        public const string LaunchApplicationAndWait2 = "LaunchApplicationAndWait2";
    }
}
