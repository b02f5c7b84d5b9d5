namespace AutomationModule.Views
{
    /// <summary>
    /// The mark at the end of the name of a profile whose values were changed, and what takes its place when it is removed.
    /// </summary>
    public static class EndMarks
    {
        public const string EditedMark = " *";

        public const string UneditedMark = "";
    }
}
