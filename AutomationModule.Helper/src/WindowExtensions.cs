/*
 * Shows a WPF window marked topmost so it opens in front of other windows.
 */
using System.Windows;

namespace AutomationModule.Helper
{
    public static class WindowExtensions
    {
        public static void ShowAndBringToFront(this Window window)
        {
            window.Topmost = true;
            window.Focus();
            window.Show();
        }
    }
}
