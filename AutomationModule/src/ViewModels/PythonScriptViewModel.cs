namespace AutomationModule.ViewModels
{
    /// <summary>
    /// The script that a window works on.
    /// </summary>
    public class PythonScriptViewModel
    {
        public string PythonScriptName { get; set; }

        public long DataBaseId { get; set; }

        /// <summary>
        /// The script file in its execution folder.
        /// </summary>
        public string Path { get; set; }

        public string ScriptName { get; set; }

        public string FullNamePath => Path;
    }
}
