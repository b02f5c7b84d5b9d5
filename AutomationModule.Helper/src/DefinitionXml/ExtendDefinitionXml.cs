/*
 * Maintains a writable copy of the definition XML under the common application data folder.
 * ExtendXmlFile seeds that copy from the file next to the assembly and appends a Script_<GUID>
 * entry whose child sections are cloned from the ScriptTemplate node. DeleteXmlSection removes
 * such an entry, given its GUID as 32 characters without hyphens. RegisterPlugin and
 * DeregisterPlugin pass an XML path or a plugin name to an external command-line tool and block
 * until it exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;

namespace AutomationModule.Helper.DefinitionXml;

public class ExtendDefinitionXml
{
    public static string ExtendXmlFile(string newScriptName, string description, Guid scriptGuid, string iconFilePath)
    {
        var assemblyDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        const string wfaDefinitionXmlName = "WFA.Definition.xml";
        var assemblyDefinitionXmlPath = Path.Combine(assemblyDir, wfaDefinitionXmlName);
        var programDataFolderPath = GetWfaProgramDataPath();

        if (!Directory.Exists(programDataFolderPath))
        {
            Directory.CreateDirectory(programDataFolderPath);
        }

        var programDataXmlPath = Path.Combine(programDataFolderPath, wfaDefinitionXmlName);
        // The copy is made only once, so entries added by earlier calls are kept.
        if (!File.Exists(programDataXmlPath))
        {
            File.Copy(assemblyDefinitionXmlPath, programDataXmlPath);
        }

        // Create the destination folder if it doesn't exist
        var dataFolder = Path.Combine(programDataFolderPath, "Data");
        if (!Directory.Exists(dataFolder))
        {
            Directory.CreateDirectory(dataFolder);
        }

        // The default icon beside the assembly is used unless a custom icon path is given.
        var iconPath = Path.Combine(assemblyDir, "WFA_icon.ico");

        // Copy the icon file to the Data folder ( if exist ) 
        if (!string.IsNullOrEmpty(iconFilePath))
        {
            var iconFileName = Path.GetFileName(iconFilePath);
            var sourceIconPath = Path.Combine(dataFolder, iconFileName);
            // The custom icon is copied with overwrite enabled, so a file of the same name already
            // in Data is replaced and the entry points at the copy.
            File.Copy(iconFilePath, sourceIconPath, true);
            iconPath = sourceIconPath;
        }

        var xmlDoc = new XmlDocument();
        xmlDoc.Load(programDataXmlPath);

        // If either the AutomationScripts node or the ScriptTemplate node is missing, nothing is
        // written and the method returns null.
        var automationScriptsNode = xmlDoc.SelectSingleNode("/Definitions/AutomationScripts");
        if (automationScriptsNode != null)
        {
            var scriptTemplateNode = xmlDoc.SelectSingleNode("/Definitions/ScriptTemplate");
            if (scriptTemplateNode != null)
            {
                // The element name uses the hyphenated uppercase GUID, for example
                // Script_0A1B2C3D-..., which is the form ConvertToGuid rebuilds when deleting.
                var newNode = xmlDoc.CreateElement("Script_" + scriptGuid.ToString().ToUpper());
                automationScriptsNode.AppendChild(newNode);

                var idNode = xmlDoc.CreateElement("ID");
                var attribute = xmlDoc.CreateAttribute("UUID");
                // The UUID attribute holds the fixed text shown, and the element text holds the
                // uppercase GUID.
                attribute.Value = "scriptGuid";
                idNode.Attributes.Append(attribute);
                idNode.InnerText = scriptGuid.ToString().ToUpper();
                newNode.AppendChild(idNode);

                var titleNode = xmlDoc.CreateElement("Title");
                titleNode.InnerText = newScriptName;
                newNode.AppendChild(titleNode);

                var typeAttribute = xmlDoc.CreateAttribute("UUID");
                typeAttribute.Value = "PythonScript";
                newNode.Attributes.Append(typeAttribute);

                // XmlNode.Clone copies deeply, so editing the copies leaves the template
                // unchanged. Setting InnerText replaces the Metadata copy's content with the
                // description.
                var metadataNode = scriptTemplateNode.SelectSingleNode("Metadata")?.Clone();
                metadataNode.InnerText = description;
                var schemaNode = scriptTemplateNode.SelectSingleNode("Schema")?.Clone();
                var uiSchemaNode = scriptTemplateNode.SelectSingleNode("UISchema")?.Clone();
                var RunParamsNode = scriptTemplateNode.SelectSingleNode("RunParams")?.Clone();
                var IconNode = scriptTemplateNode.SelectSingleNode("Icon")?.Clone();
                IconNode.InnerText = iconPath;
                newNode.AppendChild(metadataNode);
                newNode.AppendChild(schemaNode);
                newNode.AppendChild(uiSchemaNode);
                newNode.AppendChild(RunParamsNode);
                newNode.AppendChild(IconNode);

                // The file is saved only on this path, after all five sections have been appended.
                xmlDoc.Save(programDataXmlPath);

                return programDataXmlPath;
            }
        }

        return null;
    }

    private static string ConvertToGuid(string id)
    {
        // Inserts hyphens in the 8-4-4-4-12 pattern and uppercases the result, so
        // "0123456789abcdef0123456789abcdef" becomes "01234567-89AB-CDEF-0123-456789ABCDEF". An
        // input shorter than 20 characters throws ArgumentOutOfRangeException from Substring.
        return (id.Substring(0, 8) + "-" + id.Substring(8, 4) + "-" + id.Substring(12, 4) + "-" + id.Substring(16, 4) + "-" + id.Substring(20)).ToUpper();
    }

    public static void DeleteXmlSection(string idGuid)
    {
        const string wfaDefinitionXmlName = "WFA.Definition.xml";
        var programDataFolderPath = GetWfaProgramDataPath();
        var xmlPath = Path.Combine(programDataFolderPath, wfaDefinitionXmlName);

        // A missing file causes no output and no exception.
        if (File.Exists(xmlPath))
        {
            // Load the XML file
            var xmlDoc = new XmlDocument();
            xmlDoc.Load(xmlPath);

            // Find the node with the specified scriptGuid
            var automationScriptsNode = xmlDoc.SelectSingleNode("/Definitions/AutomationScripts");
            if (automationScriptsNode != null)
            {
                var cleanGuid = ConvertToGuid(idGuid);
                var nodeToDelete = automationScriptsNode.SelectSingleNode($"Script_{cleanGuid}");
                if (nodeToDelete != null)
                {
                    automationScriptsNode.RemoveChild(nodeToDelete);
                    xmlDoc.Save(xmlPath);
                    Console.WriteLine("Section deleted successfully.");
                }
                else
                {
                    Console.WriteLine("Section not found. Nothing to delete.");
                }
            }
            else
            {
                Console.WriteLine("AutomationScripts node not found. Nothing to delete.");
            }
        }
    }

    public static string GetWfaProgramDataPath()
    {
        // The application-data root comes from the system, so the path changes with the machine
        // configuration rather than being fixed.
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                            "Nordeno", "MankatiCore");
    }

    public static void DeregisterPlugin(string pluginName)
    {
        var wfaExe = @"C:\Program Files\Nordeno\WFA\Nordeno.PluginSystem.Plugin.Commands.exe";
        // The plugin name is quoted so that names containing spaces reach the tool as one
        // argument.
        var pluginNameArgument = "init removePluginBySearch \"" + pluginName + "\" --quiet";
        ExecuteCommand(wfaExe, pluginNameArgument);
    }

    public static void RegisterPlugin(string xmlFilePath)
    {
        var wfaExe = @"C:\Program Files\Nordeno\WFA\Nordeno.PluginSystem.Plugin.Commands.exe";
        var xmlFileArgument = "init addPlugin \"" + xmlFilePath + "\" --quiet";
        ExecuteCommand(wfaExe, xmlFileArgument);
    }

    private static void ExecuteCommand(string filenameApplicationToRun, string argument)
    {
        using var process = new Process
        {
            StartInfo =
            {
                FileName = filenameApplicationToRun,
                Arguments = argument,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            }
        };

        process.Start();
        // Standard error is read asynchronously while standard output is read synchronously, so a
        // full pipe cannot stall the child process. Both outputs and the exit code are discarded.
        var error = process.StandardError.ReadToEndAsync();
        process.StandardOutput.ReadToEnd();
        error.Wait();
        process.WaitForExit();
    }
}
