namespace AutomationModule
{
    using AutomationModule.Helper;

    /// <summary>
    /// global constants
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// current version of the plugin
        /// </summary>
        public const string Version = "1.3.0.29604";

        public static string magicsVersion = AppConstants.MagicsVersion;

        public static string InputPath = AppConstants.InputPath;

        /// <summary>
        /// title of the dialog that asks before a profile is deleted
        /// </summary>
        public const string ProfileDeleteFileName = "Delete profile";

        /// <summary>
        /// start of the names of imported profiles, in lower case; they can not be renamed or removed
        /// </summary>
        public const string ImportedProfileNameStart = "imported";
    }
}
