/*
 * Entry point of the wizard. It expects an input and an output file path and reads the
 * configuration from the first. It then runs a WPF application that opens one starting window
 * chosen by licence state, and writes the output file when the application exits. An exception
 * during reading or running is printed, written as an error to the output file, and the process
 * returns 1.
 */
using System;
using System.Linq;
using System.Windows;
using Nordeno.Licensing.RegistrationWizard.Licensing;
using Nordeno.UI.MVVM;

namespace Nordeno.Licensing.RegistrationWizard
{
	internal static class Program
	{
		/// <param name="args">The input file, then the output file.</param>
		[STAThread]
		public static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("Usage: Nordeno.Licensing.RegistrationWizard <input-file> <output-file>");
				return 1;
			}

			try
			{
				var configuration = IO.Reader.ReadFromFile(args[0]);
				return Run(configuration, args[1]);
			}
			catch (Exception exception)
			{
				Console.Error.WriteLine(exception);
				IO.XML.Writer.WriteErrorToFile(args[1], exception.Message);
				return 1;
			}
		}

		private static int Run(IO.Configuration configuration, string outputFile)
		{
			return new App(configuration, outputFile).Run();
		}
	}

	/// <summary>
	/// The wizard: opens the window that the licences call for, and writes its output file on exit.
	/// </summary>
	public class App : Application
	{
		private readonly IO.Configuration _configuration;
		private readonly string _outputFile;

		internal App(IO.Configuration configuration, string outputFile)
		{
			_configuration = configuration;
			_outputFile = outputFile;
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			var context = new Context(_configuration, new ViewDispatcher(Dispatcher));
			// The output file is written from the exiting event, using the shared context as it
			// stands at that moment.
			context.Windows.ExitingApplication += () => IO.XML.Writer.WriteToFile(_outputFile, context);

			var plugin = context.Licensing.Plugin;
			// Checks run in order: clock tampering, then missing main licences, then expired
			// modules. When any main module reports MaxUsersReached, that window replaces the
			// missing-licence one. Only when all checks pass does the main window open.
			if (plugin.IsTamperedWith)
			{
				context.Windows.OpenTamperingDetected();
			}
			else if (!plugin.AreMainLicensesAvailable)
			{
				var mainModules = plugin.MainModules();
				if (mainModules.Any(m => m.Error == KnownError.MaxUsersReached))
					context.Windows.OpenMaximumUsersReached(mainModules);
				else
					context.Windows.OpenMissingLicense(mainModules);
			}
			else if (plugin.ExpiredModules().Any())
			{
				context.Windows.OpenRenewal();
			}
			else
			{
				context.Windows.OpenMain(true);
			}
		}
	}
}
