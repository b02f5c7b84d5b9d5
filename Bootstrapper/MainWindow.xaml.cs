using System.Windows;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Bootstrapper
{
    /// <summary>
    /// Main setup window
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            DataContextChanged += MainWindow_DataContextChanged;

            InitializeComponent();
        }

        private void MainWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Provide DataContext
            var viewModel = (ViewModel.MainWindow)e.NewValue;

            // Procees pending events
            Loaded += delegate {
                // Handle error
                viewModel.Director.Application.Error +=
                    _content.HandleError;

                // Handle files in use
                viewModel.Director.Application.ExecuteFilesInUse +=
                    _content.HandleExecuteFilesInUse;

                // Handle restart required question
                viewModel.RebootRequired += () => {
                    var args = new RestartRequiredEventArgs { Restart = true };

                    _content.HandleRestartRequired(null, args);

                    return args.Restart;
                };

                // Prepare content control of the view
                _content.AttachViewModel(this, viewModel);
            };
        }
    }
}
