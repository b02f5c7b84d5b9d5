using Nordeno.PluginSystem.Plugin;
using FakePlugin.AM;

namespace FakePlugin.FormatVerificators
{
    /// <summary>
    /// Interface for verification implementations.
    /// </summary>
    public interface IFormatVerificator<DatabaseType> where DatabaseType : Database, new()
    {
        /// <summary>
        /// This method is called when the plugin is asked for verifying the input. It must be called before verifying the database.
        /// </summary>
        /// <param name="processContext">Information about current operation.</param>
        void QueryInput(IProcessContext processContext);

        /// <summary>
        /// This method is called after QueryInput.
        /// </summary>
        /// <param name="processContext">Information about current operation.</param>
        /// <param name="initialDatabase">A database created from the input data.</param>
        void VerifyQueryInputResult(IProcessContext processContext, DatabaseType initialDatabase);

        /// <summary>
        /// This method is called when the plugin is asked to check if a database can be applied.  It must be called 
        /// before verifying the database.
        /// </summary>
        /// <param name="processContext">Information about current operation.</param>
        /// <param name="changedDatabaseFile">Changed version of the initial database.</param>
        void QueryApplyOutput(IProcessContext processContext, string changedDatabaseFile);

        /// <summary>
        /// This method is called after QueryApplyOutput.
        /// </summary>
        /// <param name="processContext">Information about current operation.</param>
        /// <param name="expectedDatabase">Expected changed version of the initial database.</param>
        void VerifyApplyOutputResult(IProcessContext processContext, DatabaseType expectedDatabase);
        
        System.Guid FormatGuid { get; }

        string Name { get; }
    }
}
