/*
 * Contract that asynchronously checks schema content from a stream against a script file name and
 * returns a validity flag and a file name.
 */
using System.IO;
using System.Threading.Tasks;

namespace AutomationModule.Helper.SchemaManagement
{
    public interface ISchemaContentValidator
    {
        Task<(bool isValid, string fileName)> Validate(Stream schemaContent, string pythonFileName);
    }
}
