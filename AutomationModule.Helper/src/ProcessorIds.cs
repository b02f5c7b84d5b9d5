/*
 * GUID strings for the manage, about, manual and favorite processors; because they are const,
 * their values are compiled into callers, so changing one means rebuilding every dependent
 * assembly.
 */
namespace AutomationModule.Helper
{
    public static class ProcessorIds
    {
        public const string Manage = "6F4FBA13-F83B-4B7E-BC3B-65D3B97A4E06";
        public const string About = "9287CB38-4681-476C-A41D-0D664D8B1A98";
        public const string Manual = "95B95764-D006-4B23-90E2-4293B43DC1CB";
        public const string Favorite = "5B9E5159-5BC5-4E7C-B39D-27C9B0CA61A8";
    }
}
