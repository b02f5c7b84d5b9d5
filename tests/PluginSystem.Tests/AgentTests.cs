/*
 * These tests run the plug-in system end to end. PluginSystemFixture starts the server, with
 * FakePlugin queued for registration, and then the agent, and every test of the collection shares
 * it. Tests either launch programs from the output folder through Run and watch their printed
 * lines, or talk to the agent through AgentClient. AgentClient adds an operation, sends property
 * updates and merges the callbacks the agent sends back until one carries Completed. Since the
 * fixture is shared, each test writes into a fresh subdirectory from NewDirectory, and Dispose
 * stops the agent and then the server before deleting the whole tree.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Nordeno.PluginSystem;
using Nordeno.PluginSystem.Agent;
using Nordeno.PluginSystem.Agent.Contracts;
using Nordeno.PluginSystem.Server;
using Xunit;
using ServiceClient = Nordeno.PluginSystem.Agent.ServiceClient;
using ServiceConfiguration = Nordeno.PluginSystem.Agent.ServiceConfiguration;

namespace PluginSystem.Tests
{
    /// <summary>
    /// The server and the agent in this process, with FakePlugin registered as an installer would.
    /// </summary>
    public sealed class PluginSystemFixture : IDisposable
    {
        /// <summary>
        /// Root for everything the collection writes: server storage and every NewDirectory sit
        /// under it and are deleted together.
        /// </summary>
        public readonly string Directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly TestServerConfiguration _configuration;
        private readonly ServiceLauncher _server;
        private readonly AgentServiceLauncher _agent = new AgentServiceLauncher();

        public PluginSystemFixture()
        {
            // Set before either service starts so that both use the same port; child processes
            // started by Run inherit it too.
            Environment.SetEnvironmentVariable("NORDENO_PLUGINSYSTEM_PORT", "18830");
            _configuration = new TestServerConfiguration(Path.Combine(Directory, "storage"));
            // Queued in Pending before the server is created, as an installer would register
            // FakePlugin from its definition file.
            _configuration.Pending.Add(new PluginRegistrationCard { PluginDefinitionPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FakePlugin.xml") });
            _server = new ServiceLauncher(_configuration);
            // The server starts before the agent.
            _server.Start();
            _agent.Start();
        }

        public string NewDirectory()
        {
            var path = Path.Combine(Directory, Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Runs a program of the output folder, handing each line it prints to the caller.
        /// </summary>
        public static int Run(string program, Action<string> onLine, string[] args, string temporaryDirectory = null)
        {
            // Each argument is put in double quotes and joined by spaces into one command line.
            var startInfo = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program), String.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            if (temporaryDirectory != null)
            {
                // TMPDIR is set only when a directory is given; otherwise the child inherits this
                // process's environment.
                startInfo.EnvironmentVariables["TMPDIR"] = temporaryDirectory;
            }

            using (var process = System.Diagnostics.Process.Start(startInfo))
            {
                string line;
                // Standard output is read to its end before waiting, so the child cannot stall on
                // a full pipe, and onLine gets every line in order on this thread.
                while ((line = process.StandardOutput.ReadLine()) != null)
                {
                    onLine(line);
                }

                // A child that has closed its output but has not exited within 60 seconds fails
                // the test.
                Assert.True(process.WaitForExit(60000));
                return process.ExitCode;
            }
        }

        public void Dispose()
        {
            // Shuts down in reverse order of start-up: the agent, then the server, then the
            // configuration, and only then the directory its storage used.
            _agent.Dispose();
            _server.Dispose();
            _configuration.Dispose();
            System.IO.Directory.Delete(Directory, true);
        }
    }

    /// <summary>
    /// A client of the agent that keeps the operation's properties as they are reported.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    internal sealed class AgentClient : IServiceCallback
    {
        /// <summary>
        /// The merged state of every update. It is locked on itself because, under
        /// ConcurrencyMode.Multiple, callbacks may run at the same time.
        /// </summary>
        public readonly PropertyCollection Properties = new PropertyCollection();
        /// <summary>
        /// Every Progress value in the order it arrived, also written under the Properties lock.
        /// </summary>
        public readonly List<object> Progress = new List<object>();
        /// <summary>
        /// Set by the first callback whose properties contain Completed.
        /// </summary>
        private readonly ManualResetEventSlim _completed = new ManualResetEventSlim();
        private readonly ServiceClient _client;
        /// <summary>
        /// Set by Add. Update sends it, so Add must come first.
        /// </summary>
        private Guid _operationId;

        public AgentClient()
        {
            // Passing this instance as the InstanceContext routes the agent's callbacks to
            // OperationUpdated.
            _client = new ServiceClient(new InstanceContext(this), ServiceConfiguration.CreateBinding(), ServiceConfiguration.CreateEndpointAddress(0));
        }

        public void Add(Guid processorId, string inputFile, string outputDirectory)
        {
            // Properties are nested collections: the scene file sits at Input, Files, Scene, File
            // and the output directory at Output, Directory.
            var properties = new PropertyCollection
            {
                { "ProcessorId", processorId },
                { "Input", new PropertyCollection { { "Files", new PropertyCollection { { "Scene", new PropertyCollection { { "File", inputFile } } } } } } },
                { "Output", new PropertyCollection { { "Directory", outputDirectory } } }
            };
            _operationId = _client.Channel.AddOperation(new AddOperationRequest { Properties = properties }).OperationId;
        }

        public void Update(string name, object value)
        {
            // Wraps an empty collection in an updater, so the request carries only the one
            // property being changed.
            var updater = new PropertyCollectionUpdater(new PropertyCollection());
            updater[name] = value;
            _client.Channel.UpdateOperation(new UpdateOperationRequest { OperationId = _operationId, Properties = updater });
        }

        public void WaitUntil(Func<bool> condition)
        {
            // The condition is evaluated under the Properties lock, so it sees the callbacks'
            // writes whole. Sixty seconds without it being met fails the test.
            Assert.True(SpinWait.SpinUntil(() => { lock (Properties) return condition(); }, TimeSpan.FromSeconds(60)), "the operation did not get there");
        }

        public void WaitForCompletion()
        {
            // The channel is closed only after completion, so no callback arrives on a closed
            // client.
            Assert.True(_completed.Wait(TimeSpan.FromSeconds(60)), "the operation did not complete");
            ServiceChannel.Close(_client);
        }

        OperationUpdatedResponse IServiceCallback.OperationUpdated(OperationUpdatedRequest request)
        {
            lock (Properties)
            {
                // Each update is applied onto the kept properties, and a Progress value among them
                // is also appended to Progress.
                request.Properties.ApplyTo(Properties);
                object progress;
                if (request.Properties.TryGetValue("Progress", out progress))
                {
                    Progress.Add(progress);
                }
            }

            // Completion is signalled outside the lock, after the properties that came with it are
            // applied.
            if (request.Properties.ContainsKey("Completed"))
            {
                _completed.Set();
            }

            return new OperationUpdatedResponse { Handled = true };
        }
    }

    /// <summary>
    /// Every class marked with this collection shares one PluginSystemFixture. The server and agent
    /// therefore start once, and those tests do not run in parallel.
    /// </summary>
    [CollectionDefinition("Plug-in system")]
    public class PluginSystemCollection : ICollectionFixture<PluginSystemFixture>
    {
    }

    [Collection("Plug-in system")]
    public class AgentTests
    {
        private static readonly Guid ProgressTest = new Guid("712D0A47-C0AD-4E88-8970-13A2BBA9FE42");
        private static readonly Guid IOTest = new Guid("FAA26331-C4D2-494C-8854-D4101827DA8B");
        private readonly PluginSystemFixture _fixture;

        public AgentTests(PluginSystemFixture fixture)
        {
            _fixture = fixture;
        }

        private string NewDirectory()
        {
            return _fixture.NewDirectory();
        }

        private static int RunHostApplication(Action<string> onLine, params string[] args)
        {
            return PluginSystemFixture.Run("HostApplication.exe", onLine, args);
        }

        [Fact]
        public void TheHostApplicationRunsTheProgressTestToCompletionAndSeesItsProgress()
        {
            var output = NewDirectory();
            var lines = new List<string>();
            // The host application takes the processor id, the input scene and the output
            // directory as arguments.
            var exitCode = RunHostApplication(lines.Add, ProgressTest.ToString(), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scene.matamx"), output);

            Assert.Equal(0, exitCode);
            // Eleven progress lines from 0 to 1 in steps of 0.1, formatted with the invariant
            // culture so that the decimal separator is a dot.
            Assert.Equal(Enumerable.Range(0, 11).Select(i => "Progress = " + (i / 10.0).ToString(System.Globalization.CultureInfo.InvariantCulture)), lines.Where(l => l.StartsWith("Progress")));
            Assert.Contains("Completed.", lines);
            // The scene is written into the output directory under its own name.
            Assert.True(File.Exists(Path.Combine(output, "scene.matamx")));
        }

        [Fact]
        public void TheRoundTripTestFailsWhenThePartsTheHostApplicationGivesBackDiffer()
        {
            var output = NewDirectory();
            // The scene is copied into its own directory because the test edits it, and the copy
            // in the output folder is used by other tests.
            var scene = Path.Combine(NewDirectory(), "scene.matamx");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scene.matamx"), scene);

            // The user renames a part in the host application once the operation has its input.
            var exitCode = RunHostApplication(line =>
            {
                // Once the host prints its Operation line, the copy is edited, so the part that
                // comes back differs from the one that was sent.
                if (line.StartsWith("Operation"))
                {
                    File.WriteAllText(scene, File.ReadAllText(scene).Replace("part Bracket", "part Renamed"));
                }
            }, IOTest.ToString(), scene, output);

            Assert.Equal(1, exitCode);
            // Exactly one log_*.txt is expected. It records the missing part Bracket and the
            // failed comparison that lead to exit code 1.
            var log = File.ReadAllText(Directory.GetFiles(output, "log_*.txt").Single());
            Assert.Contains("There is no item in actual with name: Bracket", log);
            Assert.Contains("Comparison not successful", log);
        }

        [Fact]
        public void ASecondAgentInTheSessionExitsQuietlyWhileTheFirstServes()
        {
            // The fixture's agent is running, so a second agent exits with 0 straight away.
            // Running an operation afterwards shows that the first agent still serves.
            Assert.Equal(0, PluginSystemFixture.Run("Nordeno.PluginSystem.Agent.exe", line => { }, new string[0]));
            AnOperationForAProcessorThatNoPluginOffersEndsWithAnError();
        }

        [Fact]
        public void AnOperationForAProcessorThatNoPluginOffersEndsWithAnError()
        {
            // A new Guid that no plug-in can offer. The agent still completes the operation and
            // reports why it failed.
            var processorId = Guid.NewGuid();
            var client = new AgentClient();
            client.Add(processorId, "none", NewDirectory());
            client.WaitForCompletion();

            // Completed is true even on failure, and the error message names the processor id.
            Assert.Equal(true, client.Properties["Completed"]);
            Assert.Equal("No plug-in supporting processor " + processorId + " found.", client.Properties["ErrorMessage"]);
        }

        [Fact]
        public void CancelingARunningOperationEndsItCanceled()
        {
            var client = new AgentClient();
            client.Add(ProgressTest, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scene.matamx"), NewDirectory());
            // Waits for two progress reports, so the operation is known to be running before the
            // cancel is sent.
            client.WaitUntil(() => client.Progress.Count >= 2);
            client.Update("Canceled", true);
            client.WaitForCompletion();

            Assert.Equal(true, client.Properties["Canceled"]);
            // Fewer than the eleven reports of a full run show that the processor stopped early.
            Assert.True(client.Progress.Count < 11);
        }
    }
}
