/*
 * Builds the parameter values for running a stored script. PrepareScript reads the script's
 * database id from shared data and loads that script's parameter schema. It then takes the values
 * from a saved profile or, when no profile is found, from the schema's defaults. It checks that
 * every schema property has a value. The shared data must already hold DataBaseId, and ProfileId
 * if a profile should be used.
 */
using AutomationModule.ContextHelp.GeneralModel;
using AutomationModule.ContextHelp.VersionedDb._4.Models;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using AutomationModule.Helper.Model;

using Nordeno.PluginSystem.Plugin.Helper;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace AutomationModule.Helper.FavoriteScriptExecution
{
    public class ScriptPreparation : IScriptPreparation
    {
        private readonly IImportedScriptRepository         _scriptRepository;
        private readonly IParameterSchemaRepository        _parameterSchemaRepository;
        private readonly IProfilesRepository                _profilesRepository;
        private readonly ISharedData               _sharedData;
        private readonly IPluginLogger              _pluginLogger;

        public ScriptPreparation(IImportedScriptRepository   scriptRepository,
                                 ISharedData sharedData,
                                 IParameterSchemaRepository  parameterSchemaRepository,
                                 IProfilesRepository          profilesRepository,
                                 IPluginLogger              pluginLogger)
        {
            _scriptRepository = scriptRepository;
            _sharedData = sharedData;
            _pluginLogger = pluginLogger;
            _parameterSchemaRepository = parameterSchemaRepository;
            _profilesRepository = profilesRepository;
        }

        public async Task<Dictionary<string, object>> PrepareScript ()
        {
            _pluginLogger.Info(Res.Log_PreparingScript);

            // Fails before any repository call when no database id is set, so nothing is loaded
            // for an unidentified script.
            var dataBaseId = _sharedData.DataBaseId ?? throw new NullReferenceException(Res.Ex_ScriptIdIsNull);
            _pluginLogger.Info(string.Format(Res.Log_RetrievingParameterSchemaAndPreviousParameter, _sharedData.DataBaseId, _sharedData.CurrentExecutionFolder));

            var parameterSchema = await GetSchemaDefinition(dataBaseId);
            var parameterValues = await GetParameterValues(parameterSchema);

            // Every schema property key must appear among the values, while extra value keys are
            // allowed. For example, schema keys {a, b} with values {a, c} give one faulty entry,
            // b.
            var faultyKeys = parameterSchema.Contract.ParameterSchema.Properties.Where(p => !parameterValues.Any() || parameterValues.All(pv => pv.Key != p.Key)).ToList();

            if (faultyKeys.Any())
            {
                // The message lists the missing schema properties, so all gaps are reported in one
                // exception rather than one at a time.
                throw new InvalidDataException(Res.Ex_ParametersWithKeysDoNotExist + string.Join(Res.ConnectingCommaSep, faultyKeys) + Res.Ex_InTheParameterSchemaOrParameterValues);
            }
            
            return parameterValues;
        }

        private async Task<SchemaDefinition> GetSchemaDefinition(long dataBaseId)
        {
            _pluginLogger.Info(Res.Log_GettingSchemaFromDB);
            var schemaDb = await _parameterSchemaRepository.GetParameterSchemaToImport(dataBaseId);
            // The stored Content is JSON, and its Contract.ParameterSchema.Properties are what the
            // key check and the default fallback read.
            var result = JsonConvert.DeserializeObject<SchemaDefinition>(schemaDb.Content);
            _pluginLogger.Info(Res.Log_DeserializingSchemaSucceeded);
            return result;
        }

        private async Task<Dictionary<string, object>> GetParameterValues(SchemaDefinition parameterSchema)
        {
            _pluginLogger.Info(Res.Log_GettingValuesForParameter);

            // A profile is only looked up when ProfileId has a value.
            FullProfileDescription fullProfileDescription = _sharedData.ProfileId != null
                ? await _profilesRepository.GetFullProfileDescription(_sharedData.ProfileId.Value)
                : null;

            Dictionary<string, object> result = new Dictionary<string, object>();

            // Profile values replace the defaults entirely and are not merged with them, so a
            // profile missing a key fails the check in PrepareScript.
            if (fullProfileDescription != null)
            {
                result = JsonConvert.DeserializeObject<Dictionary<string, object>>(fullProfileDescription.Content);
            }
            else if (!result.Any())
            {
                // Only properties with a non-null Default are filled in, so any property without
                // one is reported as missing by the caller.
                result = parameterSchema.Contract.ParameterSchema.Properties.Where(p => p.Value.Default != null)
                    .ToDictionary(p => p.Key, p => p.Value.Default);
            }

            _pluginLogger.Info(string.Format(Res.Log_ParametersForTheProgram, result?.Count));
            return result;
        }
    }
}
