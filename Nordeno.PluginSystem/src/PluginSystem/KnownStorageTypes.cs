namespace Nordeno.PluginSystem
{
	using System;


	/// <summary>
	/// Where exchanged data is stored.
	/// </summary>
	public static class KnownStorageTypes
	{
		public static readonly Guid FileSystem = new Guid("9E3D7A40-1B2C-4D5E-8F60-7A8B9C0D1E02");
	}
}
