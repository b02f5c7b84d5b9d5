/*
 * Code-behind for the window where a script is picked and run. Hovering over a script row tints
 * its name blue and shows the row's last button; leaving restores white text and hides the button
 * again. The load handler logs, brings the window to the front and focuses it. Closing initializes
 * the plugin file management and runs the registered closing decorators against the \Input path in
 * registration order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AutomationModule.Helper.Decorators;
using Nordeno.PluginSystem.Plugin;
using Nordeno.PluginSystem.Plugin.Helper;
using Nordeno.PluginSystem.Plugin.Helper.PluginApiCalls;

namespace AutomationModule.Views.NewViews
{
    public partial class SelectAndExecuteScript
    {
        public void DecorateClosing(params IClosingDecorator[] closingDecorators)
        {
            // Appends, so registering the same decorator repeatedly makes it run more than once.
            _closingDecorators.AddRange(closingDecorators);
        }

        private readonly IPluginFileManagement _automationModuleFileManagement;
        private readonly IPluginLogger _log;
        private readonly List<IClosingDecorator> _closingDecorators = new List<IClosingDecorator>(); 
        private readonly Lazy<IProcessContext> _lazyProcessContext;

        public SelectAndExecuteScript(IPluginLogger log, IPluginFileManagement automationModuleFileManagement, Lazy<IProcessContext> lazyProcessContext)
        {
            _log = log;
            _automationModuleFileManagement = automationModuleFileManagement;
            _lazyProcessContext = lazyProcessContext;
            InitializeComponent();
        }

        private void SelectAndExecuteScript_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The sender must be a StackPanel whose first child is a Grid with a TextBlock at
            // index 1, and whose last child is a StackPanel ending in a Button; any other layout
            // makes the casts or indexing throw.
            var scriptSp = sender as StackPanel;
            ((TextBlock)((Grid)scriptSp.Children[0]).Children[1]).Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0A74FF"));
            // Opacity spans 0 to 1, so the 100 set below renders the button fully opaque.
            var buttonSp = (StackPanel)scriptSp.Children[scriptSp.Children.Count - 1];
            ((Button)buttonSp.Children[buttonSp.Children.Count - 1]).Opacity = 100;
        }

        private void SelectAndExecuteScript_OnMouseLeave(object sender, MouseEventArgs e)
        {
            var scriptSp = sender as StackPanel;
            ((TextBlock)((Grid)scriptSp.Children[0]).Children[1]).Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("White"));
            // Opacity 0 below hides the button but keeps its place in the layout.
            var buttonSp = (StackPanel)scriptSp.Children[scriptSp.Children.Count - 1];
            ((Button)buttonSp.Children[buttonSp.Children.Count - 1]).Opacity = 0;
        }

        private void SelectAndExecuteScript_OnLoaded(object sender, RoutedEventArgs e)
        {
            _log.Info("----------- The SelectAndExecuteScript dialog was opened! -----------");
            Activate(); // This 3 lines of statement is for loading the popped window to the top of other window
            Topmost = true;
            Topmost = false;
            Focus();
            _log.Info("----------- The all processes for the SelectAndExecuteScript dialog were done and the dialog was successfully popped! -----------");
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            _automationModuleFileManagement.Initialize(_lazyProcessContext);
            foreach (var closingDecorator in _closingDecorators)
            {
                closingDecorator.ExecuteOperation(_automationModuleFileManagement, @"\Input");
            }
        }
    }
}
