/*
 * Produces a fresh ImportPythonScriptPackage for each call. It wires the object with the package
 * validator, package extractor, configuration, logger and script repository that were injected
 * once into this factory. No instance is cached, so every caller gets its own import object and no
 * state is shared through the factory.
 */
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using AutomationModule.Helper;
using AutomationModule.Helper.PackageManagement;
using AutomationModule.Views;
using Nordeno.PluginSystem.Plugin.Helper;

namespace AutomationModule.WindowFactories
{
    public class ImportScriptPackageFactory : IImportScriptPackageFactory
    {
        private readonly IPackageValidator _packageValidator;
        private readonly IPackageExtractor _packageExtractor;
        private readonly IConfiguration _configuration;
        private readonly IPluginLogger _pluginLogger;
        private readonly IImportedScriptRepository _scriptRepository;

        public ImportScriptPackageFactory(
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
            _scriptRepository = scriptRepository;
        }

        /// <summary>
        /// Builds a new instance on every call. The argument order here must match the
        /// ImportPythonScriptPackage constructor, which takes no per-call input.
        /// </summary>
        public ImportPythonScriptPackage Create()
        {
            return new ImportPythonScriptPackage(
                _packageValidator,
                _packageExtractor,
                _configuration,
                _pluginLogger,
                _scriptRepository);
        }
    }
}
