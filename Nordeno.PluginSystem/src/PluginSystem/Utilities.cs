namespace Nordeno.PluginSystem
{
	using System;
	using System.IO;
	using System.Reflection;
	using System.Runtime.CompilerServices;


	/// <summary>
	/// "This assembly" is the assembly that calls the method.
	/// </summary>
	public static class Utilities
	{
		/// <summary>
		/// NoInlining keeps each GetThisAssembly method as a real stack frame, so
		/// GetCallingAssembly names the caller's assembly rather than one this method was inlined
		/// into.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetThisAssemblyTitle()
		{
			var attribute = Assembly.GetCallingAssembly().GetCustomAttribute<AssemblyTitleAttribute>();
			// When the assembly has no AssemblyTitle attribute, its simple name is returned
			// instead.
			return attribute == null ? Assembly.GetCallingAssembly().GetName().Name : attribute.Title;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Version GetThisAssemblyVersion()
		{
			return Assembly.GetCallingAssembly().GetName().Version;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetThisAssemblyCopyright()
		{
			var attribute = Assembly.GetCallingAssembly().GetCustomAttribute<AssemblyCopyrightAttribute>();
			return attribute == null ? String.Empty : attribute.Copyright;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetThisAssemblyDirectory()
		{
			return Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
		}

		public static ProcessorArchitecture OSProcessorArchitecture
		{
			// Only two values are possible: a 64-bit operating system is reported as Amd64, and
			// any other as X86.
			get { return Environment.Is64BitOperatingSystem ? ProcessorArchitecture.Amd64 : ProcessorArchitecture.X86; }
		}

		/// <summary>
		/// Reads the processor architecture from the header of a .NET assembly file.
		/// </summary>
		public static ProcessorArchitecture GetPEImageProcessorArchitecture(string path)
		{
			return AssemblyName.GetAssemblyName(path).ProcessorArchitecture;
		}
	}
}
