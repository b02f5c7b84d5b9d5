/*
 * Hosts the server as a Windows service, creating the configuration and launcher on start and
 * disposing both on stop. System shutdown is routed through Stop. Both steps run on a worker task
 * so the service control manager can be kept waiting.
 */
namespace Nordeno.PluginSystem.Server.WindowsService
{
  using System;
  using System.ServiceProcess;
  using System.Threading.Tasks;

  internal sealed class WindowsService : ServiceBase
  {
    private ServiceConfiguration _serviceConfiguration;
    private ServiceLauncher _launcher;

    public WindowsService()
    {
      ServiceName = ServiceConfiguration.WindowsServiceName;
      EventLog.Log = ServiceConfiguration.EventLogName;

      AutoLog = true;
      CanShutdown = true;
      CanStop = true;
    }

    protected override void OnStart(string[] args)
    {
      try
      {
        RunLongOperation(() =>
                         {
                           _serviceConfiguration = new ServiceConfiguration();
                           _launcher = new ServiceLauncher(_serviceConfiguration);
                           _launcher.Start();
                         });
      }
      catch (Exception e)
      {
        // The caught exception is the AggregateException thrown by Task.Wait, so its HRESULT
        // becomes the exit code before it is rethrown.
        ExitCode = System.Runtime.InteropServices.Marshal.GetHRForException(e);
        throw;
      }
    }

    protected override void OnStop()
    {
      RunLongOperation(() =>
                       {
                         _launcher.Dispose();
                         _launcher = null;

                         _serviceConfiguration.Dispose();
                         _serviceConfiguration = null;
                       });
    }

    protected override void OnShutdown()
    {
      Stop();
    }

    /// <summary>
    /// Polls every five seconds and, while the action is unfinished, asks for another minute so
    /// slow work is not timed out.
    /// </summary>
    private void RunLongOperation(Action action)
    {
      using (var task = Task.Factory.StartNew(action))
        while (!task.Wait(5000))
          RequestAdditionalTime(60000);
    }
  }
}
