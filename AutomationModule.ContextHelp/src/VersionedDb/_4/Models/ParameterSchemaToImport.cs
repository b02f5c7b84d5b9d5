/*
 * Name and text content of a parameter schema passed in for import.
 */
namespace AutomationModule.ContextHelp.VersionedDb._4.Models
{
    public class ParameterSchemaToImport
    {
        public string Name { get; set; }
        public string Content { get; set; }
    }
}
