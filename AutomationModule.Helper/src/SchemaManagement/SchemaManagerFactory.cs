using System.IO;
using System.Threading.Tasks;

namespace AutomationModule.Helper.SchemaManagement
{
    /// <inheritdoc />
    public class SchemaManagerFactory : ISchemaManagerFactory
    {
        /// <summary>
        /// Erstellt einen SchemaManager, wenn das JSON Schema in einer Datei vorliegt
        /// </summary>
        /// <param name="pathOfSchema">Der Pfad zum JSON-Schema</param>
        /// <param name="validate">Option zur Überprüfung, ob das Schema valide ist</param>
        /// <returns>Den SchemaManager für das jeweilige Schema</returns>
        public async Task<ISchemaManager> Create(string pathOfSchema, bool validate = false)
        {
            using (var file = File.OpenRead(pathOfSchema))
            {
                return await SchemaManager.Create(file, validate);
            }
        }

        /// <summary>
        /// Erstellt einen SchemaManager, wenn das JSON Schema in einer Content-Variable vorliegt
        /// </summary>
        /// <param name="content">Das JSON-Schema als string</param>
        /// <param name="validate">Option zur Überprüfung, ob das Schema valide ist</param>
        /// <returns>Den SchemaManager für das jeweilige Schemas</returns>
        public async Task<ISchemaManager> CreateFromFileContent(string content, bool validate = false)
        {
            return await SchemaManager.CreateFromContent(content,validate);
        }

        /// <summary>
        /// Erstellt einen SchemaManager, wenn das JSON Schema in einem Stream vorliegt
        /// </summary>
        /// <param name="streamOfSchema">Der Stream des Schemas</param>
        /// <param name="validate">Option zur Überprüfung, ob das Schema valide ist</param>
        /// <returns>Den SchemaManager für das jeweilige Schemas</returns>
        public async Task<ISchemaManager> Create(Stream streamOfSchema, bool validate = false)
        {
            return await SchemaManager.Create(streamOfSchema,validate);
        }
    }
}
