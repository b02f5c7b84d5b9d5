/*
 * Entity for a script's user settings, tied to one ImportedScript by ImportedScriptId and its
 * navigation property.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace AutomationModule.ContextHelp.VersionedDb._4.EntityModels
{
    public class ImportedScriptSetting
    {
        public long Id { get; set; }
        public bool CloseWindowWhenFinished { get; set; }
        public long? ScriptPriority { get; set; }

        public long ImportedScriptId { get; set; }
        public ImportedScript ImportedScript { get; set; }
    }
}
