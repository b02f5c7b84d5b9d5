/*
 * Per-script user settings: close window on finish and optional script priority.
 */
namespace AutomationModule.ContextHelp.VersionedDb._4.Models
{
    public class V2ScriptUserSettings
    {
        public bool CloseWindowWhenFinished { get; set; }
        public long? ScriptPriority { get; set; }
    }
}
