namespace AutomationModule.XamlTools
{
    /// <summary>
    /// Icon files of the message dialog, beside the plug-in.
    /// </summary>
    public static class Images
    {
        public const string ERROR = @"Images\Error.png";

        public const string INFO = @"Images\Info.png";

        public const string QUESTION = @"Images\Question.png";
    }
}
