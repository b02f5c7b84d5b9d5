/*
 * Ties a wizard window to a window of another program so that it behaves as a modal dialog of that
 * window. MainWindowFinder walks all top-level windows through a Windows enumeration callback and
 * picks a visible one that belongs to a given process. ModalityHelper sets the native owner of the
 * WPF window. WindowDisabler turns off the owner's input while the modal is active and turns it
 * back on when the modal closes. Disable and Enable each keep a flag, so a repeated call does not
 * repeat the native call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Nordeno.Licensing.RegistrationWizard.Modal
{
	/// <summary>
	/// Finds a visible top-level window of the given process, preferring windows without an owner.
	/// </summary>
	class MainWindowFinder
	{
		private readonly int _processID;
		/// <summary>
		/// Holds the visible windows of the process that have an owner; Result falls back to them
		/// only when no unowned window was found.
		/// </summary>
		private readonly List<IntPtr> _handlesWithOwner;
		private readonly List<IntPtr> _handlesWithoutOwner;

		private MainWindowFinder(int processID)
		{
			_processID = processID;
			_handlesWithoutOwner = new List<IntPtr>();
			_handlesWithOwner = new List<IntPtr>();
		}

		public static IntPtr Find(int processID)
		{
			var finder = new MainWindowFinder(processID);
			Native.EnumThreadWindowsCallback callback = finder.Callback;

			// EnumWindows calls Callback once for each top-level window before it returns, so both
			// lists are complete when Result is read.
			Native.EnumWindows(callback, IntPtr.Zero);
			// Keeps the delegate reachable until the native enumeration has finished; without it
			// the garbage collector could collect the delegate while native code still calls it.
			GC.KeepAlive(callback);
			return finder.Result;
		}

		private IntPtr Result
		{
			get
			{
				// An unowned window wins, taking the first in enumeration order; when neither list
				// has an entry the result is IntPtr.Zero.
				if (_handlesWithoutOwner.Any())
					return _handlesWithoutOwner.First();

				if (_handlesWithOwner.Any())
					return _handlesWithOwner.First();

				return IntPtr.Zero;
			}
		}

		/// <summary>
		/// Every branch returns true, so the enumeration goes on through all windows instead of
		/// stopping at the first match.
		/// </summary>
		private bool Callback(IntPtr handle, IntPtr lParam)
		{
			int processId;
			Native.GetWindowThreadProcessId(new HandleRef(this, handle), out processId);

			if (processId != _processID)
				return true;

			if (Native.IsWindowVisible(new HandleRef(this, handle)) == false)
				return true;

			if (Native.GetWindow(new HandleRef(this, handle), Native.GetWindow_Cmd.GW_OWNER) == IntPtr.Zero)
				_handlesWithoutOwner.Add(handle);
			else
				_handlesWithOwner.Add(handle);

			return true;
		}
	}

	public static class ModalityHelper
	{
		public static void MakeSingleWindowModal(Window modal, IntPtr ownerWindowHandle)
		{
			SetModal(modal, ownerWindowHandle);

			var disabler = new WindowDisabler(ownerWindowHandle);
			// Disabling on each activation puts the block back whenever the modal returns to the
			// front; the flag in WindowDisabler turns repeated calls into no-ops.
			modal.Activated += (sender, e) => { disabler.Disable(); };

			modal.Closing += (sender, e) =>
			{
				// The owner is enabled again first, so it can take input when it is brought to the
				// foreground after the modal closes.
				disabler.Enable();
				Native.SetForegroundWindow(ownerWindowHandle);
			};
		}

		public static void SetModal(Window modal, IntPtr ownerWindowHandle)
		{
			// A native owner keeps the wizard above the owner window and minimizes it together
			// with that window; hiding the wizard from the taskbar leaves only the owner's button
			// there.
			new WindowInteropHelper(modal).Owner = ownerWindowHandle;
			modal.ShowInTaskbar = false;
		}
	}

	class WindowDisabler : IDisposable
	{
		private readonly IntPtr _windowHandle;
		private bool _disabled;

		/// <summary>
		/// Disables the window at once and returns the disabler, so that a using block enables the
		/// window again when the block ends.
		/// </summary>
		public static WindowDisabler Disable(IntPtr windowHandle)
		{
			var disabler = new WindowDisabler(windowHandle);
			disabler.Disable();
			return disabler;
		}

		public WindowDisabler(IntPtr windowHandle)
		{
			_windowHandle = windowHandle;
		}

		public void Disable()
		{
			if (_disabled)
				return;

			Native.EnableWindow(_windowHandle, false);
			_disabled = true;
		}

		public void Enable()
		{
			if (!_disabled)
				return;

			Native.EnableWindow(_windowHandle, true);
			_disabled = false;
		}

		/// <summary>
		/// Dispose only enables the window again, so a disabler that never disabled anything does
		/// nothing here.
		/// </summary>
		public void Dispose()
		{
			Enable();
		}
	}
}
