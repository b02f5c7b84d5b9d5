/*
 * Entity row pairing a numeric version with a name; by Entity Framework convention, Id is its key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AutomationModule.ContextHelp.VersionedDb._4.EntityModels
{
    public class DatabaseVersion
    {
        public long Id { get; set; }
        public long Version { get; set; }
        public string Name { get; set; }
    }
}
