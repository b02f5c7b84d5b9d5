/*
 * Stand-in for the host application that starts plug-in operations (the code calls it Magics). It
 * is a console client of the session's agent: it adds an operation for a processor id with the
 * Input (Files) and Output (Directory) properties, prints every property change, answers the
 * plug-in's QueryInput by writing its scene file into the asked directory and ApplyOutput by taking
 * the newest file of the given directory in as its scene, cancels the operation on Ctrl+C, and exits
 * with the operation's end state (0 when it completed, 1 otherwise).
 *
 *   HostApplication.exe <processor-id> <scene-file> <output-directory>
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Nordeno.PluginSystem;
using Nordeno.PluginSystem.Agent;
using Nordeno.PluginSystem.Agent.Contracts;
using ServiceConfiguration = Nordeno.PluginSystem.Agent.ServiceConfiguration;

namespace HostApplication
{
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    internal sealed class Program : IServiceCallback
    {
        private readonly ManualResetEvent _completed = new ManualResetEvent(false);
        private readonly string _scenePath;
        private ServiceClient _client;
        private Guid _operationId;
        private int _exitCode = 1;

        private Program(string scenePath)
        {
            _scenePath = scenePath;
        }

        private static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("Usage: HostApplication.exe <processor-id> <scene-file> <output-directory>");
                return 2;
            }

            // The channel ends with the process, after the reply to the last notification.
            Environment.Exit(new Program(Path.GetFullPath(args[1])).Run(Guid.Parse(args[0]), Path.GetFullPath(args[2])));
            return 0;
        }

        private int Run(Guid processorId, string outputDirectory)
        {
            // The scene is handed to the plug-in as an exported copy, alone in its folder.
            var inputDirectory = Path.Combine(Path.GetTempPath(), "host-input-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(inputDirectory);
            var inputFile = Path.Combine(inputDirectory, Path.GetFileName(_scenePath));
            File.Copy(_scenePath, inputFile);

            var properties = new PropertyCollection
            {
                { "ProcessorId", processorId },
                { "Input", new PropertyCollection { { "Files", new PropertyCollection { { "Scene", new PropertyCollection { { "File", inputFile } } } } } } },
                { "Output", new PropertyCollection { { "Directory", outputDirectory } } }
            };

            _client = new ServiceClient(new InstanceContext(this), ServiceConfiguration.CreateBinding(),
                ServiceConfiguration.CreateEndpointAddress(System.Diagnostics.Process.GetCurrentProcess().SessionId));
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                Console.WriteLine("Canceling...");
                Update("Canceled", true);
            };
            _operationId = _client.Channel.AddOperation(new AddOperationRequest { Properties = properties }).OperationId;
            Console.WriteLine("Operation {0} added.", _operationId);

            _completed.WaitOne();
            Directory.Delete(inputDirectory, true);
            return _exitCode;
        }

        private void Update(string name, object value)
        {
            var updater = new PropertyCollectionUpdater(new PropertyCollection());
            updater[name] = value;
            _client.Channel.UpdateOperation(new UpdateOperationRequest { OperationId = _operationId, Properties = updater });
        }

        private static string Show(object value)
        {
            var collection = value as IPropertyCollection;
            return collection == null
                ? Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)
                : "{ " + String.Join(", ", collection.Select(p => p.Key + " = " + Show(p.Value))) + " }";
        }

        /// <summary>
        /// Answers a request of the plug-in once this notification has been handled.
        /// </summary>
        private static void Answer(Action answer)
        {
            Task.Run(answer).ContinueWith(t => Console.WriteLine("Cannot answer: {0}", t.Exception.GetBaseException().Message), TaskContinuationOptions.OnlyOnFaulted);
        }

        OperationUpdatedResponse IServiceCallback.OperationUpdated(OperationUpdatedRequest request)
        {
            var changes = request.Properties;
            foreach (var name in changes.GetUpdatedProperties().Where(changes.ContainsKey))
            {
                Console.WriteLine("{0} = {1}", name, Show(changes[name]));
            }

            object value;
            if (changes.TryGetValue("QueryInput", out value))
            {
                var query = new PropertyCollection((IPropertyCollection)value);
                Answer(() =>
                {
                    File.Copy(_scenePath, Path.Combine((string)query["Directory"], Path.GetFileName(_scenePath)), true);
                    Update("QueriedInput", query);
                });
            }

            if (changes.TryGetValue("ApplyOutput", out value))
            {
                var output = new PropertyCollection((IPropertyCollection)value);
                Answer(() =>
                {
                    var file = new DirectoryInfo((string)output["Directory"]).GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).First();
                    File.Copy(file.FullName, _scenePath, true);
                    Update("AppliedOutput", output);
                });
            }

            if (changes.TryGetValue("Completed", out value) && (bool)value)
            {
                object error;
                if (changes.TryGetValue("Canceled", out value) && (bool)value)
                {
                    Console.WriteLine("Canceled.");
                }
                else if (changes.TryGetValue("ErrorMessage", out error))
                {
                    Console.WriteLine("Failed: {0}", error);
                }
                else
                {
                    Console.WriteLine("Completed.");
                    _exitCode = 0;
                }
                _completed.Set();
            }

            return new OperationUpdatedResponse { Handled = true };
        }
    }
}
