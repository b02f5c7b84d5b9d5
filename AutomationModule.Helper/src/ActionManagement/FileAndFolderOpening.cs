/*
 * Turns a schema's declared output files and the caller's parameter values into one open action.
 * CreateAction keeps outputs whose value, after environment-variable expansion, names an existing
 * file or folder of the declared type, then picks one and returns a FileOpening or FolderOpening
 * whose Execute starts a process on that path.
 */
namespace AutomationModule.Helper.ActionManagement
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Model;
    using Nordeno.PluginSystem.Plugin.Helper;
    using System;

    public class FileAndFolderOpening : IFileAndFolderOpening
    {
        private readonly IPluginLogger logger;

        public FileAndFolderOpening(IPluginLogger logger)
        {
            this.logger = logger;
        }

        public IFileOrFolderOpening CreateAction(Dictionary<string, object> parameters, SchemaDefinition schemaDefinition)
        {
            this.logger.Info("Opening file or folder");

            // A missing schema or contract gives an empty list. An output with no parameter of the
            // same key, or with an empty value, is dropped. The type match is case-sensitive, so
            // "File" never passes.
            var filesByType = (schemaDefinition?.Contract?.OutputFiles ?? new Dictionary<string, OutputModelFile>())
                .Select(op => new
                {
                    ModelFile = op,
                    UserInput = parameters.ContainsKey(op.Key) ? parameters[op.Key] : null,
                })
                .Select(a => new
                {
                    ModelFile = a,
                    IsFile = string.IsNullOrEmpty(a.UserInput?.ToString()) ? false : a.ModelFile.Value.Type == "file" && File.Exists(Environment.ExpandEnvironmentVariables(a.UserInput.ToString())),
                })
                .Select(b => new
                {
                    ModelFile = b,
                    IsFolder = string.IsNullOrEmpty(b.ModelFile.UserInput?.ToString()) ? false : b.ModelFile.ModelFile.Value.Type == "folder" && Directory.Exists(Environment.ExpandEnvironmentVariables(b.ModelFile.UserInput.ToString())),
                })
                .Where(a => a.ModelFile.IsFile || a.IsFolder)
                .Select(a => new
                {
                    IsFile = a.ModelFile.ModelFile.ModelFile.Value.Type == "file",
                    Path = a.ModelFile.ModelFile.UserInput.ToString(),
                }).ToList();

            // A folder wins over files: with outputs A (file), B (folder) and C (file) all
            // existing, B is chosen; with only A and C, the last one, C, is chosen.
            var filePath = filesByType.FirstOrDefault(a => !a.IsFile) ?? filesByType.LastOrDefault();
            // The result is null when nothing matched; the stored path is still unexpanded, so it
            // is expanded again here.
            IFileOrFolderOpening result = filePath?.Path != null && filePath?.IsFile is bool isFile ? (isFile ? (IFileOrFolderOpening)new FileOpening { Path = Environment.ExpandEnvironmentVariables(filePath?.Path ?? string.Empty) } : new FolderOpening { Path = Environment.ExpandEnvironmentVariables(filePath?.Path ?? string.Empty) }) : default;

            this.logger.Info($"Found a value {filePath?.Path} and isFile = {filePath?.IsFile}");

            return result;
        }
    }

    public class FileOpening : IFileOrFolderOpening
    {
        public string Path { get; internal set; }

        public void Execute()
        {
            // The path itself is the program started, whereas FolderOpening hands it to explorer
            // as an argument.
            System.Diagnostics.Process.Start(this.Path);
        }

        public bool IsFile => true;
    }

    public class FolderOpening : IFileOrFolderOpening
    {
        public string Path { get; internal set; }

        public void Execute()
        {
            System.Diagnostics.Process.Start("explorer", this.Path);
        }

        public bool IsFile => false;
    }
}
