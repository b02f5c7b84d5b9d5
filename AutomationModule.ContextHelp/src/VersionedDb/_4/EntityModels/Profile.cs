/*
 * Entity for a named profile of an imported script. SetUpProfile fills the nullable ProfileId with
 * a new Guid. The nullable LastSelectionDate stays null until UpdateProfileProperties sets it.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace AutomationModule.ContextHelp.VersionedDb._4.EntityModels
{
    public class Profile
    {
        public long Id { get; set; }

        public long ImportedScriptId { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public bool IsDefault { get; set; }
        public bool IsFavorite { get; set; }

        public DateTime? LastSelectionDate { get; set; }
        
        public Guid? ProfileId { get; set; }
        
        public ImportedScript ImportedScript { get; set; }
    }
}
