/*
 * Runs the command-line tools as separate processes through PluginSystemFixture.Run, checking
 * their console output and the registrations read back through PluginManager. The "Plug-in system"
 * collection gives the tests a shared PluginSystemFixture, which supplies fresh directories. The
 * tests add, list and remove plug-ins by name; list, suspend, resume and cancel an operation
 * started through AgentClient; and run the update tool against the running server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nordeno.PluginSystem.Client;
using Xunit;

namespace PluginSystem.Tests
{
    [Collection("Plug-in system")]
    public class UtilityTests
    {
        /// <summary>
        /// A fixed id passed to AgentClient.Add to start the operation that the operation test
        /// inspects.
        /// </summary>
        private static readonly Guid ProgressTest = new Guid("712D0A47-C0AD-4E88-8970-13A2BBA9FE42");
        private readonly PluginSystemFixture _fixture;

        public UtilityTests(PluginSystemFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Collects each output line of the utility in order and ignores its exit code.
        /// </summary>
        private static List<string> Util(params string[] args)
        {
            var lines = new List<string>();
            PluginSystemFixture.Run("Nordeno.PluginSystem.Util.exe", lines.Add, args);
            return lines;
        }

        /// <summary>
        /// ToList runs the query before the manager is disposed, because Select is deferred and
        /// would otherwise run after Dispose.
        /// </summary>
        private static IEnumerable<string> RegisteredNames()
        {
            using (var manager = new PluginManager())
            {
                return manager.Plugins.Select(p => p.Name).ToList();
            }
        }

        [Fact]
        public void PluginsAreAddedListedAndRemovedByName()
        {
            var definition = PluginDefinitionTests.WriteDefinition(_fixture.NewDirectory(), Guid.NewGuid(), "Sample", "Sample.dll");

            Assert.Contains("Plug-in added successfully.", Util("Add-Plugin", definition));
            var listed = Util("Get-Plugin");
            // The listing indents names by two spaces, and a plug-in named FakePlugin is also
            // registered, so two are found.
            Assert.Contains("  Sample", listed);
            Assert.Contains("  FakePlugin", listed);
            Assert.Contains("2 plug-in(s) found.", listed);

            // The first two output lines are skipped, and the next two are the removal messages.
            Assert.Equal(new[] { "Removing \"Sample\"...", "Plug-in(s) removed successfully." }, Util("Remove-Plugin", "Sample").Skip(2).Take(2));
            Assert.DoesNotContain("Sample", RegisteredNames());
            // Removing a missing name is reported as an "ERROR:" output line, not as an exception
            // in the test.
            Assert.Contains("ERROR: Exception: Cannot find the plug-in \"Sample\".", Util("Remove-Plugin", "Sample"));
        }

        [Fact]
        public void OperationsAreListedWithTheirStatusAndPropertiesSuspendedAndCanceled()
        {
            var client = new AgentClient();
            client.Add(ProgressTest, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scene.matamx"), _fixture.NewDirectory());
            // Waits for at least one progress report so the operation is running before the tool
            // queries it.
            client.WaitUntil(() => client.Progress.Count >= 1);
            // "*" lists every operation, and Single requires exactly one Id line; Substring(4)
            // drops the four characters of "Id: ".
            var id = Util("Get-Operation", "*").Single(l => l.StartsWith("Id: ")).Substring(4);

            Assert.Contains("Status: Running", Util("Get-Operation", id));
            // The -properties switch prints the operation's properties as indented XML.
            var properties = Util("Get-Operation", id, "-properties");
            Assert.Contains("<Operation xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">", properties);
            Assert.Contains("    <Name>ProcessorId</Name>", properties);

            Assert.Contains("Operation(s) suspended successfully.", Util("Suspend-Operation", id));
            // Waits until the client sees the Suspended property, so the status check runs after
            // the suspension has reached it.
            client.WaitUntil(() => client.Properties.ContainsKey("Suspended"));
            Assert.Contains("Status: Suspended", Util("Get-Operation", id));
            Assert.Contains("Operation(s) resumed successfully.", Util("Resume-Operation", "*"));
            client.WaitUntil(() => !client.Properties.ContainsKey("Suspended"));

            Assert.Contains("Operation(s) canceled successfully.", Util("Cancel-Operation", id));
            client.WaitForCompletion();
            // Waits for completion first, so the Canceled property is final.
            Assert.Equal(true, client.Properties["Canceled"]);
            // Guid.Empty is used as an id that no operation has.
            Assert.Contains("ERROR: Exception: No operation " + Guid.Empty + " found.", Util("Get-Operation", Guid.Empty.ToString()));
        }

        [Fact]
        public void TheUpdateToolAddsAndRemovesAPluginOfTheRunningServer()
        {
            var temporary = _fixture.NewDirectory();
            // The update tool runs in this folder (the last argument to Run), and a lock file
            // holding the test process's id is written there first.
            File.WriteAllText(Path.Combine(temporary, "MatPluginSystem.lock"), System.Diagnostics.Process.GetCurrentProcess().Id.ToString());
            var id = Guid.NewGuid();
            var definition = PluginDefinitionTests.WriteDefinition(_fixture.NewDirectory(), id, "Updated", "Updated.dll");
            var log = Path.Combine(temporary, "update.log");

            // Exit code 0 means success; the tool's console output is ignored.
            Assert.Equal(0, PluginSystemFixture.Run("PluginSystemUpdate.exe", line => { }, new[] { "AddPlugin", definition, log }, temporary));
            Assert.Contains("Updated", RegisteredNames());
            Assert.Equal(0, PluginSystemFixture.Run("PluginSystemUpdate.exe", line => { }, new[] { "RemovePlugin", id.ToString(), log }, temporary));
            Assert.DoesNotContain("Updated", RegisteredNames());

            // Both runs write to the same log, one line per successful action, and the second run
            // appends instead of overwriting.
            Assert.Equal(new[] { "Plugin added " + id, "Plugin removed " + id }, File.ReadAllLines(log));
            // A definition path that does not exist makes the tool exit with 1.
            Assert.Equal(1, PluginSystemFixture.Run("PluginSystemUpdate.exe", line => { }, new[] { "AddPlugin", definition + ".missing", log }, temporary));
        }
    }
}
