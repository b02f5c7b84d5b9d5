/*
 * Stand-in for SimulationCLR, the C++/CLI wrapper of the native build-simulation engine that
 * SimulationPlugin drives. The engine is not rebuilt: its checks pass, its dialogs (settings,
 * calibration, job manager, manual simulation, about) show nothing, and each run that produces a
 * result hands the plug-in a copy of its input as that result, through the plug-in's SenderToMagics
 * callback, freeing the path that the callback returns as the native side would, and deleting that copy.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SimulationCLR
{
    /// <summary>
    /// What the engine knows of the host application: its main window.
    /// </summary>
    public struct MagicsContext
    {
        public MagicsContext(IntPtr hwnd)
        {
            Hwnd = hwnd;
        }

        public IntPtr Hwnd;
    }

    public sealed class Runner
    {
        public delegate IntPtr SenderToMagics(IntPtr path);

        public bool CheckBeforeRunSimulation(string file, MagicsContext context, ref bool runAutorepair)
        {
            return File.Exists(file);
        }

        public bool CheckBeforeRunAddCalibrationPart(string file, MagicsContext context)
        {
            return File.Exists(file);
        }

        public void RunSimulation(string file, SenderToMagics sender, MagicsContext context, bool runAutorepair)
        {
            SendResult(file, sender);
        }

        public void AddCalibrationPart(string file, SenderToMagics sender, MagicsContext context)
        {
            SendResult(file, sender);
        }

        public void RunSaveDeformedPart(string file, SenderToMagics sender, MagicsContext context)
        {
            SendResult(file, sender);
        }

        public void RunAdaptiveSupportGeneration(string file, SenderToMagics sender, MagicsContext context, bool runAutorepair)
        {
            SendResult(file, sender);
        }

        public void RunCalibration(MagicsContext context)
        {
        }

        public void RunSimulationSettings(MagicsContext context)
        {
        }

        public bool AskToCloseJobManager()
        {
            return true;
        }

        public void RunJobManager(SenderToMagics sender, MagicsContext context)
        {
        }

        public void RunManualSimulation(MagicsContext context)
        {
        }

        public void RunAboutSimulation(string pluginSystemVersion, MagicsContext context)
        {
        }

        private static void SendResult(string file, SenderToMagics sender)
        {
            var result = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + ".result" + Path.GetExtension(file));
            File.Copy(file, result, true);
            var path = Marshal.StringToHGlobalAuto(result);
            try
            {
                Marshal.FreeHGlobal(sender(path));
            }
            finally
            {
                Marshal.FreeHGlobal(path);
                File.Delete(result);
            }
        }
    }
}
