using System.Collections.ObjectModel;

namespace AutomationModule.ViewModels
{
    /// <summary>
    /// An imported script in the list of scripts.
    /// </summary>
    public class PythonScriptImportsModel
    {
        public long DatabaseId { get; set; }

        public bool IsEnable { get; set; }

        public string ScriptName { get; set; }

        public ObservableCollection<FavoriteScriptModel> Priorities { get; set; }

        public ObservableCollection<PythonScriptImportDetailsModel> Details { get; set; }
    }
}
