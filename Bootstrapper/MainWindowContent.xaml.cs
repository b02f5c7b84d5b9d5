/*
 * Hosts the installer's main window content and connects its view model and the setup engine's
 * callbacks to WPF dialogs. AttachViewModel must run first, because it stores the window and view
 * model that every handler reads and wires the exit, closing and closed events. The engine
 * handlers answer errors, files in use and restart prompts by showing dialogs on the UI thread and
 * writing the user's choice back into the event arguments. Closing is vetoed while an installation
 * is proceeding. A confirmed cancel sets the Installation's Canceling flag, and HandleError then
 * answers every later engine error with Cancel.
 */
namespace Bootstrapper
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MainWindowContent.xaml
    /// </summary>
    public partial class MainWindowContent : UserControl
    {
        /// <summary>
        /// Owner of all message boxes and the source of their title. It is null until
        /// AttachViewModel runs, so engine handlers must not fire before then.
        /// </summary>
        private Window _parent;
        /// <summary>
        /// HandleError and HandleClosing both check its Stage to detect a running Installation.
        /// </summary>
        private ViewModel.MainWindowBase _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindowContent"/> class.
        /// </summary>
        public MainWindowContent()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Each call adds another set of handlers to the window and view model, so call it once per
        /// window.
        /// </summary>
        public void AttachViewModel(Window parent, ViewModel.MainWindowBase viewModel)
        {
            this._parent = parent;
            this._viewModel = viewModel;

            viewModel.ExitExecuted += () => parent.Close();
            this.DataContext = viewModel;

            // HandleClosing may veto this close while an installation is running.
            parent.Closing += this.HandleClosing;

            // Post-installation tasks run after the window has closed, and the dispatcher shuts
            // down afterwards, ending the UI thread's message loop. This order lets the tasks
            // finish before the loop stops.
            parent.Closed += (sender, e) =>
                {
                    viewModel.ExecutePostInstallationTasks();
                    this.Dispatcher.InvokeShutdown();
                };
        }

        #region Engine Event Handling
        public void HandleError(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs e)
        {
            // After the user has confirmed a cancel, errors are answered with Cancel and no prompt
            // is shown.
            var installation = this._viewModel.Stage as ViewModel.Installation;
            if (installation != null && installation.Canceling)
            {
                e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Cancel;
                return;
            }

            var errorType = e.ErrorType;
            // Server and proxy authentication failures are answered with TryAgain, without asking
            // the user.
            if (errorType == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorType.HttpServerAuthentication
                || errorType == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorType.HttpProxyAuthentication)
            {
                e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.TryAgain;
                return;
            }

            MessageBoxButton buttons = MessageBoxButton.OK;
            // The low four bits of the hint hold the Win32 MessageBox button set. For example, a
            // hint of 0x14 gives 4, which selects YesNo. Hints that are not listed keep OK.
            switch (e.UIHint & 0xF)
            {
                case 0:
                    buttons = MessageBoxButton.OK;
                    break;

                case 1:
                    buttons = MessageBoxButton.OKCancel;
                    break;

                case 3:
                    buttons = MessageBoxButton.YesNoCancel;
                    break;

                case 4:
                    buttons = MessageBoxButton.YesNo;
                    break;
            }

            var result = MessageBoxResult.None;

            // CheckInvokeOnUI runs the action before it returns, either directly or through a
            // blocking Invoke, so result is already filled in when it is read below.
            DispatcherHelper.CheckInvokeOnUI(() =>
            {
                result = MessageBox.Show(this._parent, e.ErrorMessage, this._parent.Title, buttons, MessageBoxImage.Error);
            });

            // The MessageBoxButton values (OKCancel 1, YesNoCancel 3, YesNo 4) equal the hint
            // codes chosen above. The answer reaches the engine by casting its numeric value;
            // for example, MessageBoxResult.Yes is 6.
            if ((e.UIHint & 0xF) == (int)buttons)
            {
                e.Result = (Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result)result;
            }
        }

        /// <summary>
        /// Shows a modal dialog listing e.Files. e.Result changes only when the dialog returns
        /// true; otherwise it keeps its incoming value.
        /// </summary>
        public void HandleExecuteFilesInUse(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ExecuteFilesInUseEventArgs e)
        {
            DispatcherHelper.CheckInvokeOnUI(() =>
            {
                var viewModel = new ViewModel.ObjectsInUse();
                viewModel.Objects = e.Files;
                viewModel.Title = global::Bootstrapper.Resources.MainWindow.FilesInUseTitle;
                viewModel.Description = global::Bootstrapper.Resources.MainWindow.FilesInUseDescription;

                var filesInUse = new ObjectsInUse(viewModel);
                var dialogResult = filesInUse.ShowDialog();
                
                if (dialogResult == true)
                {
                    e.Result = viewModel.Result;
                }
            });
        }

        /// <summary>
        /// Any answer other than Yes sets e.Restart to false.
        /// </summary>
        public void HandleRestartRequired(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RestartRequiredEventArgs e)
        {
            DispatcherHelper.CheckInvokeOnUI(() =>
            {
                var dialogResult = MessageBox.Show(
                    _parent,
                    global::Bootstrapper.Resources.MainWindow.RestartNecessary,
                    _parent.Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning);
                e.Restart = dialogResult == MessageBoxResult.Yes;
            });
        }
        #endregion

        #region Private identification

        /// <summary>
        /// Called when the parent window wants to close.
        /// </summary>
        /// <param name="sender">The sender of this message.</param>
        /// <param name="e">The <see cref="CancelEventArgs"/> associated to this message.</param>
        protected void HandleClosing(object sender, CancelEventArgs e)
        {
            var installation = this._viewModel.Stage as ViewModel.Installation;
            // The close is guarded only while an Installation stage is proceeding; in any other
            // stage the window closes normally.
            if (installation != null && installation.Proceeding)
            {
                // The question is asked only once. After Canceling is set, later close attempts
                // are vetoed silently until the installation stops proceeding.
                if (!installation.Canceling)
                {
                    var result = MessageBox.Show(
                        this._parent,
                        global::Bootstrapper.Resources.MainWindow.ReallyWantToCancel,
                        this._parent.Title,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Warning);
                    installation.Canceling = (result == MessageBoxResult.Yes);
                    if (installation.Canceling)
                        installation.Description = global::Bootstrapper.Resources.MainWindow.Cancelling;
                }
                // The close is vetoed even after the user confirms, so the window stays open while
                // the installation is still proceeding.
                e.Cancel = true;
            }
        }
        #endregion
    }
}
