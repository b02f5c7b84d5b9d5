/*
 * Returns all embedded resources as strings, or the one selected by a RequiredSource value.
 */
namespace AutomationModule.ContextHelp.VersionedDb
{
    public interface IEmbeddedSources
    {
        string[] GetAllEmbeddedResources();
        string GetSpecificResource(EmbeddedSources.RequiredSource requiredSource);
    }
}
