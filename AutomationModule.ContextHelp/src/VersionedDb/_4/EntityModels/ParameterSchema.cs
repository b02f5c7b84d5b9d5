/*
 * Entity for a parameter schema; ImportedScriptId links it to its script, and the repository
 * stores Content trimmed.
 */
namespace AutomationModule.ContextHelp.VersionedDb._4.EntityModels
{
    public class ParameterSchema
    {
        public long Id { get; set; }

        public long ImportedScriptId { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }


        public ImportedScript ImportedScript { get; set; }
    }
}
