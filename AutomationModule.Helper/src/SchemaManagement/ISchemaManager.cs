using AutomationModule.Helper.Model;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace AutomationModule.Helper.SchemaManagement
{
    public interface ISchemaManager
    {
        /// <summary>
        /// Use this function when constructing the schema manager with the constructor and not with the factory function
        /// </summary>
        Task<List<string>> Validate(Stream contentStream);
        /// <summary>
        /// Retrieves the scema defintion and loads the files initial
        /// </summary>
        SchemaDefinition GetSchemaDefinition(bool propertyFilesSet = true);
    }
}
