/*
 * Checks that a schema read from a stream fits the script it belongs to. It returns (true, null)
 * on success, or (false, message) for the first rule that fails. Any exception from the schema
 * manager factory becomes a failure carrying the exception text. After that the declared file name
 * must match the script name, the input and output file entries must use the text format, and
 * every parameter type must be an allowed value.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
namespace AutomationModule.Helper.SchemaManagement
{
    public class SchemaContentValidator : ISchemaContentValidator
    {
        /// <summary>
        /// Allowed parameter types; the Contains check against them is case-sensitive, so "xml"
        /// fails.
        /// </summary>
        private readonly string[] _validFileTypes = new string[] { "XML", "TEXT" };
        private readonly ISchemaManagerFactory _schemaManagerFactory;
        public SchemaContentValidator(ISchemaManagerFactory schemaManagerFactory)
        {
            _schemaManagerFactory = schemaManagerFactory;
        }
        public async Task<(bool, string)> Validate(System.IO.Stream schemaContent, string pythonFileName)
        {
            ISchemaManager schemaManager;
            try
            {
                schemaManager = await _schemaManagerFactory.Create(schemaContent);
            }
            catch (Exception ex)
            {
                return (false, HelperFunctionResources.there_is_an_error + ex.Message);
            }
            var schema = schemaManager.GetSchemaDefinition();
            // Compared case-insensitively; a schema with no file name always fails here, since
            // null never equals the lowered script name.
            if (schema.FileName?.ToLower() != pythonFileName.ToLower())
                return (false, HelperFunctionResources.file_name_mismatch + schema.FileName + HelperFunctionResources.file_name_mismatch2 + pythonFileName);
            // A missing entry yields a default pair whose Value is null, so inputFormat is null
            // and the check below rejects it.
            var inputFormat = schema.Contract?.InputFiles?.FirstOrDefault(file => file.Key == HelperFunctionResources.key_inputCsv).Value?.Format;
            if (inputFormat?.ToLower() != HelperFunctionResources.TEXT)
                return (false, HelperFunctionResources.input_file_format + inputFormat + HelperFunctionResources.input_file_format2);
            var outputFormat = schema.Contract?.OutputFiles?.FirstOrDefault(file => file.Key == HelperFunctionResources.key_outputJson).Value?.Format;
            if (outputFormat?.ToLower() != HelperFunctionResources.TEXT)
                return (false, HelperFunctionResources.output_file_format + outputFormat + HelperFunctionResources.input_file_format2);
            // Holds each parameter's Type, not its name; a null or empty result rejects the
            // schema.
            var parameterNames = schema.Contract?.ParameterSchema?.Properties.Select(x => x.Value.Type).ToList();
            if (parameterNames == null || !parameterNames.Any())
                return (false, HelperFunctionResources.scripts_requires_parameter);
            var invalidParameter = parameterNames.FirstOrDefault(x => !_validFileTypes.Contains(x));
            if (invalidParameter != null)
                return (false, HelperFunctionResources.script_parameter_type + invalidParameter + HelperFunctionResources.script_parameter_type2 + string.Join(HelperFunctionResources.TO, _validFileTypes));
            return (true, null);
        }
    }
}
