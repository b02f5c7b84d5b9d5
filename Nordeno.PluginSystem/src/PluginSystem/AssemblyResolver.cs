namespace Nordeno.PluginSystem
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Reflection;


	/// <summary>
	/// Resolves the dependencies of plug-ins: an assembly that is already loaded, else a file
	/// beside one of the loaded assemblies.
	/// </summary>
	public static class AssemblyResolver
	{
		private static int _installed;

		public static void Install()
		{
			if (System.Threading.Interlocked.Exchange(ref _installed, 1) == 0)
			{
				AppDomain.CurrentDomain.AssemblyResolve += Resolve;
			}
		}

		private static Assembly Resolve(object sender, ResolveEventArgs args)
		{
			var name = new AssemblyName(args.Name).Name;
			var loaded = AppDomain.CurrentDomain.GetAssemblies();
			var match = loaded.FirstOrDefault(a => a.GetName().Name == name);
			if (match != null)
			{
				return match;
			}

			var path = loaded.Where(a => !a.IsDynamic && !String.IsNullOrEmpty(a.Location))
				.Select(a => Path.Combine(Path.GetDirectoryName(a.Location), name + ".dll"))
				.FirstOrDefault(File.Exists);
			return path == null ? null : Assembly.LoadFrom(path);
		}
	}
}
