/*
 * Copies the bundle's packages to a folder using the setup engine's Layout action. The constructor
 * subscribes to the engine's events before it closes the splash screen and starts detection, so no
 * completion event is missed. Control flows from Detect through DetectComplete into PlanLayout,
 * then Plan(Layout), then PlanComplete into Apply, and finally ApplyComplete into Completed. A
 * failed status at any step stops the chain. Every engine error is answered with Cancel, and the
 * director's ErrorOccurred also raises Completed.
 */
namespace Bootstrapper
{
    using System;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    
    using Directory = System.IO.Directory;

    /// <summary>
    /// Orchestrates laying out the bundle execution package(s).
    /// </summary>
    internal sealed class LayoutBuilder
    {
        /// <summary>
        /// Burn engine string variable that receives the target folder of the layout.
        /// </summary>
        private const string BurnBundleLayoutDirectoryVariable = "WixBundleLayoutDirectory";

        private readonly Director _director;

        public LayoutBuilder(Director director)
        {
            this._director = director;

            this._director.ErrorOccurred += () => this.Completed();

            this._director.Application.DetectComplete += (sender, e) =>
                {
                    if (WinApi.SUCCEEDED(e.Status))
                        this.PlanLayout();
                };

            this._director.Application.PlanComplete += (sender, e) =>
                {
                    if (WinApi.SUCCEEDED(e.Status))
                        this._director.Application.Engine.Apply(IntPtr.Zero);
                };

            this._director.Application.ApplyComplete += (sender, e) => this.Completed();

            this._director.Application.Error += (sender, e) =>
                {
                    e.Result = Result.Cancel;
                };

            this._director.Application.Engine.CloseSplashScreen();
            this._director.Application.Engine.Detect();
        }

        public event Action Completed;

        /// <summary>
        /// The exit code is taken from the director's status.
        /// </summary>
        public int ExitCode { get { return this._director.Status; } }

        /// <summary>
        /// Returns null when the engine does not yet hold this variable, instead of indexing a
        /// missing entry.
        /// </summary>
        private string LayoutDirectory
        {
            get
            {
                if (!this._director.Application.Engine.StringVariables.Contains(BurnBundleLayoutDirectoryVariable))
                {
                    return null;
                }

                return this._director.Application.Engine.StringVariables[BurnBundleLayoutDirectoryVariable];
            }

            set
            {
                this._director.Application.Engine.StringVariables[BurnBundleLayoutDirectoryVariable] = value;
            }
        }

        /// <summary>
        /// A folder given on the command line is used directly. Otherwise the current directory
        /// becomes the default, and in full display mode the user picks the final folder.
        /// </summary>
        private void PlanLayout()
        {
            if (String.IsNullOrEmpty(this._director.Application.Command.LayoutDirectory))
            {
                // Stored before the dialog is shown, so the browser opens at the current
                // directory.
                this.LayoutDirectory = Directory.GetCurrentDirectory();
                if (this._director.Application.Command.Display == Display.Full)
                {
                    DispatcherHelper.CheckInvokeOnUI(() =>
                    {
                        var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
                        // Rooting the dialog at My Computer lets the user browse every drive.
                        folderBrowserDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;
                        folderBrowserDialog.SelectedPath = this.LayoutDirectory;

                        if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            this.LayoutDirectory = folderBrowserDialog.SelectedPath;
                            this._director.Application.Engine.Plan(LaunchAction.Layout);
                        }
                        else
                        {
                            // Cancelling the dialog records ERROR_INSTALL_USEREXIT on the director
                            // and skips planning.
                            this._director.SetWindowsError(WinApi.ERROR_INSTALL_USEREXIT);
                        }
                    });
                }
                else
                {
                    this._director.Application.Engine.Plan(LaunchAction.Layout);
                }
            }
            else
            {
                this.LayoutDirectory = this._director.Application.Command.LayoutDirectory;
                this._director.Application.Engine.Plan(LaunchAction.Layout);
            }
        }
    }
}
