/*
 * Runs each command by writing it into a temporary script, starting a process whose standard input
 * receives one line naming a wrapper script, an output file and an error file, then polling those
 * files until the run ends. ExecuteAsync runs the commands in order and awaits each one before
 * starting the next, so runs never overlap on the one shared Process. Each run names its six files
 * in tempDirectory with a fresh Guid. A run ends when a marker file appears or the error file gets
 * content, and fails after 60 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Nordeno.PluginSystem.Plugin.Helper;
using bs;

namespace AutomationModule.Helper.CommandExecution;

public sealed class CmdExecutor : ICmdExecutor, IDisposable
{
    private readonly IPluginLogger logger;

    private readonly string tempDirectory;

    /// <summary>
    /// One Process with fixed StartInfo is started again for every command, and Dispose releases
    /// it.
    /// </summary>
    private readonly Process process = new Process();

    public CmdExecutor(IConfiguration configuration, IPluginLogger log)
    {
        logger = log;
        tempDirectory = configuration.TempScriptExecution;
        process.StartInfo = new ProcessStartInfo
        {
            FileName = ck.BQ(),
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardInput = true,
            RedirectStandardError = true,
            WorkingDirectory = configuration.WorkingDirectory
        };
    }

    public async IAsyncEnumerable<string> ExecuteAsync(IEnumerable<string> commands)
    {
        foreach (string command in commands)
        {
            // Awaiting here keeps the commands strictly sequential, and a consumer that stops
            // enumerating keeps the remaining commands from running.
            yield return await ExecuteCommandAsync(command);
        }
    }

    private async Task<string> ExecuteCommandAsync(string command)
    {
        Guid id = Guid.NewGuid();
        string scriptPath = Path.Combine(tempDirectory, string.Format(ck.bf(), id));
        string outputPath = Path.Combine(tempDirectory, string.Format(ck.bG(), id));
        string errorPath = Path.Combine(tempDirectory, string.Format(ck.bg(), id));
        string donePath = Path.Combine(tempDirectory, string.Format(ck.bH(), id));
        string doneSourcePath = Path.Combine(tempDirectory, string.Format(ck.bh(), id));
        string wrapperPath = Path.Combine(tempDirectory, string.Format(ck.bI(), id));
        logger.Info(string.Format(ck.bi(), id));
        File.WriteAllText(doneSourcePath, ck.bJ());
        // The script puts a line naming doneSourcePath and donePath after the command, and the
        // wait loop below treats the appearance of donePath as the sign that the command got past
        // that point.
        File.WriteAllText(scriptPath, command + Environment.NewLine + ck.bj() + doneSourcePath + ck.l() + donePath + Environment.NewLine);
        File.WriteAllText(wrapperPath, ck.bK() + scriptPath + ck.bk() + Environment.NewLine);
        process.Start();
        // Disposing the writer closes standard input, so the process gets nothing after this
        // single line.
        using (StreamWriter streamWriter = process.StandardInput)
        {
            if (streamWriter.BaseStream.CanWrite)
            {
                string commandLine = ck.bL() + wrapperPath + ck.bl() + outputPath + ck.bM() + errorPath;
                await streamWriter.WriteLineAsync(commandLine);
            }
        }
        DateTime startTime = DateTime.Now;
        Thread.Sleep(200);
        // Waits while the error file is missing or unreadable, or while donePath is absent and no
        // error text has been written. For example, a command that writes to the error stream and
        // never reaches the final script line ends the wait as soon as that text is readable,
        // without donePath.
        while (IsFileUnavailable(errorPath) || (!File.Exists(donePath) && !HasContent(errorPath)))
        {
            Thread.Sleep(1000);
            if (startTime + TimeSpan.FromSeconds(60.0) < DateTime.Now)
            {
                throw new TimeoutException(ck.bm() + command);
            }
        }
        logger.Info(string.Format(ck.bN(), startTime));
        logger.Info(string.Format(ck.bn(), DateTime.Now - startTime));
        logger.Info(string.Format(ck.bO(), File.Exists(donePath)));
        logger.Info(string.Format(ck.bo(), IsFileUnavailable(errorPath)));
        logger.Info(string.Format(ck.bP(), HasContent(errorPath)));
        Thread.Sleep(500);
        string errorText = File.ReadAllText(errorPath);
        // When nothing was written to the error file, error stays null, result is the output
        // followed by the ck.l() text alone, and the run is logged as info.
        string error = (string.IsNullOrEmpty(errorText) ? null : (Environment.NewLine + ck.bp() + errorText + ck.l() + Environment.NewLine));
        string output = File.ReadAllText(outputPath);
        string result = output + ck.l() + error;
        if (error == null)
        {
            logger.Info(ck.bQ() + command + ck.bq() + output);
        }
        else
        {
            logger.Error(ck.bQ() + command + ck.bR() + error);
        }
        return result;
    }

    private bool HasContent(string path)
    {
        if (!IsFileUnavailable(path))
        {
            return !string.IsNullOrEmpty(File.ReadAllText(path));
        }
        return false;
    }

    /// <summary>
    /// Treats a file as unavailable when it is missing or when reading it throws, such as while
    /// another process still holds it. The text that is read is discarded.
    /// </summary>
    private bool IsFileUnavailable(string path)
    {
        try
        {
            if (!File.Exists(path))
            {
                return true;
            }
            File.ReadAllText(path);
            return false;
        }
        catch (Exception ex)
        {
            logger.Warn(ck.Bq() + ex.Message);
            return true;
        }
    }

    public void Dispose()
    {
        process.Dispose();
    }
}
