/*
 * Builds an import status entry for a script path and picks its task and description texts by the
 * file's extension. All three branches use the same status text and keep the path exactly as it
 * was given.
 */
using AutomationModule.Helper.Model;
using System;
using System.IO;
using Strings;

namespace AutomationModule.Helper
{
    public class ImportPythonScriptStatusFactory : IImportPythonScriptStatusFactory
    {
        /// <summary>
        /// The new() constraint lets each caller choose the concrete entry type that gets filled.
        /// </summary>
        public TImportPythonScriptStatus Create<TImportPythonScriptStatus>(string file)
            where TImportPythonScriptStatus : IImportPythonScriptStatus, new()
        {
            // The extension is read from a lower-cased copy, so its case only matters if the table
            // values are not lower case, while Path keeps the original casing.
            var fileInfo = new FileInfo(file.ToLowerInvariant());
            var extension = fileInfo.Extension;
            if (extension == StringTable.GetString50())
            {
                return new TImportPythonScriptStatus
                {
                    Path = file,
                    Task = StringTable.GetString52(),
                    Status = StringTable.GetString53(),
                    Description = StringTable.GetString54(),
                };
            }
            if (extension == StringTable.GetString51())
            {
                return new TImportPythonScriptStatus
                {
                    Path = file,
                    Task = StringTable.GetString55() + Path.GetFileName(file),
                    Status = StringTable.GetString53(),
                    Description = StringTable.GetString56() + Path.GetFileName(file),
                };
            }
            // Any other extension ends here, and the text built from the file name goes into Task
            // instead of Description.
            return new TImportPythonScriptStatus
            {
                Path = file,
                Status = StringTable.GetString53(),
                Task = StringTable.GetString56() + Path.GetFileName(file),
                Description = StringTable.GetString57()
            };
        }
    }
}
