/*
 * These tests check the wizard's exchange files. An XML input is written to a temporary directory
 * and parsed by Reader into a configuration. An output XML is then produced, either through Writer
 * or by running the wizard executable, and read back with Deserializer. Every test derives its
 * input from the one Input template by string replacement, so editing the template affects them
 * all. The directory is created per test instance and removed in Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Nordeno.Licensing.RegistrationWizard;
using Nordeno.Licensing.RegistrationWizard.IO;
using Nordeno.Licensing.RegistrationWizard.IO.XML;
using LicenseRole = Nordeno.Licensing.RegistrationWizard.IO.LicenseRole;
using Nordeno.UI.MVVM;
using Xunit;

namespace Licensing.Tests
{
    /// <summary>
    /// The registration wizard's input and output files, as the program that starts it writes and reads them.
    /// </summary>
    public class RegistrationWizardTests : IDisposable
    {
        /// <summary>
        /// One active plugin with two licences: a main one that sets useFls to false, and a second
        /// that gives neither role nor useFls. ParentWindow supplies the window handle.
        /// </summary>
        private const string Input = @"<WizardInput>
  <ApplicationTitle>Demo Application</ApplicationTitle>
  <ApplicationVersion>2.1</ApplicationVersion>
  <CCKeys><CCKey>ABCD-EFGH-IJKL-MNOP</CCKey></CCKeys>
  <Licenses>
    <PluginLicenses pluginId=""747C90D6-4879-4BB8-9422-0C36D3B1F22D"">
      <License name=""DEMO"" title=""Demo main module"" version=""2.1"" role=""main"" useFls=""false""/>
      <License name=""EXTRA"" title=""Extra module"" version=""1.0""/>
    </PluginLicenses>
  </Licenses>
  <ParentWindow>4242</ParentWindow>
  <Plugins><Plugin id=""747C90D6-4879-4BB8-9422-0C36D3B1F22D"" isActive=""true""/></Plugins>
  <WebRequestUrl>http://localhost/activate</WebRequestUrl>
</WizardInput>";

        /// <summary>
        /// xunit builds one instance per test, so each test gets its own directory; the N format
        /// leaves hyphens out of the name.
        /// </summary>
        private readonly string _directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public RegistrationWizardTests()
        {
            Directory.CreateDirectory(_directory);
        }

        public void Dispose()
        {
            Directory.Delete(_directory, true);
        }

        /// <summary>
        /// Always writes input.xml in the test's directory, so a second call overwrites the first
        /// input.
        /// </summary>
        private string WriteInput(string input)
        {
            var path = Path.Combine(_directory, "input.xml");
            File.WriteAllText(path, input);
            return path;
        }

        [Fact]
        public void AWizardInputIsReadIntoTheConfiguration()
        {
            var configuration = Reader.ReadFromFile(WriteInput(Input));

            // The handle is read as an unsigned number, hence 4242u.
            Assert.Equal(("Demo Application", "2.1", 4242u), (configuration.Application.Title, configuration.Application.Version, configuration.Application.WindowHandle.Value));
            // The default plugin name is not in the input at all, so it comes from the reader.
            Assert.Equal("AldaLor", configuration.Plugins.Default);
            var plugin = configuration.Plugins.Available.Single();
            // The input's CCKeys become the plugin's identification codes, and WebRequestUrl
            // becomes its online activation URL property.
            Assert.Equal(new[] { "ABCD-EFGH-IJKL-MNOP" }, plugin.IdentificationCodes);
            Assert.Equal("http://localhost/activate", plugin.Properties.Get(Nordeno.Licensing.RegistrationWizard.IO.Plugin.OnlineActivateURLKey));
            // EXTRA has no role or useFls attribute, and reads as Default with floating licences
            // on, so a missing useFls counts as true.
            Assert.Equal(new[] { ("DEMO", LicenseRole.Main, false), ("EXTRA", LicenseRole.Default, true) },
                plugin.Licenses.Select(l => (l.ID, l.Role, l.UseFloatingLicense)));
        }

        /// <summary>
        /// The cases are: remove the Plugins section; give the plugin an id that has no
        /// PluginLicenses section; replace every occurrence of the id, the licences' one included,
        /// with an id the reader does not support. The second pattern matches only Plugin id, not
        /// PluginLicenses pluginId.
        /// </summary>
        [Theory]
        [InlineData("<Plugins><Plugin id=\"747C90D6-4879-4BB8-9422-0C36D3B1F22D\" isActive=\"true\"/></Plugins>", "", "No plugins specified, at least one plugin expected")]
        [InlineData("<Plugin id=\"747C90D6-4879-4BB8-9422-0C36D3B1F22D\"", "<Plugin id=\"90EAA626-BD3F-4F40-ACE8-77338DD6EE4A\"", "At least one PluginLicenses section per plugin required")]
        [InlineData("747C90D6-4879-4BB8-9422-0C36D3B1F22D", "00000000-0000-0000-0000-000000000000", "Plugin ID '00000000-0000-0000-0000-000000000000' is not supported")]
        public void AnInputBreakingARuleIsRefused(string part, string replacement, string message)
        {
            var error = Assert.Throws<ArgumentException>(() => Reader.ReadFromFile(WriteInput(Input.Replace(part, replacement))));
            Assert.Equal(message, error.Message);
        }

        [Fact]
        public void TheWizardAnswersARefusedInputWithTheErrorForm()
        {
            var output = Path.Combine(_directory, "output.xml");
            // Marking the only plugin inactive leaves none active. The wizard receives the input
            // and output paths as two quoted arguments.
            var startInfo = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Nordeno.Licensing.RegistrationWizard.exe"),
                $"\"{WriteInput(Input.Replace("isActive=\"true\"", "isActive=\"false\""))}\" \"{output}\"") { UseShellExecute = false, RedirectStandardError = true };
            using (var process = Process.Start(startInfo))
            {
                // Standard error is drained before waiting, so the child cannot stall on a full
                // pipe; it then has 60 seconds to exit.
                process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                // A refused input exits with 1, yet the output file is still written with the
                // error and no active plugin.
                Assert.Equal(1, process.ExitCode);
            }

            var answer = Deserializer.DeserializeFromFile<Output>(output);
            Assert.Equal(("Exactly one plugin should be active.", null), (answer.Error, answer.ActivePlugin));
        }

        [Fact]
        public void TheOutputGivesTheActivePluginItsCodesAndLicences()
        {
            var output = Path.Combine(_directory, "output.xml");
            // Builds the context on the current thread's dispatcher and disposes of it only after
            // the output is written.
            using (var context = new Context(Reader.ReadFromFile(WriteInput(Input.Replace("<ParentWindow>4242</ParentWindow>", ""))), new ViewDispatcher(Dispatcher.CurrentDispatcher)))
            {
                // Set before writing, so the output's SuppressLicenseExpiration reads true.
                context.Settings.SuppressLicenseExpiration = true;
                Writer.WriteToFile(output, context);
            }

            var answer = Deserializer.DeserializeFromFile<Output>(output);
            // The output carries the active plugin's id, its CCKeys, and each licence's name,
            // version and floating flag, all taken from the input.
            Assert.Equal(("747C90D6-4879-4BB8-9422-0C36D3B1F22D", true, null), (answer.ActivePlugin, answer.SuppressLicenseExpiration, answer.Error));
            Assert.Equal(new[] { "ABCD-EFGH-IJKL-MNOP" }, answer.CCKeys.Values);
            Assert.Equal(new[] { ("DEMO", "2.1", false), ("EXTRA", "1.0", true) }, answer.Licenses.Licenses.Select(l => (l.Name, l.Version, l.UseFls)));
        }

        [Fact]
        public void TheInformationPageSortsBeforeItsModulesHaveLoaded()
        {
            using (var context = new Context(Reader.ReadFromFile(WriteInput(Input.Replace("<ParentWindow>4242</ParentWindow>", ""))), new ViewDispatcher(Dispatcher.CurrentDispatcher)))
            {
                // Setting SortBy before any module has loaded must leave Modules empty rather than
                // fail.
                var page = new Nordeno.Licensing.RegistrationWizard.InformationPage.InformationPageViewModel(context) { SortBy = "Status" };
                Assert.Empty(page.Modules);
            }
        }

        [Fact]
        public void ModuleVersionsSortByTheValueOfTheirLongNumbers()
        {
            // 4294967296 is 2^32, one past the uint range, so the digits must be compared as a
            // wider number for it to rank above 1.
            Assert.True(Nordeno.UI.VisualComponents.Behaviors.NaturalOrder.Compare("build 4294967296", "build 1") > 0);
        }
    }
}
