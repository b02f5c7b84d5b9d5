using Microsoft.Win32;
using System.Runtime.CompilerServices;

namespace NorraVio
{
	/// <summary>
	/// Cross platform assignment
	/// </summary>
	public enum Platform
	{
		/// <summary>
		/// 32 bit
		/// </summary>
		Bit32 = 0,
		/// <summary>
		/// 64 bit
		/// </summary>
		Bit64 = 3,
	}

	/// <summary>
	/// Software architecture
	/// </summary>
	public enum SoftwareArchitecture
	{
		/// <summary>
		/// Short for unknown
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Short for 32 bit
		/// </summary>
		Bit32 = 1,
		/// <summary>
		/// Short for 64 bit
		/// </summary>
		Bit64 = 2,
	}
}
