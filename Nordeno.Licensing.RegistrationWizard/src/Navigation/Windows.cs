/*
 * Tracks the wizard's top-level windows and shows one at a time, optionally modal to an outside
 * parent window whose handle or process comes from configuration. Open hides the current windows
 * and places the new one centered where the last visible window or the parent was, clipped to the
 * nearest screen's working area. It then closes the old windows. Positions are converted between
 * WPF units and native pixels using the DPI of the visible window or the parent. A window closing
 * outside Open, or ExitApplication, fires ExitingApplication once and disposes the parent's
 * disabler.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using WindowsApplication = System.Windows.Application;
using System.Windows.Forms;
using Nordeno.Licensing.RegistrationWizard.InformationPage;
using Nordeno.Licensing.RegistrationWizard.Modal;
using Nordeno.Licensing.RegistrationWizard.Navigation;
using Application = System.Windows.Application;
using Nordeno.Licensing.RegistrationWizard.Licensing;

namespace Nordeno.Licensing.RegistrationWizard.Navigation
{
	/// <summary>
	/// Keep track of all visible panels.
	/// </summary>
	class Windows : IWindows, IDisposable
	{
		private readonly List<IWindow> _windows = new List<IWindow>();
		private readonly Context _context;
		/// <summary>
		/// Set during Open so that the windows it closes, whose OnClosed calls NotifyWindowClosing,
		/// don't trigger the exit notification.
		/// </summary>
		private bool _isOpeningWindow;
		private bool _notifiedAboutExitApplication;
        private IntPtr? _parentWindowHandle;
        /// <summary>
        /// Center in native pixels where the next window is placed; null lets WPF center the window
        /// on its owner.
        /// </summary>
        private PointF? _lastKnownCenter;
        private WindowDisabler _parentWindowDisabler;
        private event Action _exitingApplication;

		public Windows(Context context)
		{
			_context = context;

            // The configured value is first tried as a window handle; if it isn't a live window,
            // it is passed as an int to MainWindowFinder.Find. The parent is disabled, and the
            // center of its rect seeds the first window's position, e.g. left 100 and right 900
            // give x 500.
            var processID = _context.Configuration.Application.WindowHandle;
            if (processID != null)
            {
                var handle = (IntPtr)processID.Value;
                if (!Native.IsWindow(handle))
                    handle = MainWindowFinder.Find((int)processID.Value);

                if (handle != IntPtr.Zero)
                {
                    _parentWindowHandle = handle;
                    _parentWindowDisabler = new WindowDisabler(handle);
                    _parentWindowDisabler.Disable();

                    Native.RECT r = new Native.RECT();
                    if (Native.GetWindowRect(handle, ref r))
                    {
                        _lastKnownCenter = new PointF((r.Left + r.Right) * 0.5f, (r.Top + r.Bottom) * 0.5f);
                    }
                }
            }
		}

		public event Action ExitingApplication { add { _exitingApplication += value; } remove { _exitingApplication -= value; } }

        public void Dispose()
        {
            // Clearing the subscribers means a later exit notification invokes nothing.
            _exitingApplication = null;
        }

		public void ExitApplication()
		{
			Nordeno.UI.MVVM.Delay.Run(_context.ViewDispatcher, () =>
			{
				// Listeners are notified before the context is disposed, and shutdown is
				// dispatched last onto the view dispatcher.
				NotifyWindowClosing();

				_context.Dispose();

				_context.ViewDispatcher.Dispatch(() =>
				{
					WindowsApplication.Current.Shutdown();
				});
			},
			() =>
			{
				_context.CanExitApplication = false;
				_context.IsExitingApplication = true;
			},
			() => { });
		}

		public void OpenMain()
		{
			OpenMain(false);
		}

		public void OpenMain(bool showInformationPage)
		{
			Open(new MainWindow(_context, showInformationPage));
		}

        public void OpenMaximumUsersReached(BasicModuleInformation[] mainModules)
        {
            Open(new Startup.MaximumUsersReachedWindow(_context, mainModules));
        }

		public void OpenMissingLicense(BasicModuleInformation[] mainModules)
		{
            Open(new Startup.MissingLicenseWindow(_context, mainModules));
        }

		public void OpenRenewal()
		{
			Open(new Startup.RenewalWindow(_context));
		}

		public void OpenTamperingDetected()
		{
			Open(new Tampering.DateManipulationDetectedWindow(_context));
		}

		public void OpenTamperingReset()
		{
			Open(new Tampering.TamperingWindow(_context));
		}

		public void NotifyWindowClosing()
		{
			if (_isOpeningWindow)
				return;

			NotifyApplicationExiting();
		}






		private void Open<T>(T window) where T : Window, IWindow
		{
			_isOpeningWindow = true;

			// DPI and center must be read before the old windows are hidden, since both come from
			// the first visible window.
			var parentDPI = FindDpi();

			_lastKnownCenter = FindCenter(parentDPI);

			// The snapshot excludes the new window, so only previously opened windows are hidden
			// here and closed below.
			var windows = _windows.ToArray();
			foreach (var w in windows)
				w.Hide();

            if (_parentWindowHandle != null)
            {
                ModalityHelper.SetModal(window, _parentWindowHandle.Value);
            }

			_windows.Add(window);

			SetWindowLocation(window, parentDPI);

			window.Show();

            // Only old windows still hidden after the new one shows are closed; _isOpeningWindow
            // keeps their OnClosed from signalling exit.
            foreach (var w in windows.Where(w => !w.IsVisible))
                w.Close();                                                       

			_isOpeningWindow = false;
		}

		private void NotifyApplicationExiting()
		{
			if (_notifiedAboutExitApplication)
				return;

			Console.WriteLine("Exiting application");

			_exitingApplication?.Invoke();

			_parentWindowDisabler?.Dispose();

			_notifiedAboutExitApplication = true;
		}

		private PointF? FindCenter(double dpi)
		{
			var window = _windows.FirstOrDefault(w => w.IsVisible) as Window;
			if (window == null)
				return _lastKnownCenter;

			var tuple = GetWindowDimensions(window, dpi);
			var x = tuple.X;
			var y = tuple.Y;
			var w = tuple.Width;
			var h = tuple.Height;

			// Center in native pixels, e.g. Left 100 and Width 400 at 144 DPI give 150 + 300 =
			// 450.
			return new PointF((float)(x + 0.5 * w), (float)(y + 0.5 * h));
		}

		private void SetWindowLocation(Window window, double dpi)
		{
			if (_lastKnownCenter == null)
			{
				window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				return;
			}

			// ClipToScreen returns the clipped top-left corner, which is converted back to WPF
			// units: 150 native pixels at 144 DPI becomes 100.
			var center = ClipToScreen(window, _lastKnownCenter.Value, dpi);

			window.WindowStartupLocation = WindowStartupLocation.Manual;
			window.Left = scaleFromNative(center.X);
			window.Top = scaleFromNative(center.Y);

			double scaleFromNative(double pixel)
			{
				return pixel * 96.0 / dpi;
			}
		}

		private double FindDpi()
		{
			var window = _windows.FirstOrDefault(w => w.IsVisible) as Window;
			if (window == null)
			{
				// With no visible window the parent's DPI is used, and otherwise the 96 DPI
				// baseline.
				if (_parentWindowHandle != null)
					return FindDpi(_parentWindowHandle.Value);

				return 96;
			}

			var handle = new WindowInteropHelper(window).Handle;

			return FindDpi(handle);
		}

		private double FindDpi(IntPtr handle)
		{
			var dc = Native.GetDC(handle);
			if (dc == IntPtr.Zero)
				return 96;

			var dpi = Native.GetDeviceCaps(dc, Native.DeviceCap.LOGPIXELSX);
			Native.ReleaseDC(handle, dc);

			// A zero reading falls back to 96, which keeps the unit conversions from dividing by
			// zero.
			if (dpi == 0)
				return 96;

			return dpi;
		}

		private const uint _defaultDPI = 96u;

		private (double X, double Y, double Width, double Height) GetWindowDimensions(Window window, double dpi)
		{
			return (scaleToNative(window.Left), scaleToNative(window.Top), scaleToNative(window.Width), scaleToNative(window.Height));

			double scaleToNative(double pixel)
			{
				return pixel * dpi / 96.0;
			}
		}

		private (double X, double Y) ClipToScreen(Window window, PointF center, double dpi)
		{
			var screen = FindClosestScreen(new System.Drawing.Point((int)center.X, (int)center.Y));
			var tuple = GetWindowDimensions(window, dpi);
			var w = tuple.Width;
			var h = tuple.Height;

			var x = center.X - 0.5 * w;
			var y = center.Y - 0.5 * h;

			if (screen == null)
				return (x, y);

			var screenRect = screen.WorkingArea;

			// Each axis is handled the same way. A window wider than the working area is centered
			// so both edges overflow equally; otherwise it is shifted inside. E.g. for an area of
			// 0 to 1920, a width of 800 and a center of 1800, x is 1400 and the window reaches
			// 2200, so x becomes 1120.
			if (w > screenRect.Width)
			{
				x = screenRect.X + 0.5 * (screenRect.Width - w);
			}
			else if (x < screenRect.X)
			{
				x = screenRect.X;
			}
			else if (x + w > screenRect.X + screenRect.Width)
			{
				x = screenRect.X + screenRect.Width - w;
			}

			if (h > screenRect.Height)
			{
				y = screenRect.Y + 0.5 * (screenRect.Height - h);
			}
			else if (y < screenRect.Y)
			{
				y = screenRect.Y;
			}
			else if (y + h > screenRect.Y + screenRect.Height)
			{
				y = screenRect.Y + screenRect.Height - h;
			}

			return (x, y);
		}

		private Screen FindClosestScreen(System.Drawing.Point p)
		{
			Func<Rectangle, double> determineDistance = bounds =>
			{
				// Distance from the point to the rectangle, zero on an axis where the point lies
				// within it; e.g. bounds X 0, width 1920 and p.X 2000 give 80.
				double w = Math.Max(0, Math.Max(bounds.X - p.X, p.X - bounds.X - bounds.Width));
				double h = Math.Max(0, Math.Max(bounds.Y - p.Y, p.Y - bounds.Y - bounds.Height));

				return Math.Sqrt(w * w + h * h);
			};

			// A screen containing the point wins outright. Otherwise the nearest screen is chosen,
			// or null if there are no screens.
			var insideScreen = Screen.AllScreens.FirstOrDefault(s => s.Bounds.Contains(p));
			if (insideScreen != null)
				return insideScreen;

			return Screen.AllScreens.OrderBy(s => determineDistance(s.Bounds)).FirstOrDefault();
		}
	}
}
