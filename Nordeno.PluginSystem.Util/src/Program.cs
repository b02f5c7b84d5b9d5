/*
 * Command-line tool for the plug-in system. It parses the arguments into a CommandLine, prints the
 * banner once, and runs the handler mapped to the parsed Command. Handlers use a PluginManager to
 * read plug-ins and operations and to act on them, and a ServerConfigurator to add or remove
 * plug-ins. Every exception ends in Main's catch, which prints the innermost exception's type and
 * message and returns its HRESULT as the exit code. A run that throws nothing returns 0.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Nordeno.PluginSystem.Client;
using Nordeno.PluginSystem.Setup;
using Nordeno.PluginSystem.Util;

namespace Nordeno.PluginSystem.Util
{
    static class Program
    {
        delegate void CommandHandler(CommandLine commandLine);

        private static Dictionary<Command, CommandHandler> _commands;
        /// <summary>
        /// Main's catch calls ShowBanner as well, so this flag keeps the banner from printing twice
        /// when a command fails after it was shown.
        /// </summary>
        private static bool _bannerShown = false;
        
        private static void ShowBanner()
        {
            if (!_bannerShown)
            {
                Console.WriteLine(
                    "{0}, Version {1}, {2}",
                    Nordeno.PluginSystem.Utilities.GetThisAssemblyTitle(),
                    Nordeno.PluginSystem.Utilities.GetThisAssemblyVersion(),
                    Nordeno.PluginSystem.Utilities.GetThisAssemblyCopyright());
                Console.WriteLine();
                _bannerShown = true;
            }
        }

        private static void Help(CommandLine commandLine)
        {
            // The first usage line takes the program's file name from the entry assembly's
            // location.
            string[] lines = new string[]
            {
                "Usage: " + Path.GetFileName(Assembly.GetEntryAssembly().Location) + " [<command> [options]]",
                "",
                "Default command that displays Plug-in System status and different statistics:",
                "  Get-Status",
                "",
                "List registered plug-ins:",
                "  Get-Plugin",
                "",
                "Adds/updates a plug-in:",
                "  Add-Plugin <plugin-definition-file>",
                "",
                "Removes a plug-in:",
                "  Remove-Plugin <plugin-name>|*",
                "",
                "List running operations inside current Windows session:",
                "  Get-Operation [-allSessions]",
                "",
                "Cancels a single operation or all operations inside current Windows session:",
                "  Cancel-Operation <identifier>|* [-allSessions]",
                "",
                "Suspends a single operation or all operations inside current Windows session:",
                "  Suspend-Operation <identifier>|* [-allSessions]",
                "",
                "Resumes a single operation or all operations inside current Windows session:",
                "  Resume-Operation <identifier>|* [-allSessions]",
                ""
            };
            foreach (string line in lines)
            {
                Console.WriteLine(line);
            }
        }

        private static void InitializeCommands()
        {
            // The table is built once. Command.None maps to GetStatus, so running the tool with no
            // command shows the status.
            if (_commands == null)
            {
                _commands = new Dictionary<Command, CommandHandler>();
                _commands[Command.GetPlugin] = GetPlugin;
                _commands[Command.None] = GetStatus;
                _commands[Command.GetStatus] = GetStatus;
                _commands[Command.Help] = Help;
                _commands[Command.AddPlugin] = AddPlugin;
                _commands[Command.RemovePlugin] = RemovePlugin;
                _commands[Command.GetOperation] = GetOperation;
                _commands[Command.CancelOperation] = CancelOperation;
                _commands[Command.SuspendOperation] = SuspendOperation;
                _commands[Command.ResumeOperation] = ResumeOperation;
            }
        }

        private static void ExecuteCommand(CommandLine commandLine)
        {
            InitializeCommands();
            CommandHandler handler;
            // A command with no handler throws, and Main reports it as an error.
            if (_commands.TryGetValue(commandLine.Command, out handler))
            {
                handler(commandLine);
            }
            else
            {
                throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "Command \"{0}\" is not implemented.", commandLine.Command));
            }
        }

        private static void GetStatus(CommandLine commandLine)
        {
            using (PluginManager manager = new PluginManager())
            {
                Console.WriteLine("{0} plug-in(s) registered.", manager.Plugins.Count());
                
                var operations = manager.Operations;
                int canceled = 0;
                int suspended = 0;
                int failed = 0;

                // The three checks are independent, so one operation can count in more than one
                // bucket; one that is both faulted and canceled raises both counts.
                foreach (var operation in manager.Operations)
                {
                    if (operation.IsFaulted)
                    {
                        ++failed;
                    }
                    if (operation.IsSuspended)
                    {
                        ++suspended;
                    }
                    if (operation.IsCanceled)
                    {
                        ++canceled;
                    }
                }

                // The session shown is the one this tool's own process runs in.
                Console.WriteLine(
                    "{0} operation(s) found under session #{1} where:",
                    operations.Count(),
                    System.Diagnostics.Process.GetCurrentProcess().SessionId);

                Console.WriteLine("  {0} failed.", failed);
                Console.WriteLine("  {0} canceled.", canceled);
                Console.WriteLine("  {0} suspended.", suspended);
            }
        }

        private static void GetPlugin(CommandLine commandLine)
        {
            using (PluginManager manager = new PluginManager())
            {
                Console.WriteLine("Plug-ins:");
                int count = 0;
                foreach (Plugin plugin in manager.Plugins)
                {
                    Console.WriteLine("  {0}", plugin.Name);
                    ++count;
                }
                Console.WriteLine("{0} plug-in(s) found.", count);
            }
        }

        private static void AddPlugin(CommandLine commandLine)
        {
            using (ServerConfigurator configurator = new ServerConfigurator())
            {
                // ServerConfigurator sends the full path, so a relative file name is resolved
                // against this tool's current directory. The success line prints only if the call
                // returns without throwing.
                configurator.AddPlugin(commandLine.Plugin);
            }
            Console.WriteLine("Plug-in added successfully.");
        }

        private static void RemovePlugin(CommandLine commandLine)
        {
            using (PluginManager manager = new PluginManager())
            {
                List<Plugin> plugins = new List<Plugin>();
                // "*" selects every registered plug-in; any other value selects the one plug-in
                // with that name.
                if (commandLine.Plugin == "*")
                {
                    // The list is materialized before any removal, so removing does not change
                    // what is being looped over.
                    plugins = manager.Plugins.ToList();
                }
                else
                {
                    plugins.Add(Utilities.GetPluginByName(manager, commandLine.Plugin));
                }

                using (ServerConfigurator configurator = new ServerConfigurator())
                {
                    foreach (Plugin plugin in plugins)
                    {
                        Console.WriteLine("Removing \"{0}\"...", plugin.Name);
                        // Removal goes by Id. If a request throws, the loop ends and the plug-ins
                        // removed before it stay removed.
                        configurator.RemovePlugin(plugin.Id);
                    }
                }
            }
            Console.WriteLine("Plug-in(s) removed successfully.");
        }

        private static void GetOperation(CommandLine commandLine)
        {
            using (PluginManager manager = new PluginManager())
            {
                // AllOperations takes every operation the manager lists; otherwise the array holds
                // just the one operation found by OperationId.
                IEnumerable<Operation> operations = commandLine.AllOperations
                    ? manager.Operations
                    : new[] { Utilities.GetOperationById(manager, commandLine.OperationId) };

                foreach (var operation in operations)
                {
                    Console.WriteLine("Id: {0}", operation.Id);
                    Console.Write("Status: ");

                    // Completion is checked first, and within it Canceled wins over Failed. An
                    // unfinished canceled operation prints "Canceling" even if it is also
                    // suspended. For example, IsCompleted false, IsCanceled true and IsSuspended
                    // true print "Canceling".
                    if (operation.IsCompleted)
                    {
                        if (operation.IsCanceled)
                        {
                            Console.WriteLine("Canceled");
                        }
                        else if (operation.IsFaulted)
                        {
                            Console.WriteLine("Failed: {0}", operation.Error);
                        }
                        else
                        {
                            Console.WriteLine("Completed");
                        }
                    }
                    else if (operation.IsCanceled)
                    {
                        Console.WriteLine("Canceling");
                    }
                    else if (operation.IsSuspended)
                    {
                        Console.WriteLine("Suspended");
                    }
                    else
                    {
                        Console.WriteLine("Running");
                    }

                    if (commandLine.Properties)
                    {
                        // The property reader is disposed once its Target has been written to the
                        // console as XML under an "Operation" element.
                        using (var propertyReader = operation.ReadProperties())
                        {
                            XmlSerialization.SaveObjectAsXmlToStream(Console.Out, propertyReader.Target, "Operation");
                        }
                    }
                }
            }
        }

        private static void CancelOperation(CommandLine commandLine)
        {
            UpdateOperations(commandLine, "Canceling", "canceled", operation => operation.Cancel());
        }

        private static void SuspendOperation(CommandLine commandLine)
        {
            UpdateOperations(commandLine, "Suspending", "suspended", operation => operation.Suspend());
        }

        private static void ResumeOperation(CommandLine commandLine)
        {
            UpdateOperations(commandLine, "Resuming", "resumed", operation => operation.Resume());
        }

        /// <summary>
        /// Shared by cancel, suspend and resume. The doing word is printed before each update and
        /// the done word once after all of them. For example, Cancel-Operation * prints "Canceling
        /// &lt;id&gt;..." for each operation, then "Operation(s) canceled successfully."
        /// </summary>
        private static void UpdateOperations(CommandLine commandLine, string doing, string done, Action<Operation> update)
        {
            using (PluginManager manager = new PluginManager())
            {
                IEnumerable<Operation> operations = commandLine.AllOperations
                    ? manager.Operations
                    : new[] { Utilities.GetOperationById(manager, commandLine.OperationId) };

                foreach (var operation in operations)
                {
                    Console.WriteLine("{0} {1}...", doing, operation.Id);
                    update(operation);
                }
            }
            // This line is reached only if no update threw, and it prints after the manager is
            // disposed.
            Console.WriteLine("Operation(s) {0} successfully.", done);
        }

        private static int Main(string[] args)
        {
            try
            {
                // Arguments are parsed before the banner is shown. A parse error still gets the
                // banner, from the catch block.
                CommandLine commandLine = new CommandLine(args);
                ShowBanner();
                ExecuteCommand(commandLine);
            }
            catch (Exception exception)
            {
                ShowBanner();
                // Only the innermost exception is shown, which drops any wrapping layers.
                Console.WriteLine("ERROR: {0}: {1}", exception.GetBaseException().GetType().Name, exception.GetBaseException().Message);
                // The pause runs only under a debugger, so the output stays visible before the
                // console closes.
                if (Debugger.IsAttached)
                {
                    Console.WriteLine("Press any key to exit...");
                    Console.ReadKey(true);
                }
                // The exception's HRESULT becomes the process exit code, so scripts can tell a
                // failure from the 0 returned on success.
                return Marshal.GetHRForException(exception);
            }
            
            return 0;
        }
    }
}
