using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Linq;
using System.ComponentModel;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Bootstrapper.ViewModel;
using System.Globalization;

namespace Bootstrapper
{
    /// <summary>
    /// The WiX bootstrapper application, entry point.
    /// </summary>
    public class BootstrapperApp : BootstrapperApplication
    {
        private struct PropertyDefinition
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }

        /// <summary>
        /// Entry point that is called by the bootstrapper application to start the setup.
        /// </summary>
        protected override void Run()
        {
            // Initialize dispatcher helper
            DispatcherHelper.Initialize();

            // Assume bootstrapping failure as a default result
            int bootstrappingResult = WinApi.HRESULT_FROM_WIN32(WinApi.ERROR_INSTALL_FAILURE);

            Engine.Log(LogLevel.Verbose, "Running bootstrapper...");

            try
            {
                ParseCommandLineArguments();

                // Load data from the configuration file
                BootstrapperAppData data = BootstrapperAppData.Load();

                // Check the command line
                if (Command.Action == LaunchAction.Help)
                {
                    // Create a help window
                    HelpWindow helpWindow = new HelpWindow();

                    // Create a model
                    var viewModel = new ViewModel.HelpWindow { Title = data.ProductTitle };

                    // Allow to close
                    viewModel.Close = new RelayCommand(delegate { helpWindow.Close(); });

                    // Connect the view with the model
                    helpWindow.DataContext = viewModel;

                    // Show the window
                    helpWindow.ShowDialog();
                }
                else
                {
                    // Create the director
                    var director = new Director(this, data);

                    // Determine whether the program should launch in silent mode
                    if (Command.Action == LaunchAction.Layout)
                    {
                        // Create the UI
                        var builder = new LayoutBuilder(director);

                        // Terminate the dispatcher upon building completed or cancelled
                        builder.Completed += () => DispatcherHelper.UIDispatcher.InvokeShutdown();

                        // Run the dispatcher
                        Dispatcher.Run();

                    }
                    else if (Command.Display == Display.Passive || Command.Display == Display.Full)
                    {
                        Engine.Log(LogLevel.Verbose, "Showing UI...");

                        // Start with optional language selection
                        var cultureInfo = GetStartUpLanguage()
                            ?? Localization.ShowLanguageSelectionDialog(data.ProductTitle);

                        if (cultureInfo != null)
                        {
                            director.ActivateLanguage(cultureInfo);

                            // Create a window
                            var window = new MainWindow();

                            // Create a model
                            var viewModel = new ViewModel.MainWindow(director,
                                new WindowInteropHelper(window).EnsureHandle());

                            // Connect the view with the model
                            window.DataContext = viewModel;

                            // Show the window
                            window.Show();

                            // Call dispatcher
                            Dispatcher.Run();
                        }
                        else
                        {
                            bootstrappingResult = WinApi.HRESULT_FROM_WIN32(WinApi.ERROR_INSTALL_USEREXIT);
                        }
                    }
                    else
                    {
                        // Silent installation
                        var installationCore = new QuietInstallation(director);

                        // Though it is quiet setup, language may be specified by cmdline
                        var cultureInfo = GetStartUpLanguage();

                        if (cultureInfo != null)
                            director.ActivateLanguage(cultureInfo);

                        // Terminate the dispatcher upon building completed or cancelled
                        installationCore.Completed += () => DispatcherHelper.UIDispatcher.InvokeShutdown();

                        // Call dispatcher
                        Dispatcher.Run();
                    }

                    // Get bootstrapping result
                    bootstrappingResult = director.Status;
                }
            }
            catch (Win32Exception exception)
            {
                bootstrappingResult = exception.ErrorCode;
                Engine.Log(LogLevel.Error, exception.ToString());
            }
            catch (System.Exception exception)
            {
                bootstrappingResult = Marshal.GetHRForException(exception);
                Engine.Log(LogLevel.Error, exception.ToString());
            }

            // Stop the setup session
            Engine.Quit(bootstrappingResult);
        }

        /// <summary>
        /// Gets the startup language from the command line.
        /// </summary>
        /// <returns></returns>
        private CultureInfo GetStartUpLanguage()
        {
            // Try to find language first
            var languageLine = Command.GetCommandLineArgs()
                .FirstOrDefault(a => a.StartsWith("/language:", StringComparison.OrdinalIgnoreCase));

            if (!String.IsNullOrEmpty(languageLine))
            {
                // Try to create specific culture
                try
                {
                    // Get the language part
                    var culture = languageLine.Substring("/language:".Length);

                    // Create the culture
                    return CultureInfo.CreateSpecificCulture(culture);
                }
                catch (CultureNotFoundException)
                {
                    // We don't care. Ignore this argument
                }
            }

            return null;
        }

        /// <summary>
        /// Tries to find and parse property definition on form "Name=Value"
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        private static bool TryParsePropertyDefinition(string text, out PropertyDefinition property)
        {
            int equalSignPosition = text.IndexOf('=');

            if (equalSignPosition < 0)
            {
                // no valid property definition exists
                property = new PropertyDefinition();
                return false;
            }

            property = new PropertyDefinition()
            {
                Name = text.Substring(0, equalSignPosition),
                Value = text.Substring(equalSignPosition + 1)
            };

            return true;
        }

        private void ParseCommandLineArguments()
        {
            PropertyDefinition parsedValue;

            foreach (var commandLineArgument in Command.GetCommandLineArgs())
            {
                if (TryParsePropertyDefinition(commandLineArgument, out parsedValue))
                {
                    // Set new value of a variable
                    Engine.StringVariables[parsedValue.Name] = parsedValue.Value;
                }
            }
        }
    }
}
