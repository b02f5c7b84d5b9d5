using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using AutomationModule.ContextHelp.VersionedDb._4.Models;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using AutomationModule.Helper;

namespace AutomationModule.Util
{
    /// <summary>
    /// What both manage-scripts windows store for an imported script once it has its row.
    /// </summary>
    public static class ImportedScriptFiles
    {
        /// <summary>
        /// Stores the script's definition, then copies the files into the script's execution folder
        /// with their paths relative to the folder they have in common.
        /// </summary>
        public static async Task Store(IParameterSchemaRepository parameterSchemaRepository, ISharedData sharedData, long scriptId, string definitionFile, IList<string> files)
        {
            await parameterSchemaRepository.AddParameterSchemaToImport(new ParameterSchemaToImport { Name = Path.GetFileName(definitionFile), Content = File.ReadAllText(definitionFile) }, scriptId);

            sharedData.DataBaseId = scriptId;
            var (folder, relativePaths) = FilePathAnalysis.GetRelativePaths(files);
            foreach (var relativePath in relativePaths)
            {
                var target = Path.Combine(sharedData.CurrentExecutionFolder, relativePath);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(Path.Combine(folder, relativePath), target, true);
            }
        }
    }
}
