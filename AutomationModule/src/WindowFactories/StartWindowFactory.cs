/*
 * Turns a processor Guid into the window that serves it. Initialize must store the Guid before
 * Create is called. Create matches the upper-cased Guid text against known processor ids, asks the
 * matching sub-factory for a window, and wraps most windows' closing with the shared file-copy and
 * close-application decorators. Guids that match no known id are looked up as imported scripts,
 * and their parameter window is returned. Any Guid that resolves to nothing throws
 * NotSupportedException.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using AutomationModule.ContextHelp.GeneralModel;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using AutomationModule.Helper;
using AutomationModule.Helper.Decorators;
using AutomationModule.Views;
using AutomationModule.Views.NewViews;
using Nordeno.PluginSystem.Plugin;

namespace AutomationModule.WindowFactories
{
    public class StartWindowFactory : IStartWindowFactory
    {
        private readonly IAdministratePythonScriptsFactory _administratePythonScriptsFactory;
        private readonly IManageScriptsFactory _manageScriptsFactory;
        private readonly IAboutWindowFactory _aboutWindowFactory;
        private readonly IProfileSelectionFactory _profileSelectionFactory;
        private readonly ISelectAndExecuteScriptFactory _selectAndExecuteScriptFactory;
        private readonly IFileCopyDecorator _fileCopyDecorator;
        private readonly ICloseFullApplicationDecorator _closeFullApplicationDecorator;
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Stays null until Initialize runs. Create refuses to run without it.
        /// </summary>
        private Guid? _processorId;
        /// <summary>
        /// The repository's script-description task is obtained once, when the factory is
        /// constructed, and kept in this field.
        /// </summary>
        private readonly Task<System.Collections.Generic.List<ScriptDescription>> _importedScripts;
        private readonly IScriptParametersFactory _scriptParametersFactory;
        private readonly IImportedScriptRepository _scriptRepository;

        public StartWindowFactory(
            IAdministratePythonScriptsFactory administratePythonScriptsFactory,
            IAboutWindowFactory aboutWindowFactory,
            IProfileSelectionFactory profileSelectionFactory,
            IManageScriptsFactory manageScriptsFactory,
            IImportedScriptRepository scriptRepository,
            IConfiguration configuration,
            ISelectAndExecuteScriptFactory selectAndExecuteScriptFactory,
            IFileCopyDecorator fileCopyDecorator,
            ICloseFullApplicationDecorator closeFullApplicationDecorator,
            IScriptParametersFactory scriptParametersFactory)
        {
            _scriptRepository = scriptRepository;
            _importedScripts = scriptRepository.GetUpToDateScriptDescriptions();
            _administratePythonScriptsFactory = administratePythonScriptsFactory;
            _aboutWindowFactory = aboutWindowFactory;
            _manageScriptsFactory = manageScriptsFactory;
            _profileSelectionFactory = profileSelectionFactory;
            _selectAndExecuteScriptFactory = selectAndExecuteScriptFactory;
            _fileCopyDecorator = fileCopyDecorator;
            _closeFullApplicationDecorator = closeFullApplicationDecorator;
            _configuration = configuration;
            _scriptParametersFactory = scriptParametersFactory;
        }

        /// <summary>
        /// Calling this again replaces the stored Guid, so later Create calls build the window for
        /// the new processor.
        /// </summary>
        public void Initialize(Guid processorIdFromXml)
        {
            _processorId = processorIdFromXml;
        }

        public Window Create(Lazy<IProcessContext> processContext)
        {
            if (!_processorId.HasValue)
            {
                throw new MissingFieldException(
                    $"${nameof(_processorId)} is missing, call {nameof(Initialize)} before calling {nameof(Create)}");
            }

            var processor = _processorId.Value;
            var useOldUi = _configuration.UseOldUi;

            // Guid's default format gives hyphenated hex digits with no braces. Upper-casing it
            // means each case constant must be written in that same upper-case, hyphenated,
            // brace-free form to match.
            switch ($"{processor}".ToUpperInvariant())
            {
                case AutomationModuleGuids.AdministratePythonScriptsId:
                    // The configuration flag picks the older administration window over the
                    // manage-scripts window for the same processor id.
                    if (useOldUi)
                    {
                        var administratePythonScripts = _administratePythonScriptsFactory.Create(processContext);
                        administratePythonScripts.DecorateClosing(_fileCopyDecorator, _closeFullApplicationDecorator);
                        return administratePythonScripts;
                    }

                    // The second argument is passed as null for this entry point.
                    var manageScripts = _manageScriptsFactory.Create(processContext, null);
                    manageScripts.DecorateClosing(_fileCopyDecorator, _closeFullApplicationDecorator);
                    return manageScripts;
                case AutomationModuleGuids.ProfileSelectionId:
                    var profileSelection = _profileSelectionFactory.Create(processContext);
                    profileSelection.DecorateClosing(_fileCopyDecorator, _closeFullApplicationDecorator);
                    return profileSelection;
                case AutomationModuleGuids.BiologicalMaterial:
                    // This processor gets no window, so callers must handle a null result.
                    return null;
                case AutomationModuleGuids.UserManualId:
                    // The about window is returned without the closing decorators that the other
                    // windows receive.
                    return _aboutWindowFactory.Create();
                default:
                    {
                        // The "B" format wraps the hyphenated Guid in braces, unlike the switch
                        // text above. GetAwaiter().GetResult() blocks the calling thread until the
                        // lookup finishes and rethrows any failure unwrapped.
                        var importedScript = _scriptRepository.GetScriptByGuidId(processor.ToString("B")).GetAwaiter().GetResult();

                        // It's one of our imported scripts
                        if (importedScript != null)
                        {
                            // The parameter window is built from the script's own Id, not from the
                            // processor Guid.
                            var parameterWindow = _scriptParametersFactory.Create(importedScript.Id, processContext);

                            if (parameterWindow != null)
                            {
                                parameterWindow.DecorateClosing(_fileCopyDecorator, _closeFullApplicationDecorator);
                                return parameterWindow;
                            }
                        }

                        // Reached both when no imported script matches the Guid and when the
                        // parameters factory returns null for a script that does match.
                        throw new NotSupportedException($"${processor} is not supported");
                    }
            }
        }
    }
}
