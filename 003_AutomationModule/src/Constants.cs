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
    }
}
