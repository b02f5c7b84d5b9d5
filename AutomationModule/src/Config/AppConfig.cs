namespace AutomationModule.Config
{
    /// <summary>
    /// Texts of the script parameters window.
    /// </summary>
    public static class AppConfig
    {
        public const string PreviousProfileDelete = "Do you want to delete the selected profile?";

        public const string ErrorExecutingScript = "Error while executing the script";
    }
}
