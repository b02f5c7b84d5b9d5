/*
 * Profile data handed to callers; some reads leave Id or LastSelectionDate at their defaults of 0
 * and null.
 */
using System;

namespace AutomationModule.ContextHelp.GeneralModel
{
    public class FullProfileDescription
    {
        public long Id { get; set; }

        public long ImportedScriptId { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public bool IsDefault { get; set; }
        public bool IsFavorite { get; set; }

        public DateTime? LastSelectionDate { get; set; }
    }
}
