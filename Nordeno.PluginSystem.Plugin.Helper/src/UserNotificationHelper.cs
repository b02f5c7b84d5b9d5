namespace Nordeno.PluginSystem.Plugin.Helper
{
	/// <summary>
	/// Helpers for the messages that a plug-in shows its user.
	/// </summary>
	public static class UserNotificationHelper
	{
	}
}
