/*
 * Script fields as returned to callers: the ImportScript shape plus the database Id, without
 * Content or Hash. The listing, favourite and Guid lookups of IImportedScriptRepository return it.
 */
using System;

namespace AutomationModule.ContextHelp.GeneralModel
{
    public class ScriptDescription
    {
        public long Id { get; set; }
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
