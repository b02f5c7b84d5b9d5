/*
 * Loads every manifest resource of its own assembly as UTF-8 text into a dictionary keyed by
 * resource name, once, at construction. GetAllEmbeddedResources returns all of the texts in no set
 * order. GetSpecificResource maps a RequiredSource value to the one resource name it needs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace AutomationModule.ContextHelp.VersionedDb
{
    public class EmbeddedSources : IEmbeddedSources
    {
        public enum RequiredSource
        {
            V4Creation,
        }

        private readonly Dictionary<string, string> _files;

        public EmbeddedSources()
        {
            var assembly = GetType().Assembly;
            var result = assembly.GetManifestResourceNames();
            // Reading every resource eagerly means later lookups do no I/O, but a resource that
            // cannot be read makes the constructor throw.
            _files = result.ToDictionary(r => r, r =>
            {
                using (var resourceStream = assembly.GetManifestResourceStream(r))
                {
                    // resourceStream is Stream returned from GetManifestResourceStream  
                    resourceStream.Position = 0;
                    using (var reader = new StreamReader(resourceStream, System.Text.Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            });
        }

        public string[] GetAllEmbeddedResources()
        {
            return _files.Select(f => f.Value).ToArray();
        }

        public string GetSpecificResource(RequiredSource requiredSource)
        {
            switch (requiredSource)
            {
                // Throws KeyNotFoundException if a resource with this exact name is not embedded
                // in the assembly.
                case RequiredSource.V4Creation: return _files["AutomationModule.ContextHelp.VersionedDb._4.InitialCreation.sql"];
            }

            // Reached only for values without a case, such as an integer cast to RequiredSource.
            throw new NotImplementedException($"Unknown resource {requiredSource}");
        }
    }
}
