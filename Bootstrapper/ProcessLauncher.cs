/*
 * Starts an executable directly rather than through the shell, with its own folder as the working
 * directory, and can hide it or wait for it.
 */
namespace Bootstrapper
{
    using System.Diagnostics;
    using System.IO;

    internal static class ProcessLauncher
    {
        public static int LaunchProcess(string path, string arguments, ProcessLaunchOptions options)
        {
            // When the path has no directory part, an empty working directory is passed, so the
            // process runs in the current directory.
            var process = Process.Start(new ProcessStartInfo
            {
                FileName = path,
                WorkingDirectory = Path.GetDirectoryName(path) ?? string.Empty,
                Arguments = arguments ?? string.Empty,
                UseShellExecute = false,
                CreateNoWindow = options.HasFlag(ProcessLaunchOptions.Hidden),
                ErrorDialog = !options.HasFlag(ProcessLaunchOptions.Hidden),
            });

            // Without Wait, 0 is returned as soon as the process starts, whatever its later exit
            // code.
            if (options.HasFlag(ProcessLaunchOptions.Wait))
            {
                process.WaitForExit();
                return process.ExitCode;
            }

            return 0;
        }
    }
}
