/*
 * Writes data contracts to XML and reads them back with DataContractSerializer, using a root
 * element name chosen by the caller and an empty root namespace. Saving to a file goes through the
 * text-writer method, so files and streams get the same indented output.
 */
namespace Nordeno.PluginSystem
{
	using System.IO;
	using System.Runtime.Serialization;
	using System.Xml;


	/// <summary>
	/// Reads and writes data contracts as XML under a root element of the caller's choice.
	/// </summary>
	public static class XmlSerialization
	{
		public static T LoadObjectFromXmlFile<T>(string path, string rootName)
		{
			using (var reader = XmlReader.Create(path))
			{
				// Loading succeeds only when the file's root element has the same name and an
				// empty namespace.
				return (T)new DataContractSerializer(typeof(T), rootName, "").ReadObject(reader);
			}
		}

		public static void SaveObjectToXmlFile(string path, object value, string rootName)
		{
			using (var writer = new StreamWriter(path))
			{
				SaveObjectAsXmlToStream(writer, value, rootName);
			}
		}

		public static void SaveObjectAsXmlToStream(TextWriter textWriter, object value, string rootName)
		{
			using (var writer = XmlWriter.Create(textWriter, new XmlWriterSettings { Indent = true }))
			{
				new DataContractSerializer(value.GetType(), rootName, "").WriteObject(writer, value);
			}

			// Runs after the XML writer is disposed, so the line break ends the text after the
			// document.
			textWriter.WriteLine();
		}
	}
}
