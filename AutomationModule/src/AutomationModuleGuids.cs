namespace AutomationModule
{
    using AutomationModule.Helper;

    /// <summary>
    /// The processors of the plug-in, upper case, as the plug-in's definition file lists them.
    /// </summary>
    public static class AutomationModuleGuids
    {
        public const string AdministratePythonScriptsId = ProcessorIds.Manage;

        public const string ProfileSelectionId = ProcessorIds.Favorite;

        public const string UserManualId = ProcessorIds.Manual;

        /// <summary>
        /// A processor that opens no window.
        /// </summary>
        public const string BiologicalMaterial = "0B6D83A5-67C2-4E1F-9F0A-3C52E8D1B7A4";
    }
}
