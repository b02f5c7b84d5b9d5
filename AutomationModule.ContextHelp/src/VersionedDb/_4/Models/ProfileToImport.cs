/*
 * Name and content of a profile passed to SetUpProfile for creation.
 */
namespace AutomationModule.ContextHelp.VersionedDb._4.Models
{
    public class ProfileToImport
    {
        public string Name { get; set; }
        public string Content { get; set; }
    }
}
