/*
 * Stand-in for the obfuscator's hidden string table Strings.StringTable of this assembly. The texts are hidden
 * and are not restored here: each member gives a placeholder that names it.
 */
namespace Strings
{
    /// <summary>
    /// Parameterless methods that each return one fixed text. UserNotification picks among
    /// GetString66 to GetString71 for the label of its extra button and for its dialog title.
    /// </summary>
    internal static class StringTable
    {
        internal static string GetString49() => "StringTable.GetString49";
        internal static string GetString50() => "StringTable.GetString50";
        internal static string GetString51() => "StringTable.GetString51";
        internal static string GetString52() => "StringTable.GetString52";
        internal static string GetString53() => "StringTable.GetString53";
        internal static string GetString54() => "StringTable.GetString54";
        internal static string GetString55() => "StringTable.GetString55";
        internal static string GetString56() => "StringTable.GetString56";
        internal static string GetString57() => "StringTable.GetString57";
        internal static string GetString58() => "StringTable.GetString58";
        internal static string GetString59() => "StringTable.GetString59";
        internal static string GetString60() => "StringTable.GetString60";
        internal static string GetString61() => "StringTable.GetString61";
        internal static string GetString62() => "StringTable.GetString62";
        internal static string GetString63() => "StringTable.GetString63";
        internal static string GetString64() => "StringTable.GetString64";
        internal static string GetString65() => "StringTable.GetString65";
        /// <summary>
        /// The button label in UserNotification when an opener is given whose IsFile is false.
        /// </summary>
        internal static string GetString66() => "StringTable.GetString66";
        /// <summary>
        /// The button label in UserNotification when the opener has IsFile set to true.
        /// </summary>
        internal static string GetString67() => "StringTable.GetString67";
        /// <summary>
        /// The button label in UserNotification when no opener is given; that button then shows
        /// only if the log button was asked for.
        /// </summary>
        internal static string GetString68() => "StringTable.GetString68";
        /// <summary>
        /// The dialog title in UserNotification for warnings.
        /// </summary>
        internal static string GetString69() => "StringTable.GetString69";
        /// <summary>
        /// The dialog title in UserNotification for errors.
        /// </summary>
        internal static string GetString70() => "StringTable.GetString70";
        /// <summary>
        /// The dialog title in UserNotification for every severity other than error and warning,
        /// such as information.
        /// </summary>
        internal static string GetString71() => "StringTable.GetString71";
    }
}
