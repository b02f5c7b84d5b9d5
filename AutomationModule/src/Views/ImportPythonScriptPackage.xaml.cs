/*
 * Lets the user pick a script package, checks its signature and, only when the signature is valid,
 * writes each file of the package below a temporary folder named after the package, adding one
 * status row per written file. The signature result is shown in the window and logged. The window
 * imports nothing itself; closing it through the import button sets ImportRequested, so its caller
 * can import the listed files.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using AutomationModule.Helper;
using AutomationModule.Helper.PackageManagement;
using AutomationModule.Helper.ScriptManagement;
using AutomationModule.ViewModels;
using Nordeno.PluginSystem.Plugin.Helper;

namespace AutomationModule.Views
{
    /// <summary>
    /// Checks the signature of a script package and unpacks its files into the temporary script folder,
    /// one status row a file; the caller imports them when the user asks for it.
    /// </summary>
    public partial class ImportPythonScriptPackage : Window
    {
        private readonly IPackageValidator _packageValidator;
        private readonly IPackageExtractor _packageExtractor;
        private readonly IConfiguration _configuration;
        private readonly IPluginLogger _pluginLogger;

        public ImportPythonScriptPackage(
            IPackageValidator packageValidator,
            IPackageExtractor packageExtractor,
            IConfiguration configuration,
            IPluginLogger pluginLogger,
            IImportedScriptRepository scriptRepository)
        {
            _packageValidator = packageValidator;
            _packageExtractor = packageExtractor;
            _configuration = configuration;
            _pluginLogger = pluginLogger;
            InitializeComponent();
        }

        /// <summary>
        /// Rows for the files written from the last chosen package; the list view is rebound to
        /// this list after each choice.
        /// </summary>
        public List<ImportPythonScriptStatus> ImportPythonScriptStatuses { get; } = new List<ImportPythonScriptStatus>();

        public bool ImportRequested { get; private set; }

        private void ChoosePackageButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Script packages (*.dll)|*.dll" };
            if (dialog.ShowDialog(this) != true)
            {
                return;
            }

            // Cleared before validation, so a package that fails the check shows no rows left over
            // from an earlier one.
            ImportPythonScriptStatuses.Clear();
            var signature = _packageValidator.ValidateSignature(dialog.FileName);
            SignatureText.Text = ScriptManager.GetDescription(signature, dialog.FileName);
            _pluginLogger.Info(SignatureText.Text);
            if (signature == SignatureValidationResult.ValidSignature)
            {
                // Files go below the temporary script folder, in a subfolder named after the
                // package, so a package tools.dll gives a folder named tools.
                var folder = Path.Combine(_configuration.TempScriptExecution, Path.GetFileNameWithoutExtension(dialog.FileName));
                foreach (var file in _packageExtractor.Extract(dialog.FileName))
                {
                    // Each extracted entry pairs a relative path with the file's bytes, and any
                    // subfolders in that path are created before the file is written.
                    var path = Path.Combine(folder, file.Key);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, file.Value);
                    ImportPythonScriptStatuses.Add(new ImportPythonScriptStatusFactory().Create<ImportPythonScriptStatus>(path));
                }
            }

            // Rebinding through null makes the view show the changed list, because a List raises
            // no change notices of its own.
            StatusListView.ItemsSource = null;
            StatusListView.ItemsSource = ImportPythonScriptStatuses;
            // Import is possible only when at least one file was written.
            ImportButton.IsEnabled = ImportPythonScriptStatuses.Count > 0;
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            // The caller reads this after the window closes to decide whether to import.
            ImportRequested = true;
            Close();
        }
    }
}
