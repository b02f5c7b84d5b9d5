/*
 * Opens a SQLite file as an Entity Framework context and, through the async Create factory, brings
 * it to the version 4 schema. Create builds a connection string with foreign keys on and
 * constructs the context. Initialize then creates the file if it is absent and reads the highest
 * recorded version. For version 3 or below it runs the embedded V4 creation script, deletes the
 * ExecutionFolder beside the database, and gives profiles new GUIDs when the file existed before
 * the call. Recreate disposes the current context and returns a new one on the same connection
 * string with the same log; the repositories call it before each operation.
 */
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutomationModule.ContextHelp.VersionedDb._4.EntityModels;
using JetBrains.Annotations;
using Profile = AutomationModule.ContextHelp.VersionedDb._4.EntityModels.Profile;

namespace AutomationModule.ContextHelp.VersionedDb
{
    public class AutomationModuleStorageV4 : DbContext
    {
        /// <summary>
        /// Kept so Recreate can open a new context on the same database file.
        /// </summary>
        private readonly string _connectionString;
        /// <summary>
        ///     This ctor is only here to allow migrations to run.
        /// </summary>
        public AutomationModuleStorageV4(bool dummy) { }


        /// <summary>
        /// Passing true makes the context own the connection, so disposing the context also closes
        /// it.
        /// </summary>
        private AutomationModuleStorageV4(string connectionString) :
            base(new SQLiteConnection { ConnectionString = connectionString },
                true)
        {
            _connectionString = connectionString;
            DbConfiguration.SetConfiguration(new SqLiteConfiguration());
            // A null initializer stops Entity Framework from creating or checking the schema
            // itself; the schema comes from the embedded script instead.
            Database.SetInitializer<AutomationModuleStorageV4>(null);
        }

        [UsedImplicitly]
        public DbSet<ImportedScript> ImportedScripts { get; set; }

        [UsedImplicitly]
        public DbSet<ImportedScriptSetting> ImportedScriptSettings { get; set; }

        [UsedImplicitly]
        public DbSet<ParameterSchema> ParameterSchemas { get; set; }

        [UsedImplicitly]
        public DbSet<Profile> Profiles { get; set; }

        [UsedImplicitly]
        public DbSet<DatabaseVersion> DatabaseVersions { get; set; }

        public static async Task<AutomationModuleStorageV4> Create(
            IEmbeddedSources embeddedSources,
            string filePath)
        {
            var builder = new SQLiteConnectionStringBuilder { DataSource = filePath, ForeignKeys = true };
            var connectionString = builder.ConnectionString;

            var context = new AutomationModuleStorageV4(connectionString);

            // File.Exists runs before Initialize calls CreateIfNotExists, so the flag means the
            // file was already there before this call.
            await context.Initialize(embeddedSources, File.Exists(filePath), filePath);
            return context;
        }

        private async Task Initialize(IEmbeddedSources embeddedSources, bool legacyDataFound, string filePath)
        {
            // Creates the db file if it doesn't exist
            Database.CreateIfNotExists();
            var version = await GetDatabaseVersion();
            // A missing version table reads as 1, so a brand-new file also takes this path.
            // Example: if the highest recorded row is 3, the upgrade runs; if it is 4, nothing is
            // done.
            if (version <= 3)
            {
                const EmbeddedSources.RequiredSource requiredSource = EmbeddedSources.RequiredSource.V4Creation;
                await this.RunScriptAsTransaction(embeddedSources.GetSpecificResource(requiredSource));
                DeleteAllScriptFiles(filePath);
                // Profiles can only exist in a file that held data before, so new GUIDs are
                // assigned only in that case.
                await (legacyDataFound ? SetProfileIds() : Task.CompletedTask);
            }
        }

        /// <summary>
        /// Removes the ExecutionFolder next to the database file together with its contents. Any
        /// failure, including a missing folder, is written to the console and ignored.
        /// </summary>
        private static void DeleteAllScriptFiles(string filePath)
        {
            try
            {
                Directory.Delete(Path.Combine(Path.GetDirectoryName(filePath), @"ExecutionFolder"), true);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        private async Task SetProfileIds()
        {
            foreach (var profile in Profiles)
            {
                profile.ProfileId = Guid.NewGuid();
            }

            await SaveChangesAsync();
        }

        private async Task<long> GetDatabaseVersion()
        {
            try
            {
                // Takes the row with the highest Version. On an empty table, FirstAsync throws
                // InvalidOperationException, which the catch below does not handle.
                var v = await DatabaseVersions.OrderByDescending(a => a.Version).FirstAsync();
                return v.Version;
            }
            catch (EntityCommandExecutionException e) //// Means that table isn't yet even created
                when (e.InnerException != null && e.InnerException.Message.Contains("no such table"))
            {
                // A missing table is treated as version 1, which falls below the upgrade threshold
                // in Initialize.
                return 1;
            }
        }

        public AutomationModuleStorageV4 Recreate()
        {
            var log = Database.Log;
            Dispose();
            // The old context is already disposed at this point, so callers must replace their
            // reference with the returned one.
            return new AutomationModuleStorageV4(_connectionString) { Database = { Log = log } };
        }
    }
}
