/*
 * Drives each plugin action through a SimulationCLR Runner, one new Runner per call. Most actions
 * follow the same path. They build a MagicsContext from the host's owner window handle and fill it
 * from the process context. They create a hidden window owned by that handle and call the matching
 * Runner method. File-based actions first copy the input file to a randomly named .MatAMX temp
 * file, check it, run on the copy, then delete it. Results flow back through ResultLoader, a
 * delegate bound once to SendToMagicsImpl, which commits each returned path through the process
 * context.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Nordeno.PluginSystem.Plugin;
using SimulationCLR;
using SimulationPlugin.Utilities;
using Window = System.Windows.Window;

namespace SimulationPlugin.Processors
{
    public class PluginApplication
    {
        /// <summary>
        /// A null context is rejected here because every action reads the owner handle and the
        /// input path from it.
        /// </summary>
        public PluginApplication(IProcessContext processContext)
        {
            if (processContext == null)
                throw new ArgumentNullException("processContext");

            ProcessContext = processContext;
            // Binding the delegate once means every Runner call from this instance receives the
            // same SendToMagicsImpl delegate object.
            ResultLoader = SendToMagicsImpl;
        }

        /// <summary>
        /// Shows the window with zero size, no border, no taskbar entry and a fully transparent
        /// background, so nothing visible appears. Of the values read above, only showActivated is
        /// written back.
        /// </summary>
        public static void InitializeWindow(Window window)
        {
            double currentWidth = window.Width;
            double currentHeight = window.Height;
            WindowStyle windowsStyle = window.WindowStyle;
            bool showInTaskbar = window.ShowInTaskbar;
            bool showActivated = window.ShowActivated;

            window.Width = 0;
            window.Height = 0;
            window.WindowStyle = WindowStyle.None;
            window.ShowInTaskbar = false;
            window.ShowActivated = false;
            window.Width = 0;
            window.Height = 0;
            window.WindowStyle = WindowStyle.None;
            window.ShowInTaskbar = false;
            window.ShowActivated = showActivated;
            // WPF requires WindowStyle.None whenever AllowsTransparency is true, and it must be
            // set before Show. That is why the style is set first and Show comes last.
            window.AllowsTransparency = true;
            // A white brush at opacity 0 paints nothing, so the window is completely see-through.
            window.Background = new SolidColorBrush(Colors.White) { Opacity = 0 };
            window.Show();
        }

        /// <summary>
        /// Runs the simulation on a temporary copy of the input rather than on the input itself.
        /// The copy is deleted when the pre-check rejects the run. A finally block also deletes it
        /// after the run, whether the run returns or throws.
        /// </summary>
        public void RunSimulation()
        {
            Runner runner = new Runner();
            // GetRandomFileName returns a short random name with an extension, so the result looks
            // like "<temp>\abcd1234.xyz.MatAMX".
            string tmp_file_name = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".MatAMX");
            // Item1 of the in/out pair is the source path. File.Copy without overwrite throws if
            // the temp name already exists.
            File.Copy(OperationContext.GetInOut(ProcessContext).Item1, tmp_file_name);
            MagicsContext magicsContext = new MagicsContext(OperationContext.GetOwnerWindowHandle(ProcessContext));
            // The context is filled in place from the process context, hence the ref.
            DataBaseUtil.FillMagicsContent(ProcessContext, ref magicsContext);
            
            
            CustomWindow window = new CustomWindow();
            InitializeWindow(window);
            // WindowInteropHelper lets a raw Win32 handle act as owner of a WPF window, which
            // Window.Owner cannot accept directly.
            WindowInteropHelper owner = new WindowInteropHelper(window) { Owner = magicsContext.Hwnd };

            bool runAutorepair = false;
            // The check may set runAutorepair through ref, and the chosen value is forwarded to
            // the run. A false result ends the action without running anything.
            if (!runner.CheckBeforeRunSimulation(tmp_file_name, magicsContext, ref runAutorepair))
            {
                File.Delete(tmp_file_name);
                return;
            }

            try
            {
                runner.RunSimulation(tmp_file_name, ResultLoader, magicsContext, runAutorepair);
            }
            finally
            {
                File.Delete(tmp_file_name);
            }
        }
        /// <summary>
        /// Follows the same temp-copy and check pattern as RunSimulation, but uses the
        /// calibration-part check, which takes no autorepair flag. The hidden window is created
        /// here before the copy rather than after it.
        /// </summary>
        public void AddCalibrationPart()
        {
            IntPtr ownerHandle = OperationContext.GetOwnerWindowHandle(ProcessContext);
            CustomWindow window = new CustomWindow();
            InitializeWindow(window);
            WindowInteropHelper owner = new WindowInteropHelper(window) { Owner = ownerHandle };

            Runner runner = new Runner();
            string tmp_file_name = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".MatAMX");
            File.Copy(OperationContext.GetInOut(ProcessContext).Item1, tmp_file_name);
            MagicsContext magicsContext = new MagicsContext(OperationContext.GetOwnerWindowHandle(ProcessContext));
            DataBaseUtil.FillMagicsContent(ProcessContext, ref magicsContext);

            if(!runner.CheckBeforeRunAddCalibrationPart(tmp_file_name, magicsContext))
            {
                File.Delete(tmp_file_name);
                return;
            }
            try
            {
                runner.AddCalibrationPart(tmp_file_name, ResultLoader, magicsContext);
            }
            finally
            {
                File.Delete(tmp_file_name);
            }
        }
        /// <summary>
        /// Needs no input file, so no temp copy is made. Only the filled context goes to the
        /// Runner.
        /// </summary>
        public void RunCalibration()
        {
             Runner runner = new Runner();
            IntPtr ownerHandle = OperationContext.GetOwnerWindowHandle(ProcessContext);
            CustomWindow window = new CustomWindow();
            InitializeWindow(window);
            WindowInteropHelper owner = new WindowInteropHelper(window) { Owner = ownerHandle };
            MagicsContext magicsContext = new MagicsContext(OperationContext.GetOwnerWindowHandle(ProcessContext));
            DataBaseUtil.FillMagicsContent(ProcessContext, ref magicsContext);

            runner.RunCalibration(magicsContext);
        }
        /// <summary>
        /// Like RunCalibration, this works only on the filled context, with no file copy and no
        /// result callback.
        /// </summary>
        public void RunSimulationSettings()
        {
            Runner runner = new Runner();
            IntPtr ownerHandle = OperationContext.GetOwnerWindowHandle(ProcessContext);
            CustomWindow window = new CustomWindow();
            InitializeWindow(window);
            WindowInteropHelper owner = new WindowInteropHelper(window) { Owner = ownerHandle };
            MagicsContext magicsContext = new MagicsContext(OperationContext.GetOwnerWindowHandle(ProcessContext));
            DataBaseUtil.FillMagicsContent(ProcessContext, ref magicsContext);

            runner.RunSimulationSettings(magicsContext);
        }
        /// <summary>
        /// Static, so it can be called without a process context. It returns the Runner's answer
        /// unchanged.
        /// </summary>
        public static bool AskJobManagerToClose()
        {
            Runner runner = new Runner();
            return runner.AskToCloseJobManager();
        }
        /// <summary>
        /// Works without an input file but still passes ResultLoader, so results the job manager
        /// produces can be committed through SendToMagicsImpl.
        /// </summary>
        public void RunJobManager()
        {
            Runner runner = new Runner();
            MagicsContext magicsContext = new MagicsContext(OperationContext.GetOwnerWindowHandle(ProcessContext));
            DataBaseUtil.FillMagicsContent(ProcessContext, ref magicsContext);

            CustomWindow window = new CustomWindow();
            InitializeWindow(window);
            WindowInteropHelper owner = new WindowInteropHelper(window) { Owner = magicsContext.Hwnd };
            runner.RunJobManager(ResultLoader, magicsContext);
        }
        /// <summary>
        /// Unlike RunSimulation, this has no check step. The temp copy is still removed in finally
        /// after the Runner returns or throws.
        /// </summary>
        public void RunSaveDeformedPart()
        {
            Runner runner = new Runner();
            string tmp_file_name = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".MatAMX");
            File.Copy(OperationContext.GetInOut(ProcessContext).Item1, tmp_file_name);
            MagicsContext magicsContext = new MagicsContext(OperationContext.GetOwnerWindowHandle(ProcessContext));
            DataBaseUtil.FillMagicsContent(ProcessContext, ref magicsContext);

            CustomWindow window = new CustomWindow();
            InitializeWindow(window);
            WindowInteropHelper owner = new WindowInteropHelper(window) { Owner = magicsContext.Hwnd };

            try
            {
                runner.RunSaveDeformedPart(tmp_file_name, ResultLoader, magicsContext);
            }
            finally
            {
                File.Delete(tmp_file_name);
            }
        }
        public void RunManualSimulation()
        {
             Runner runner = new Runner();
            MagicsContext magicsContext = new MagicsContext(OperationContext.GetOwnerWindowHandle(ProcessContext));
            DataBaseUtil.FillMagicsContent(ProcessContext, ref magicsContext);
            CustomWindow window = new CustomWindow();
            InitializeWindow(window);
            WindowInteropHelper owner = new WindowInteropHelper(window) { Owner = magicsContext.Hwnd };
            runner.RunManualSimulation(magicsContext);
        }
        /// <summary>
        /// The version string is passed through to the Runner unchanged.
        /// </summary>
        public void RunAboutSimulation(string i_plugin_system_version)
        {
             Runner runner = new Runner();
            MagicsContext magicsContext = new MagicsContext(OperationContext.GetOwnerWindowHandle(ProcessContext));
            DataBaseUtil.FillMagicsContent(ProcessContext, ref magicsContext);
            CustomWindow window = new CustomWindow();
            InitializeWindow(window);
            WindowInteropHelper owner = new WindowInteropHelper(window) { Owner = magicsContext.Hwnd };
            runner.RunAboutSimulation(i_plugin_system_version, magicsContext);
        }
        /// <summary>
        /// Reuses the simulation check and its autorepair flag before generating supports on the
        /// temp copy.
        /// </summary>
        public void RunAdaptiveSupportGeneration()
        {
            Runner runner = new Runner();
            string tmp_file_name = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".MatAMX");
            File.Copy(OperationContext.GetInOut(ProcessContext).Item1, tmp_file_name);
            MagicsContext magicsContext = new MagicsContext(OperationContext.GetOwnerWindowHandle(ProcessContext));
            DataBaseUtil.FillMagicsContent(ProcessContext, ref magicsContext);
            

            CustomWindow window = new CustomWindow();
            InitializeWindow(window);
            WindowInteropHelper owner = new WindowInteropHelper(window) { Owner = magicsContext.Hwnd };

            bool runAutorepair = false;
            if (!runner.CheckBeforeRunSimulation(tmp_file_name, magicsContext, ref runAutorepair))
            {
                File.Delete(tmp_file_name);
                return;
            }

            runner.RunAdaptiveSupportGeneration(tmp_file_name, ResultLoader, magicsContext, runAutorepair);
            File.Delete(tmp_file_name);
        }

        //Result Loader
        private IntPtr SendToMagicsImpl(IntPtr i_path)
        {
            // The Runner hands over a native string pointer. On Windows, PtrToStringAuto reads it
            // as Unicode.
            var uni_path = Marshal.PtrToStringAuto(i_path);
            // The committed file's path, as reported by the process context, is what gets returned
            // to the Runner.
            var path = DataBaseUtil.CommitChangeToMagics(ProcessContext, uni_path);
            // Returns a newly allocated unmanaged Unicode copy. This method never frees it, so
            // releasing the memory is left to the receiver of the pointer.
            return Marshal.StringToHGlobalUni(path);
        }

        //Attributes
        private readonly IProcessContext ProcessContext;
        private readonly SimulationCLR.Runner.SenderToMagics ResultLoader;
    }
}
