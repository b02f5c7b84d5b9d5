/*
 * Copies the input file into the plugin output directory under its own file name.
 */
using System.IO;
using Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls;

namespace AutomationModule.Helper.Decorators;

public class FileCopyDecorator : IFileCopyDecorator, IClosingDecorator
{
    public void ExecuteOperation(IPluginFileManagement automationModuleFileManagement, string inputPath)
    {
        var inputFile = inputPath;
        var outputFolder = automationModuleFileManagement.GetOutputDir();
        var outputFileName = Path.GetFileName(inputFile);
        var outputFile = Path.Combine(outputFolder, outputFileName);
        // An existing file with the same name is left untouched, so repeated runs neither
        // overwrite it nor throw.
        if (!File.Exists(outputFile))
        {
            File.Copy(inputFile, outputFile);
        }
    }
}
