/*
 * Fixed progress-dialog texts, two of them format patterns that take a percentage or a
 * done-of-total count.
 */
namespace AutomationModule.XamlTools
{
    /// <summary>
    /// Texts of the progress dialog.
    /// </summary>
    public static class DialogTexts
    {
        public const string ADD_REMOVE_HTM_FILE = "Add or remove HTM file";

        public const string INVALID_OPERATION = "The operation is already running.";

        public const string CANCELLING = "Cancelling...";

        public const string PERCENTAGE_SIGN = "%";

        public const string PERCENTAGE_DONE = "{0} %";

        /// <summary>
        /// With 3 and 10 this gives "3 of 10".
        /// </summary>
        public const string PERCENTAGE_COMPLETE = "{0} of {1}";
    }
}
