/*
 * Keeps a list of open views, and when one view reports a database change, asks every other
 * registered view to refresh.
 */
using System.Collections.Generic;

namespace AutomationModule.Helper.UiSync
{
    public class Syncer : ISyncer
    {
        private readonly List<ISyncUi> _syncingUis = new List<ISyncUi>();
        public void Register(ISyncUi uiToSync)
        {
            // Removing first keeps each view listed only once and moves a view that registers
            // again to the end of the refresh order.
            _syncingUis.Remove(uiToSync);
            _syncingUis.Add(uiToSync);
        }

        public void DeRegister(ISyncUi uiToSync)
        {
            _syncingUis.Remove(uiToSync);
        }

        public void RequestUpdate(ISyncUi callingUi)
        {
            foreach (var ui in _syncingUis)
            {
                if (ui == callingUi) continue;
                ui.SyncWithLatestDbChanges();
            }
        }
    }
}
