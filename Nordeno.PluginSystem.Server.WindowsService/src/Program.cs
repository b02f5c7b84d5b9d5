/*
 * Hands a single service instance to the service control manager, which drives its lifetime.
 */
namespace Nordeno.PluginSystem.Server.WindowsService
{
  using System.ServiceProcess;

  internal static class Program
  {
    private static void Main()
    {
      ServiceBase.Run(new WindowsService());
    }
  }
}
