namespace AutomationModule.Util
{
    /// <summary>
    /// Reads a text of the plug-in by its name.
    /// </summary>
    public static class ResourceUtil
    {
        public static string Get(string key)
        {
            return Resources.ResourceManager.GetString(key, Resources.Culture);
        }
    }
}
