/*
 * Tests that the four repositories share one AutomationModuleStorageV4 over a fresh database file.
 * They store a script with its settings, parameter schema and profile and read them back, refuse a
 * second import of the same file, and remove a script's dependents when it is deleted. The
 * constructor creates the file for each test, and Dispose deletes it. Test parallelization is
 * disabled for the whole assembly.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutomationModule.ContextHelp.GeneralModel;
using AutomationModule.ContextHelp.VersionedDb;
using AutomationModule.ContextHelp.VersionedDb._4.Models;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutomationModule.Tests
{
    /// <summary>
    /// The repositories share one storage, as the plug-in's container registers them.
    /// </summary>
    public class RepositoryTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, and the new GUID gives each test its own
        /// empty database file in the temp folder.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private readonly AutomationModuleStorageV4 _storage;
        private readonly ImportedScriptRepository _scripts;
        private readonly ImportScriptSettingsRepository _settings;
        private readonly ParameterSchemaRepository _schemas;
        private readonly ProfilesRepository _profiles;

        public RepositoryTests()
        {
            // Create is asynchronous, and a constructor cannot await, so it blocks on the result.
            _storage = AutomationModuleStorageV4.Create(new EmbeddedSources(), _file).GetAwaiter().GetResult();
            _scripts = new ImportedScriptRepository(_storage);
            _settings = new ImportScriptSettingsRepository(_storage);
            _schemas = new ParameterSchemaRepository(_storage);
            _profiles = new ProfilesRepository(_storage);
        }

        public void Dispose()
        {
            File.Delete(_file);
        }

        private Task<long> Import(string fileName)
        {
            // Each call makes a new ScriptGuid, so a second import of the same file name differs
            // in ScriptGuid and is still refused as a key violation.
            return _scripts.ImportNewScript(new ImportScript { Name = "Label parts", FileName = fileName, Version = "1.2", CompatibilityVersion = "26", ScriptGuid = Guid.NewGuid().ToString(), Enabled = true });
        }

        [Fact]
        public async Task AScriptItsSettingsSchemaAndProfileAreStoredAndReadBack()
        {
            var id = await Import("label_parts.py");
            await _profiles.SetUpProfile(new ProfileToImport { Name = "Fine", Content = "{\"layer\":0.05}" }, id);
            // ScriptPriority 1 is what makes GetFavoriteScript(1) return this script below.
            await _settings.SetUserSettings(id, new V2ScriptUserSettings { CloseWindowWhenFinished = true, ScriptPriority = 1 });
            // The content carries leading spaces and a trailing newline, yet the read-back below
            // expects it trimmed.
            await _schemas.AddParameterSchemaToImport(new ParameterSchemaToImport { Name = "label_parts_def.json", Content = "  {\"name\":\"Label parts\"}\n" }, id);

            // A second storage on the same file shows that the script reached the database file,
            // not only the first storage.
            var reopened = await AutomationModuleStorageV4.Create(new EmbeddedSources(), _file);
            var script = (await new ImportedScriptRepository(reopened).GetScriptDescriptions()).Single();
            Assert.Equal((id, "label_parts.py", "26"), (script.Id, script.FileName, script.CompatibilityVersion));
            Assert.Equal(id, (await _scripts.GetFavoriteScript(1)).Id);
            Assert.True((await _settings.GetSettings(id)).CloseWindowWhenFinished);
            Assert.Equal("{\"name\":\"Label parts\"}", (await _schemas.GetParameterSchemaToImport(id)).Content);
            var profile = (await _profiles.GetProfiles(id)).Single();
            Assert.Equal(("Fine", "{\"layer\":0.05}"), (profile.Name, profile.Content));
        }

        [Fact]
        public async Task ImportingTheSameScriptFileTwiceIsRefusedAsAKeyViolation()
        {
            await Import("label_parts.py");
            var refusal = await Assert.ThrowsAsync<DbUpdateException>(() => Import("label_parts.py"));
            // GetBaseException unwraps to the innermost database error, whose message names the
            // primary key constraint.
            Assert.Contains("PK_ImportedScripts", refusal.GetBaseException().Message);
        }

        [Fact]
        public async Task DeletingAScriptDeletesWhatBelongsToIt()
        {
            var id = await Import("label_parts.py");
            var profileId = await _profiles.SetUpProfile(new ProfileToImport { Name = "Fine", Content = "{}" }, id);
            await _schemas.AddParameterSchemaToImport(new ParameterSchemaToImport { Name = "label_parts_def.json", Content = "{}" }, id);

            await _scripts.DeleteScript(id);

            Assert.Empty(await _scripts.GetScriptDescriptions());
            // After deletion, the settings and schema lookups return null rather than throwing.
            Assert.Null(await _settings.GetSettings(id));
            Assert.Null(await _schemas.GetParameterSchemaToImport(id));
            // The profile is gone too, which DeleteProfile reports with KeyNotFoundException.
            await Assert.ThrowsAsync<KeyNotFoundException>(() => _profiles.DeleteProfile(profileId));
        }
    }
}
