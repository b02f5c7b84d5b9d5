/*
 * Holds the current database and profile ids and derives a per-database execution folder under the
 * default import-script directory each time the database id is assigned.
 */
using System.IO;
using Strings;

namespace AutomationModule.Helper
{
    public class SharedData : ISharedData
    {
        private readonly IConfiguration _configuration;
        private string _currentExecutionFolder;
        private long? _dataBaseId;
        public long? ProfileId { get; set; }
        public SharedData(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public long? DataBaseId
        {
            get => _dataBaseId;
            set
            {
                _dataBaseId = value;
                // Every assignment builds the path and creates the folder at once. Until the first
                // assignment CurrentExecutionFolder is null, and a null id is formatted as empty
                // text.
                _currentExecutionFolder = Path.Combine(_configuration.ImportScriptDefaultDirectory,
                        string.Format(StringTable.GetString64(), _dataBaseId));
                Directory.CreateDirectory(_currentExecutionFolder);
            }
        }
        public string CurrentExecutionFolder => _currentExecutionFolder;
    }
}
