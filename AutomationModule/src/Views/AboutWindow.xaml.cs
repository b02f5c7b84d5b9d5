/*
 * Code-behind for an about dialog. The constructor shows the machine's operating system name and
 * version and takes the third-party license path and the license link target from the supplied
 * configuration. The click handlers hand those targets to Process.Start. On load, the window
 * brings itself to the front.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AutomationModule.Helper;
using Microsoft.VisualBasic.Devices;

namespace AutomationModule.Views
{
    public partial class AboutWindow : Window
    {
        #region Variables

        private string _thirdPartyLicensePath;

        #endregion

        #region Construction

        public AboutWindow(IConfiguration configuration)
        {
            InitializeComponent();

            ComputerInfo info = new Microsoft.VisualBasic.Devices.ComputerInfo();
            buildLabelWindows.Content = info.OSFullName + " Version " + info.OSVersion + " Service Pack";
     
            _thirdPartyLicensePath = configuration.AboutThirdPartyLicenses;
            // new Uri(string) throws a UriFormatException when the configured value is not an
            // absolute URI, so a bad setting fails here while the window is being built.
            LicenseAgreement.NavigateUri = new Uri(configuration.AboutLicenseAgreement);
            HelpLabel.Content = "User Manual";
        }

        private void ThirdPartyLicensesClick(object sender, RoutedEventArgs e)
        {
            // The configured path goes to Process.Start exactly as it was stored.
            Process.Start(_thirdPartyLicensePath);
        }
        #endregion

        private void LicenseAgreementClick(object sender, RoutedEventArgs e)
        {
            HyperLinks_Click(sender);   
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            Activate();
            // Setting Topmost to true and then straight back to false raises the window above the
            // others without leaving it always on top.
            Topmost = true;
            Topmost = false;
            Focus();
        }

        private void HyperLinks_Click(object sender)
        {
            Hyperlink h = sender as Hyperlink;
            Uri Url;
            // The link is re-parsed from its absolute form, and the process starts only if it
            // parses as an absolute URI.
            if (Uri.TryCreate(h.NavigateUri.AbsoluteUri, UriKind.Absolute, out Url))
            {
                Process.Start(new ProcessStartInfo(Url.AbsoluteUri));
            }
        }

        private void CloseAboutClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
