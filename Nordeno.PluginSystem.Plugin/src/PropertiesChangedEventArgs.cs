namespace Nordeno.PluginSystem.Plugin
{
	using System;
	using System.Collections.Generic;


	public class PropertiesChangedEventArgs : EventArgs
	{
		public IPropertyCollection Properties { get; set; }

		/// <summary>
		/// The names of the properties that changed.
		/// </summary>
		public IEnumerable<string> PropertiesPaths { get; set; }
	}
}
