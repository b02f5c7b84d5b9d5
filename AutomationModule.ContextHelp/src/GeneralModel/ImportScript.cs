/*
 * Script fields without Id, Content or Hash; ImportNewScript takes this shape and returns the new
 * Id, and GetImportScript returns it.
 */
using System;

namespace AutomationModule.ContextHelp.GeneralModel
{
    public class ImportScript
    {
        public string Name { get; set; }
        public string FileName { get; set; }
        public string Version { get; set; }
        public string CompatibilityVersion { get; set; }
        public string ScriptGuid { get; set; }
        public string CreatedBy { get; set; }

        public bool Enabled { get; set; }
        public string Description { get; set; }
        public DateTime LastRun { get; set; }
        public string SourceLink { get; set; }
        public DateTime ImportDate { get; set; }
    }
}
