/*
 * Holds the details of one imported script as plain settable properties. It has no logic and no
 * change notification, so a view bound to it does not refresh when a property is set later.
 */
using System;
using System.Collections.ObjectModel;

namespace AutomationModule.ViewModels
{
    /// <summary>
    /// The details of an imported script.
    /// </summary>
    public class PythonScriptImportDetailsModel
    {
        public long Id { get; set; }

        public string CreatedBy { get; set; }

        public string Description { get; set; }

        public string FileName { get; set; }

        public string LinkDocument { get; set; }

        public string Version { get; set; }

        public string CompatibilityVersion { get; set; }

        public DateTime ImportDate { get; set; }

        public DateTime LastRun { get; set; }

        public ObservableCollection<FavoriteScriptModel> Favorite { get; set; }

        public int FavoriteSelectedItem { get; set; }
    }
}
