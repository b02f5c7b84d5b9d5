/*
 * Reads and casts Id and Name from the plug-in's property collection on every access instead of
 * storing them.
 */
namespace Nordeno.PluginSystem.Client
{
	using System;


	/// <summary>
	/// A plug-in registered with the server.
	/// </summary>
	public sealed class Plugin
	{
		private readonly IPropertyCollection _properties;

		internal Plugin(IPropertyCollection properties)
		{
			_properties = properties;
		}

		public Guid Id
		{
			get { return (Guid)_properties["Id"]; }
		}

		public string Name
		{
			get { return (string)_properties["Name"]; }
		}
	}
}
