/*
 * Command-line tool that adds or removes a plug-in through the plug-in system's setup assembly,
 * which it loads and calls by reflection once the Windows service is running. Main reads a
 * command, its argument and a log path, and opens the log for appending. It then passes the writer
 * to AddPlugin or RemovePlugin. Each of those calls VerifyServiceRun, creates the configurator,
 * invokes the named method and then Dispose, and turns any failure into exit code 1. The exit code
 * is 0 on success, and also when the service is not installed, since then nothing is attempted.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;

namespace PluginSystemUpdate
{
  class Program
  {
    static object CreateSetupConfigurator()
    {
      // LoadWithPartialName returns null when no matching assembly is found, and CreateInstance
      // returns null for an unknown type. Either way the caller's next reflection call throws, and
      // its catch turns that into exit code 1.
      var assembly = System.Reflection.Assembly.LoadWithPartialName("Nordeno.PluginSystem.Setup");
      return assembly.CreateInstance("Nordeno.PluginSystem.Setup.ServerConfigurator");
    }
    static bool VerifyServiceRun()
    {
      // The service matches by either its service name or its display name. If none matches, false
      // is returned and the caller does nothing while still reporting success.
      var service = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "MatPluginSystem" || s.DisplayName == "Nordeno Plug-in System");

      if (service == null)
        return false;

      // Only Stopped and Paused are acted on; a running or pending state returns true at once,
      // without waiting. WaitForStatus throws System.ServiceProcess.TimeoutException if Running
      // isn't reached within 10 seconds, and that lands in the caller's catch.
      switch (service.Status)
      {
        case ServiceControllerStatus.Stopped:
          service.Start();
          service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
          break;
        case ServiceControllerStatus.Paused:
          service.Continue();
          service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
          break;
        default:
          break;
      }
      return true;
    }
    /// <summary>
    /// log_writer is null when the log could not be opened, so each write is guarded.
    /// </summary>
    static Int32 AddPlugin(string xml_path, ref StreamWriter log_writer)
    {
      object setup_configurator = null;
      Int32 returnVal = 0;
      try
      {

        if (VerifyServiceRun())
        {
          setup_configurator = CreateSetupConfigurator();

          var addPluginMethod = setup_configurator.GetType().GetMethod("AddPlugin");
          // The result is logged through ToString, so a null result throws into the catch below.
          var guid = addPluginMethod.Invoke(setup_configurator, new object[] { xml_path });
          if (log_writer != null)
            log_writer.WriteLine("Plugin added " + guid.ToString());
        }
      }
      catch (Exception ex)
      {
        // Invoke wraps the called method's own exception in a TargetInvocationException, whose
        // Message is generic; InnerException carries the real error, so both are logged.
        returnVal = 1;
        if (log_writer != null)
          log_writer.WriteLine("Error during performing AddPlugin: " + ex.Message + ", detailed: " + ex.InnerException?.ToString());
      }
      // Dispose runs whether or not the call succeeded, but only if the configurator was created.
      // A Dispose failure makes the result 1 even when the plug-in was added.
      if (setup_configurator != null)
      {
        try
        {
          setup_configurator.GetType().GetMethod("Dispose").Invoke(setup_configurator, null);
        }
        catch (Exception ex)
        {
          if (log_writer != null)
            log_writer.WriteLine("Error during performing AddPlugin on Dispose: " + ex.Message + ", detailed: " + ex.InnerException?.ToString());
          returnVal = 1;
        }
      }

      return returnVal;
    }
    static Int32 RemovePlugin(Guid plugin_guid, ref StreamWriter log_writer)
    {
      object setup_configurator = null;
      Int32 returnVal = 0;
      try
      {

        if (VerifyServiceRun())
        {
          setup_configurator = CreateSetupConfigurator();

          var removePluginMethod = setup_configurator.GetType().GetMethod("RemovePlugin");
          removePluginMethod.Invoke(setup_configurator, new object[] { plugin_guid });
          if (log_writer != null)
            log_writer.WriteLine("Plugin removed " + plugin_guid.ToString());
        }
      }
      catch (Exception ex)
      {
        returnVal = 1;
        if (log_writer != null)
          log_writer.WriteLine("Error during performing Remove plugin: " + ex.Message + ", detailed: " + ex.InnerException?.ToString());
      }
      if (setup_configurator != null)
      {
        try
        {
          setup_configurator.GetType().GetMethod("Dispose").Invoke(setup_configurator, null);
        }
        catch (Exception ex)
        {
          if (log_writer != null)
            log_writer.WriteLine("Error during performing RemovePlugin on Dispose: " + ex.Message + ", detailed: " + ex.InnerException?.ToString());

          returnVal = 1;
        }
      }
      return returnVal;
    }

    static Int32 Main(string[] args)
    {
      // As the code reads them, args[0] is AddPlugin or RemovePlugin, args[1] is the XML path or
      // plug-in GUID, and args[2] is the log file path.
      if (args.Length != 3)
      {
        Console.WriteLine("You need to specify tree additional parameters: path to log file, AddPlugin or RemovePlugin and parameter");
        return 1;
      }

      StreamWriter log_writer = null;
      try
      {
        // true appends to an existing log. If the file can't be opened, the run goes on with
        // log_writer null and logs nothing.
        log_writer = new StreamWriter(args[2], true);
      }
      catch (Exception)
      {
        Console.WriteLine("Cannot create log file");
      }
      // Starts at 1 so that an unknown command gives a failing exit code.
      Int32 returnVal = 1;
      if (args[0] == "AddPlugin")
      {
        returnVal = AddPlugin(args[1], ref log_writer);
      }
      else if (args[0] == "RemovePlugin")
      {
        // Guid.Parse runs outside RemovePlugin's try, so an argument that isn't a GUID throws
        // FormatException out of Main instead of returning 1.
        returnVal = RemovePlugin(Guid.Parse(args[1]), ref log_writer);
      }
      else
      {
        if (log_writer != null)
          log_writer.WriteLine("Arguments are incorrect");
      }
      if (log_writer != null)
        log_writer.Close();
      return returnVal;
    }
  }
}
