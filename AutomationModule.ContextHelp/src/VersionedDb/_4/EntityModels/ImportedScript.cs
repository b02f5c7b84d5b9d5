/*
 * Entity for one imported script, with descriptive fields, raw Content bytes, a Hash string, and
 * LastRun and ImportDate timestamps. Its Id is the key that ImportedScriptSetting, ParameterSchema
 * and Profile rows point to through ImportedScriptId.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace AutomationModule.ContextHelp.VersionedDb._4.EntityModels
{
    public class ImportedScript
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string FileName { get; set; }
        public string Version { get; set; }
        public string CompatibilityVersion { get; set; }
        public string ScriptGuid { get; set; }
        public byte[] Content { get; set; }
        public string CreatedBy { get; set; }
        public bool Enabled { get; set; }
        public string Hash { get; set; }
        public string Description { get; set; }
        public DateTime LastRun { get; set; }
        public string SourceLink { get; set; }
        public DateTime ImportDate { get; set; }
    }
}
