/*
 * Shared state contract with settable nullable profile and database ids and a read-only current
 * execution folder.
 */
namespace AutomationModule.Helper
{
    public interface ISharedData
    {
        long? ProfileId { get; set; }
        long? DataBaseId { get; set; }
        string CurrentExecutionFolder { get; }
    }
}
