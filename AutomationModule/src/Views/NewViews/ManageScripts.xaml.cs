/*
 * Code-behind for the script management window. On load it logs the opening and brings the window
 * to the front. On close it initializes the plugin file management with the lazily built process
 * context, then hands it, with the input path, to each closing decorator registered through
 * DecorateClosing. Decorators must therefore be registered before the window closes to take
 * effect.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using AutomationModule.Helper.Decorators;
using Nordeno.PluginSystem.Plugin;
using Nordeno.PluginSystem.Plugin.Helper;
using Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls;

namespace AutomationModule.Views.NewViews
{
    public partial class ManageScripts
    {
        private readonly Lazy<IProcessContext> _lazyProcessContext;
        private readonly IPluginLogger _log;
        private readonly IPluginFileManagement _automationModuleFileManagement;
        private readonly List<IClosingDecorator> _closingDecorators = new List<IClosingDecorator>();

        public ManageScripts(IPluginFileManagement automationModuleFileManagement, Lazy<IProcessContext> lazyProcessContext, IPluginLogger log)
        {
            _log = log;
            _automationModuleFileManagement = automationModuleFileManagement;
            _lazyProcessContext = lazyProcessContext;
            InitializeComponent();
        }

        private void ManageScripts_OnLoaded(object sender, RoutedEventArgs e)
        {
            _log.Info("----------- The ManageScripts dialog was opened! -----------");
            Activate(); // This 3 lines of statement is for loading the popped window to the top of other window
            Topmost = true;
            Topmost = false;
            Focus();
        }

        private void ManageScripts_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Only Key.Cancel closes the window here; other keys fall through unhandled.
            if (e.Key == Key.Cancel)
            {
                Close();
            }
        }

        public void DecorateClosing(params IClosingDecorator[] closingDecorators)
        {
            // Each call appends, so a decorator passed twice runs twice at closing.
            _closingDecorators.AddRange(closingDecorators);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Initialized first so every decorator below receives file management that is already
            // set up; the Lazy is passed as is, so whether and when the context gets built is up
            // to Initialize.
            _automationModuleFileManagement.Initialize(_lazyProcessContext);
            foreach (var closingDecorator in _closingDecorators)
            {
                closingDecorator.ExecuteOperation(_automationModuleFileManagement, Constants.InputPath);
            }
        }
    }
}
