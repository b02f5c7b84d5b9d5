/*
 * Tests the automation helper's services through a container that each test instance builds, with
 * three certificate thumbprints in its configuration and a log file in the temporary folder. One
 * JSON definition is the shared fixture: tests read it back, break it by text replacement, embed
 * it in a compiled package and validate it. The other tests create temporary folders and files,
 * and the last one reads the log file to see what was written.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using AutomationModule.Helper;
using AutomationModule.Helper.ActionManagement;
using AutomationModule.Helper.PackageManagement;
using AutomationModule.Helper.SchemaManagement;
using AutomationModule.Helper.ScriptManagement;
using Microsoft.CSharp;
using Nordeno.PluginSystem.Plugin.Helper;
using Xunit;

namespace AutomationModule.Tests
{
    /// <summary>
    /// The helper's services, resolved from the plug-in helper's container as the plug-in registers them.
    /// </summary>
    public class HelperTests
    {
        /// <summary>
        /// In this definition label and input are required and output is not, and input and output
        /// are file parameters. The refusal theory's replacements must match this exact text, and a
        /// replacement that matches nothing fails its NotEqual check.
        /// </summary>
        private const string Definition = @"{
  ""name"": ""Label parts"", ""version"": ""1.2"", ""fileName"": ""label_parts.py"",
  ""id"": ""6c1e2f7a-4b0d-4f4e-9a51-0b8e2d7c9f10"", ""schemaVersion"": ""1"",
  ""contract"": {
    ""inputFiles"": { ""input"": { ""format"": ""csv"", ""type"": ""file"" } },
    ""outputFiles"": { ""output"": { ""format"": ""csv"", ""type"": ""file"" } },
    ""parameterSchema"": {
      ""type"": ""object"", ""required"": [ ""label"", ""input"" ],
      ""properties"": {
        ""label"": { ""title"": ""Label"", ""type"": ""string"", ""default"": ""A"" },
        ""input"": { ""type"": ""file"", ""properties"": {
          ""filename"": { ""type"": ""string"", ""default"": ""parts.csv"" }, ""description"": { ""type"": ""object"", ""default"": ""The parts"" } } },
        ""output"": { ""type"": ""file"", ""properties"": {
          ""filename"": { ""type"": ""string"", ""default"": ""labels.csv"" }, ""description"": { ""type"": ""object"" } } }
      } } } }";

        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own log file
        /// name.
        /// </summary>
        private readonly string _logFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
        private readonly Container _container;

        public HelperTests()
        {
            // The last test relies on the logger resolved from this container writing into
            // _logFile.
            _container = Container.Create(container =>
            {
                container.AddSingleton<IConfiguration>(new Configuration { CertificateThumbprints = new[] { AppConstants.CertificateThumbprintDebug, AppConstants.CertificateThumbprintRelease, AppConstants.CertificateThumbprintReleaseV2 } });
                container.AddSingleton<IPackageExtractor, PackageExtractor>();
                container.AddSingleton<IPackageValidator, PackageValidator>();
                container.AddSingleton<ISchemaManagerFactory, SchemaManagerFactory>();
                container.AddSingleton<IScriptOutputFiltering, ScriptOutputFiltering>();
            }, _logFile, typeof(HelperTests).Assembly);
        }

        [Fact]
        public async Task ADefinitionIsValidatedAndReadWithItsFilesAndRequiredParameters()
        {
            // As the asserts show, the definition read back takes IsRequired from the required
            // list and sets FileDescription only on file-typed parameters; label gets null.
            var schema = (await _container.Resolve<ISchemaManagerFactory>().CreateFromFileContent(Definition, true)).GetSchemaDefinition(true);

            var properties = schema.Contract.ParameterSchema.Properties;
            Assert.True(properties["label"].IsRequired);
            Assert.False(properties["output"].IsRequired);
            Assert.Equal("csv", properties["input"].FileDescription.Format);
            Assert.Equal("file", properties["output"].FileDescription.Type);
            Assert.Null(properties["label"].FileDescription);
        }

        /// <summary>
        /// Each case swaps one piece of the definition for another. The cases drop fileName, change
        /// the input file's format to xml, make label an integer with default 1, rename label so it
        /// begins with a digit, drop label's default, and drop the input description's default.
        /// Each broken definition must make CreateFromFileContent throw InvalidDataException.
        /// </summary>
        [Theory]
        [InlineData(@"""fileName"": ""label_parts.py"",", "")]
        [InlineData(@"""format"": ""csv"", ""type"": ""file"" } },
    ""outputFiles""", @"""format"": ""xml"", ""type"": ""file"" } },
    ""outputFiles""")]
        [InlineData(@"""type"": ""string"", ""default"": ""A""", @"""type"": ""integer"", ""default"": 1")]
        [InlineData(@"""label"": { ""title""", @"""1st_label"": { ""title""")]
        [InlineData(@", ""default"": ""A""", "")]
        [InlineData(@", ""default"": ""The parts""", "")]
        public async Task ADefinitionBreakingARuleIsRefused(string part, string replacement)
        {
            var definition = Definition.Replace(part, replacement);
            // Without this check, a replacement that matches nothing would test the valid
            // definition and then fail for the wrong reason.
            Assert.NotEqual(Definition, definition);
            await Assert.ThrowsAsync<InvalidDataException>(() => _container.Resolve<ISchemaManagerFactory>().CreateFromFileContent(definition, true));
        }

        [Fact]
        public void ScriptOutputIsSortedIntoInfoWarningAndError()
        {
            // Lines without a PY_RETURN tag, such as the first, are dropped. The text after a tag
            // keeps its leading space, so "PY_RETURN [INFO] 3 parts labelled" gives " 3 parts
            // labelled". The two info lines are joined with a newline. Error stays empty even
            // though two ERROR lines are given, one of them prefixed with ErrorFromCmd.
            var output = string.Join(Environment.NewLine,
                "Reading 3 parts",
                "PY_RETURN [INFO] 3 parts labelled",
                "PY_RETURN [WARNING] part 2 has no room for its label",
                "PY_RETURN [INFO] labels.csv written",
                Helper.Constants.ErrorFromCmd + "PY_RETURN [ERROR] from the error stream",
                "PY_RETURN [ERROR] x");

            var filtered = _container.Resolve<IScriptOutputFiltering>().Filter(output);

            Assert.Equal(" 3 parts labelled" + Environment.NewLine + " labels.csv written", filtered.Info);
            Assert.Equal(" part 2 has no room for its label", filtered.Warning);
            Assert.Equal(string.Empty, filtered.Error);
        }

        [Fact]
        public void APackageBuiltOnTheTemplateGivesItsFilesWithoutTheirCommonPrefix()
        {
            // The two files are embedded in a DLL compiled against PackageTemplate.Shared.Source,
            // with resource names taken from their file names. The extractor strips the shared
            // "LabelParts." prefix, so "LabelParts.label_parts.py" comes back as "label_parts.py".
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            File.WriteAllText(Path.Combine(folder, "LabelParts.label_parts.py"), "print('PY_RETURN [INFO] labelled')");
            File.WriteAllText(Path.Combine(folder, "LabelParts.label_parts_def.json"), Definition);
            var parameters = new CompilerParameters { OutputAssembly = Path.Combine(folder, "LabelParts.dll") };
            parameters.ReferencedAssemblies.Add(typeof(PackageTemplate.Shared.Source).Assembly.Location);
            parameters.EmbeddedResources.AddRange(Directory.GetFiles(folder));
            Assert.False(new CSharpCodeProvider().CompileAssemblyFromSource(parameters, "public class PackageContent : PackageTemplate.Shared.Source { }").Errors.HasErrors);

            var files = _container.Resolve<IPackageExtractor>().Extract(parameters.OutputAssembly);

            Assert.Equal(new[] { "label_parts.py", "label_parts_def.json" }, files.Keys.OrderBy(k => k));
            Assert.Equal(Definition, Encoding.UTF8.GetString(files["label_parts_def.json"]));
        }

        [Fact]
        public void AnUnsignedPackageIsRefused()
        {
            var validator = _container.Resolve<IPackageValidator>();
            // The test assembly itself carries no signature. A path that was never created gives
            // FileNotFound.
            Assert.Equal(SignatureValidationResult.NoSignature, validator.ValidateSignature(typeof(HelperTests).Assembly.Location));
            Assert.Equal(SignatureValidationResult.FileNotFound, validator.ValidateSignature(_logFile + ".dll"));
        }

        [Fact]
        public void FilesInSiblingFoldersArePlacedBelowTheFolderTheyShare()
        {
            // The files sit in the sibling folders a and b, so the folder they share is root, and
            // each path is given relative to root.
            var root = Path.Combine(Path.GetTempPath(), "package");
            var (folder, relativePaths) = FilePathAnalysis.GetRelativePaths(new[] { Path.Combine(root, "a", "x.py"), Path.Combine(root, "b", "y.py") });
            Assert.Equal(root, folder);
            Assert.Equal(new[] { Path.Combine("a", "x.py"), Path.Combine("b", "y.py") }, relativePaths);
        }

        [Fact]
        public async Task ADefinitionWithoutTheExpectedInputFileIsReportedInvalid()
        {
            // Renaming the inputFiles key from input to model leaves the definition well-formed,
            // but the validator returns false rather than throwing.
            var definition = Definition.Replace(@"""inputFiles"": { ""input""", @"""inputFiles"": { ""model""");
            var (valid, _) = await new SchemaContentValidator(_container.Resolve<ISchemaManagerFactory>()).Validate(new MemoryStream(Encoding.UTF8.GetBytes(definition)), "label_parts.py");
            Assert.False(valid);
        }

        /// <summary>
        /// Swallows every message, so the result notification can run without showing anything.
        /// </summary>
        private sealed class SilentNotification : IUserNotification
        {
            public void Info(string message) { }
            public void ReportInfo(string message, string buttonMessage, IFileOrFolderOpening fileOrFolderOpening = null, bool logButtonVisibility = false) { }
            public void Warn(string warningMessage, string buttonMessage, IFileOrFolderOpening fileOrFolderOpening = null, bool logButtonVisibility = false) { }
            public void ReportError(string errorMessage, string buttonMessage, IFileOrFolderOpening fileOrFolderOpening = null, bool logButtonVisibility = false) { }
        }

        [Fact]
        public void AScriptWithoutOutputHasTheInputCopiedInItsPlaceAndAFailedCopyLogged()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var input = Path.Combine(folder, "scene.matamx");
            File.WriteAllText(input, "scene");
            var notification = new ResultNotification(new SilentNotification(), _container.Resolve<IPluginLogger>());

            // When the result file is missing, the call returns false and copies the input to the
            // result path. When the input is missing too, it returns false again and the log names
            // the missing file.
            Assert.False(notification.NotifyUserAboutResult(Path.Combine(folder, "result.matamx"), input));
            Assert.Equal("scene", File.ReadAllText(Path.Combine(folder, "result.matamx")));
            Assert.False(notification.NotifyUserAboutResult(Path.Combine(folder, "other.matamx"), Path.Combine(folder, "missing.matamx")));
            Assert.Contains("missing.matamx", File.ReadAllText(_logFile));
            Directory.Delete(folder, true);
        }
    }
}
