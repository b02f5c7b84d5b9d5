namespace Nordeno.PluginSystem
{
	using System;


	/// <summary>
	/// Data formats that a client and a plug-in exchange files in.
	/// </summary>
	public static class KnownDataFormats
	{
		public static readonly Guid Amx = new Guid("5B0C52D1-4C8E-4F3A-9C0D-2A7E1B6F8A01");
	}
}
