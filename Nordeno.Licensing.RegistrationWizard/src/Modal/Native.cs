/*
 * Declares the Windows user32 and gdi32 functions, together with the callback shape, constants and
 * rectangle layout they need, for looking up a process's windows, setting ownership, enabling
 * input, reading window position and querying the device context. The declarations are plain
 * DllImport signatures that add no error handling of their own.
 */
using System;
using System.Runtime.InteropServices;

namespace Nordeno.Licensing.RegistrationWizard.Modal
{
	/// <summary>
	/// The Windows functions that tie the wizard to the window of the program that started it.
	/// </summary>
	static class Native
	{
		/// <summary>
		/// Matches the native window-enumeration callback, where returning false stops the
		/// enumeration.
		/// </summary>
		public delegate bool EnumThreadWindowsCallback(IntPtr hWnd, IntPtr lParam);

		public enum GetWindow_Cmd : uint
		{
			/// <summary>
			/// The Windows constant that asks GetWindow for a window's owner.
			/// </summary>
			GW_OWNER = 4
		}

		public enum DeviceCap
		{
			/// <summary>
			/// The Windows device-capability index for horizontal pixels per logical inch.
			/// </summary>
			LOGPIXELSX = 88
		}

		/// <summary>
		/// Sequential layout keeps the four ints in the order the native RECT uses, so
		/// GetWindowRect can fill the struct by reference.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		[DllImport("user32.dll")]
		public static extern bool EnumWindows(EnumThreadWindowsCallback callback, IntPtr extraData);

		[DllImport("user32.dll")]
		public static extern int GetWindowThreadProcessId(HandleRef handle, out int processId);

		[DllImport("user32.dll")]
		public static extern bool IsWindowVisible(HandleRef hWnd);

		[DllImport("user32.dll")]
		public static extern IntPtr GetWindow(HandleRef hWnd, GetWindow_Cmd uCmd);

		[DllImport("user32.dll")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

		[DllImport("user32.dll")]
		public static extern bool IsWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern bool GetWindowRect(IntPtr hWnd, ref RECT rect);

		/// <summary>
		/// A device context taken from GetDC has to be handed back with ReleaseDC.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr GetDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport("gdi32.dll")]
		public static extern int GetDeviceCaps(IntPtr hdc, DeviceCap index);
	}
}
