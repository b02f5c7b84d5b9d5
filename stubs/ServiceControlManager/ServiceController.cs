/*
 * Stand-in for the Windows service control manager, for the update tool (PluginSystemUpdate). Mono does not
 * implement ServiceController (GetServices throws NotImplementedException), so under Mono this one
 * knows the plug-in system server as the service MatPluginSystem: it is stopped unless the process
 * named by mono-service's lock file (MatPluginSystem.lock in the temporary folder: TMPDIR, else /tmp, as
 * in the README) lives, running once
 * the server takes connections on its port (NORDENO_PLUGINSYSTEM_PORT, default 8730) and starting
 * until then; Start runs it with mono-service from the tool's folder. Elsewhere every member hands on to the system's
 * System.ServiceProcess.ServiceController.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Threading;

namespace PluginSystemUpdate
{
  internal sealed class ServiceController
  {
    private const string ServerName = "MatPluginSystem";
    private const string ServerExecutable = "Nordeno.PluginSystem.Server.WindowsService.exe";

    private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;
    private readonly System.ServiceProcess.ServiceController _system;

    private ServiceController(System.ServiceProcess.ServiceController system)
    {
      _system = system;
    }

    public static ServiceController[] GetServices()
    {
      return IsMono
        ? new[] { new ServiceController(null) }
        : System.ServiceProcess.ServiceController.GetServices().Select(s => new ServiceController(s)).ToArray();
    }

    public static string LockFile
    {
      get { return Path.Combine(Path.GetTempPath(), ServerName + ".lock"); }
    }

    public string ServiceName
    {
      get { return IsMono ? ServerName : _system.ServiceName; }
    }

    public string DisplayName
    {
      get { return IsMono ? "Nordeno Plug-in System" : _system.DisplayName; }
    }

    public ServiceControllerStatus Status
    {
      get
      {
        if (!IsMono)
          return _system.Status;

        int pid;
        if (!File.Exists(LockFile) || !Int32.TryParse(File.ReadAllText(LockFile).Trim(), out pid))
          return ServiceControllerStatus.Stopped;

        try
        {
          if (System.Diagnostics.Process.GetProcessById(pid).HasExited)
            return ServiceControllerStatus.Stopped;
        }
        catch (ArgumentException)
        {
          return ServiceControllerStatus.Stopped;
        }

        int port;
        if (!Int32.TryParse(Environment.GetEnvironmentVariable("NORDENO_PLUGINSYSTEM_PORT"), out port))
          port = 8730;

        try
        {
          using (new TcpClient("127.0.0.1", port))
            return ServiceControllerStatus.Running;
        }
        catch (SocketException)
        {
          return ServiceControllerStatus.StartPending;
        }
      }
    }

    public void Start()
    {
      if (!IsMono)
      {
        _system.Start();
        return;
      }

      var directory = AppDomain.CurrentDomain.BaseDirectory;
      using (var process = System.Diagnostics.Process.Start(new ProcessStartInfo("mono-service", String.Format("-l:{0} -d:{1} {2}", LockFile, directory, ServerExecutable)) { UseShellExecute = false }))
        process.WaitForExit();
    }

    public void Continue()
    {
      if (!IsMono)
      {
        _system.Continue();
        return;
      }

      using (var process = System.Diagnostics.Process.Start(new ProcessStartInfo("kill", "-USR2 " + File.ReadAllText(LockFile).Trim()) { UseShellExecute = false }))
        process.WaitForExit();
    }

    public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
    {
      if (!IsMono)
      {
        _system.WaitForStatus(desiredStatus, timeout);
        return;
      }

      if (!SpinWait.SpinUntil(() => Status == desiredStatus, timeout))
        throw new System.ServiceProcess.TimeoutException("The service did not reach the status " + desiredStatus + ".");
    }
  }
}
