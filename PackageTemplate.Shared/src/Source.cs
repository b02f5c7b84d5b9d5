/*
 * Reads every manifest resource embedded in the assembly of the instance's runtime type into a
 * dictionary keyed by resource name, filling it once at construction; ToBytes turns each resource
 * stream into a byte array.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;

namespace PackageTemplate.Shared
{
    internal static class HelperExtensions
    {
        /// <summary>
        /// Copies from the stream's current position to its end, so a stream already partly read
        /// yields only the remaining bytes.
        /// </summary>
        public static byte[] ToBytes(this Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }

    public class Source
    {
        public Dictionary<string, byte[]> Files { get; }

        public Source()
        {
            var assembly = GetType().Assembly;
            var names = assembly.GetManifestResourceNames();
            // Every resource is read eagerly here, so all content stays in memory for the lifetime
            // of the instance.
            Files = names.ToDictionary(r => r, r =>
            {
                using (var stream = assembly.GetManifestResourceStream(r))
                {
                    return stream.ToBytes();
                }
            });
        }
    }
}
