/*
 * Holds script metadata and the settings that go with it. SchemaDefinition adds descriptive
 * strings and an optional Id to a Contract. UnitDescription carries the same numeric bounds as
 * PropertyDefinition, with internal setters. ScriptExecution maps string keys to long values.
 * ScriptUserSetting holds per-script preferences and supplies the fixed list of view choices.
 */
using AutomationModule.Helper.Properties;
using System;
using System.Collections.Generic;

namespace AutomationModule.Helper.Model
{
    public class SchemaDefinition
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string Version { get; set; }

        public string CompatibilityVersion { get; set; }

        public string ScriptGuid { get; set; }

        public string FileName { get; set; }

        public string CreatedBy { get; set; }

        public string DocumentationUrl { get; set; }

        public Contract Contract { get; set; }

        /// <summary>
        /// Null when no identifier has been assigned; the string fields carry no such marker.
        /// </summary>
        public Guid? Id { get; set; }

        public string SchemaVersion { get; set; }
    }

    public class UnitDescription
    {
        public string Name { get; internal set; }

        public string Description { get; internal set; }

        public string Unit { get; internal set; }

        public double? MultipleOf { get; internal set; }

        public double? Minimum { get; internal set; }

        public double? Maximum { get; internal set; }

        public double? ExclusiveMinimum { get; internal set; }

        public double? ExclusiveMaximum { get; internal set; }
    }

    public class ScriptExecution
    {
        public Dictionary<string, long> Executions { get; set; }
    }

    public class ScriptUserSetting
    {
        public bool CloseWindowWhenFinished { get; set; }

        /// <summary>
        /// Nullable, so "no priority set" stays distinct from any numeric priority.
        /// </summary>
        public long? ScriptPriority { get; set; }



        /// <summary>
        /// Builds a new list on each call, pairing id 0 and id 1 with localized resource strings,
        /// so callers can change their copy without side effects.
        /// </summary>
        public static List<(int id, string name)> GetListOfFavorite()
            => new List<(int, string)>
            {
                (0, Resources.ScriptViewAvailable),
                (1, Resources.ScriptViewFavorite)
            };
    }
}
