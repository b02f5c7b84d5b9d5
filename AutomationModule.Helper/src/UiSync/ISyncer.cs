/*
 * UI sync contracts: ISyncUi views register or deregister with an ISyncer, RequestUpdate names the
 * calling view, and each view exposes SyncWithLatestDbChanges.
 */
namespace AutomationModule.Helper.UiSync
{
    public interface ISyncUi
    {
        void SyncWithLatestDbChanges();
    }

    public interface ISyncer
    {
        void Register(ISyncUi uiToSync);
        void DeRegister(ISyncUi uiToSync);
        void RequestUpdate(ISyncUi callingUi);
    }
}
