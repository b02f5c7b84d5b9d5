/*
 * Reads an XML document from a file path or an open stream into an object of the requested type.
 * It delegates to the standard XmlSerializer, building a new serializer for the target type on
 * each call.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Nordeno.Licensing.RegistrationWizard.IO.XML
{
    public static class Deserializer
    {
        public static T DeserializeFromFile<T>(string path)
        {
            // FileMode.Open throws if the file is missing. FileShare.ReadWrite lets other
            // processes keep the file open for reading or writing while it is read here.
            using (FileStream stream = File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                return Deserialize<T>(stream);
            }
        }

        public static T Deserialize<T>(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream, true))
            {
                return (T)Default<T>().Deserialize(stream);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static XmlSerializer Default<T>()
        {
            return new XmlSerializer(typeof(T));
        }
    }
}
