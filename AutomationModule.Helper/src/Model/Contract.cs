/*
 * A data-only model of what a script package takes and produces: named input files, named output
 * files, and a parameter schema in the style of JSON Schema. A PropertyDefinition can hold its own
 * Properties, so parameters can nest to any depth. Some members have internal setters and can only
 * be set by code in this assembly, while the public ones can be filled by any caller.
 */
using System.Collections.Generic;

namespace AutomationModule.Helper.Model
{
    public class Contract
    {
        public Dictionary<string, InputFile> InputFiles { get; set; }

        public Dictionary<string, OutputModelFile> OutputFiles { get; set; }

        public Parameterschema ParameterSchema { get; set; }
    }

    public class InputFile
    {
        public string Format { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// Unlike the other InputFile members, only code inside this assembly can set this flag.
        /// </summary>
        internal bool IsAssemblyIn { get; set; }
    }

    public class OutputModelFile
    {
        public string Format { get; set; }

        public string Type { get; set; }
    }

    public class Parameterschema
    {
        public string Schema { get; set; }

        public string Type { get; set; }

        public Dictionary<string, PropertyDefinition> Properties { get; set; }

        public string[] Required { get; set; }
    }

    public class PropertyDefinition
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// The bounds are nullable, so a missing limit stays distinct from a limit of zero.
        /// </summary>
        public double? MultipleOf { get; set; }

        public double? Minimum { get; set; }

        public double? Maximum { get; set; }

        public double? ExclusiveMaximum { get; set; }

        public double? ExclusiveMinimum { get; set; }

        public string[] Enum { get; set; }

        public object Default { get; set; }

        public InputFile FileDescription { get; internal set; }

        /// <summary>
        /// Stays false until code in this assembly marks the property as required.
        /// </summary>
        public bool IsRequired { get; internal set; } = false;

        /// <summary>
        /// Has the same type as the parent map, so each child can again carry its own children.
        /// </summary>
        public Dictionary<string, PropertyDefinition> Properties { get; set; }
    }
}
