namespace AutomationModule.XamlTools
{
    /// <summary>
    /// Background colours of the message dialog.
    /// </summary>
    public static class BackgroundColours
    {
        public const string DARK_RED = "#FF5C1A1A";

        public const string DARK_YELLOW = "#FF5C4D1A";

        public const string DARK_BLUE = "#FF1A345C";
    }
}
