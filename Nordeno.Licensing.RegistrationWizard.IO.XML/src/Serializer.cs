/*
 * Writes an object as XML to a file or to a caller-supplied TextWriter. A new XmlSerializer is
 * built for the value's type on each call.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Serialization;

namespace Nordeno.Licensing.RegistrationWizard.IO.XML
{
    public static class Serializer
    {
        /// <summary>
        /// The first argument emits a UTF-8 byte order mark. The second makes encoding throw on
        /// invalid characters instead of substituting them.
        /// </summary>
        public static readonly UTF8Encoding DefaultEncoding = new UTF8Encoding(true, true);

        public static void SerializeToFile<T>(string path, T output)
        {
            // Passing false for append overwrites any existing file at the path.
            using (StreamWriter writer = new StreamWriter(path, false, DefaultEncoding))
            {
                Serialize(writer, output);
            }
        }

        /// <summary>
        /// The writer stays open, so the caller owns and disposes it.
        /// </summary>
        public static void Serialize<T>(TextWriter writer, T output)
        {
            Default<T>().Serialize(writer, output);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static XmlSerializer Default<T>()
        {
            return new XmlSerializer(typeof(T));
        }
    }
}
