/*
 * Factory contract that asynchronously produces an ISchemaManager from raw content, a file path or
 * a stream.
 */
using System.IO;
using System.Threading.Tasks;

namespace AutomationModule.Helper.SchemaManagement
{
    public interface ISchemaManagerFactory
    {
        /// <summary>
        /// In all three overloads validate defaults to false; callers pass true to request
        /// validation.
        /// </summary>
        Task<ISchemaManager> CreateFromFileContent(string content, bool validate = false);
        Task<ISchemaManager> Create(string pathOfSchema, bool validate = false);
        Task<ISchemaManager> Create(Stream streamOfSchema, bool validate = false);

    }
}
