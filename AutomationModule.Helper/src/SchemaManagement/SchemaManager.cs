using AutomationModule.Helper.Model;
using Newtonsoft.Json;
using NJsonSchema;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace AutomationModule.Helper.SchemaManagement
{
    public class SchemaManager : ISchemaManager
    {
        private readonly JsonSchema _jsonSchema;
        private readonly string _rawSchema;

        private SchemaManager(JsonSchema jsonSchema,string rawSchema)
        {
            _jsonSchema = jsonSchema;
            _rawSchema = rawSchema;
        }

        /// <summary>
        /// Kreiert einen SchemaManager asynchron basierend auf einem JSON-String.
        /// </summary>
        /// <param name="jsonFileContent">Der JSON-String des Schemas.</param>
        /// <param name="validate">Gibt an, ob das Schema validiert werden soll.</param>
        /// <returns>Den SchemaManager.</returns>
        public static async Task<SchemaManager> CreateFromContent(string jsonFileContent, bool validate)
        {
            JsonSchema jsonSchema = await JsonSchema.FromJsonAsync(jsonFileContent);

            SchemaManager schemaManager = new SchemaManager(jsonSchema, jsonFileContent);

            if (validate)
            {
                Validate(schemaManager);
            }

            return schemaManager;

        }

        /// <summary>
        /// Kreiert einen SchemaManager asynchron basierend auf einem FileStream.
        /// </summary>
        /// <param name="stream">FileStream des Schemas.</param>
        /// <param name="validate">Gibt an, ob das Schema validiert werden soll.</param>
        /// <returns>Den SchemaManager.</returns>
        public static async Task<SchemaManager> Create(Stream stream, bool validate = false)
        {
            string jsonString;
            using (StreamReader reader = new StreamReader(stream))
            {
                jsonString = reader.ReadToEnd();
            }

            JsonSchema jsonSchema = await JsonSchema.FromJsonAsync(jsonString);

            SchemaManager schemaManager = new SchemaManager(jsonSchema, jsonString);

            if (validate)
            {
                Validate(schemaManager);
            }

            return schemaManager;
        }

        /// <summary>
        /// Wendet die PropertyFile Einstellungen aus der Json in die PropertyDefinition(Contract.InputFile und Contract.OutputModelFile) des Schemas an.
        /// </summary>
        /// <param name="schemaDefinition">Schema der bearbeitet werden soll.</param>
        private static void ApplyPropertyFile(SchemaDefinition schemaDefinition)
        {
            foreach (KeyValuePair<string, PropertyDefinition> property in schemaDefinition.Contract.ParameterSchema.Properties)
            {
                string key = property.Key;
                if (schemaDefinition.Contract.InputFiles.TryGetValue(key, out InputFile inputFile))
                {
                    property.Value.FileDescription = inputFile;
                }
                if (schemaDefinition.Contract.OutputFiles.TryGetValue(key, out OutputModelFile outputFile))
                {
                    PropertyDefinition pd = property.Value;
                    pd.FileDescription = new InputFile() { Type = outputFile.Type, Format = outputFile.Format, IsAssemblyIn = true };
                }
            }
        }

        /// <summary>
        /// Überprüft das Schema auf korrektheit. PropertyFile eigenschaften werden nicht berücksichtigt.
        /// </summary>
        /// <param name="sm">Schema</param>
        private static void Validate(SchemaManager sm)
        {
            try
            {
                SchemaDefinition sd = sm.GetSchemaDefinition(false);

                if (sd.Contract == null)
                {
                    throw new InvalidDataException("Der contracttyp: ");
                }

                if (sd.Id == null || sd.SchemaVersion == null)
                {
                    throw new InvalidDataException("Die Felder 'iDeviceDescriptionVersion und 'schemaVersion' müssen vom Typ 'Integer' sein");
                }

                if (sd.Name == null || sd.Version == null)
                {
                    throw new InvalidDataException("Die Felder 'name' und 'version' dürfen nicht der Datentyp 'Null' sein");
                }

                if (sd.FileName == null)
                {
                    throw new InvalidDataException("Das Feld 'fileName' darf nicht der Datentyp 'Null' sein");
                }

                string contractParameterStructure = sd.Contract.InputFiles["input"].Format.ToLowerInvariant();
                string contractDescriptionStructure = sd.Contract.OutputFiles["output"].Format.ToLowerInvariant();

                if (contractParameterStructure != "csv" || contractDescriptionStructure != "csv")
                {
                    throw new InvalidDataException("Für den contract ist als Format: 'csv' vorgesehen. Andere Eingaben sind nicht zulässig");
                }

                if (sd.Contract.ParameterSchema.Properties == null)
                {
                    throw new InvalidDataException("ParameterSchema->Properties dürfen nicht null sein. Es müssen mindestens zwei Eingabe Parameter im ParameterSchema vorhanden sein.");
                }

                if (!sd.Contract.ParameterSchema.Properties.All(p => (ValidatePropertyDefinitionTypes(p.Value))))
                {
                    throw new InvalidDataException("als Eingabe Typen für die Parameter sind nur 'integer', 'double' oder 'string' erlaubt.");
                }

                if (!sd.Contract.ParameterSchema.Properties.All(p => ValidatePropertyDefinitionNaming(p.Key)))
                {
                    throw new InvalidDataException("ParameterSchema->Properties dürfen nur die Buchstaben aus [a-z], die Zahlen [0-9] und [_] enthalten.");
                }

                if (!sd.Contract.ParameterSchema.Required.All(r => sd.Contract.ParameterSchema.Properties.Any(p => p.Key == r)))
                {
                    throw new InvalidDataException("Die Framework Unterstützung befindet sich noch im Aufbau. Daher sind in der 'Required' Collection noch keine zusätzliche Parameter zulässig.");
                }

                if (sd.Contract.ParameterSchema.Properties.Where(p => sd.Contract.ParameterSchema.Required.Contains(p.Key) && p.Value.Default == null &&
                    p.Value.Type.ToLower() == SchemaKeyWords.FileType).Any(p => p.Value.Properties[SchemaKeyWords.Description]?.Default == null))
                {
                    throw new InvalidDataException("Input/Output Datentypen dürfen nicht der Datentyp: 'Null' sein.");
                }

                if (sd.Contract.ParameterSchema.Properties.Where(p => sd.Contract.ParameterSchema.Required.Contains(p.Key) && p.Value.Default == null &&
                    p.Value.Type.ToLower() != SchemaKeyWords.FileType).Any())
                {
                    throw new InvalidDataException("Input/Output Parameter dürfen nicht der Datentyp: 'Null' sein.");
                }
            }
            catch (Exception ex)
            {
                throw new InvalidDataException(ex.Message, ex);
            }

        }

        /// <summary>
        /// Überprüft ein PropertyDefinition auf die korrekte Deklaration.
        /// </summary>
        /// <param name="pd">PropertyDefinition.</param>
        /// <returns>True, das PropertyDefinition ist korrekt. False, das PropertyDefinition ist nicht korrekt.</returns>
        private static bool ValidatePropertyDefinitionTypes(PropertyDefinition pd)
        {
            if (pd.Type != SchemaKeyWords.StringType && pd.Type != SchemaKeyWords.ObjectType && pd.Type != SchemaKeyWords.ArrayType
                && pd.Type != SchemaKeyWords.FileType)
            {
                return false;
            }

            if (pd.Type == SchemaKeyWords.FileType && !ValidateFileProperty(pd))
            {
                return false;
            }
            if (pd.ExclusiveMaximum != null)
            {
                if (pd.Maximum != null)
                {
                    return false;
                }
            }
            if (pd.ExclusiveMinimum != null)
            {
                if (pd.Minimum != null)
                {
                    return false;
                }
            }

            return true;
        }

        private static bool ValidatePropertyDefinitionNaming(string parameterName)
        {
            return IsUnderlineOrLowercase(parameterName) && AllLettersAreInLowerCaseOrUnderline(parameterName);
        }

        private static bool ValidateFileProperty(PropertyDefinition pd)
        {
            if (pd.Properties?.Count != 2)
            {
                return false;
            }

            bool filenameFound = pd.Properties.TryGetValue(SchemaKeyWords.Filename, out PropertyDefinition filename);
            bool descriptionFound = pd.Properties.TryGetValue(SchemaKeyWords.Description, out PropertyDefinition description);

            if (!filenameFound || !descriptionFound)
            {
                return false;
            }

            if (filename.Type != SchemaKeyWords.StringType || string.IsNullOrEmpty(filename.Default?.ToString()) || !ValidatePropertyDefinitionTypes(description))
            {
                return false;
            }

            if (description.Type != SchemaKeyWords.ObjectType || !ValidatePropertyDefinitionTypes(description))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Überprüft asynchron, ob der übergebene contentStream dem JSON-Schema entspricht.
        /// </summary>
        /// <param name="contentStream">FileStream des Contents, der validiert werden soll.</param>
        /// <returns>Liste von Fehlern, die beim Validieren aufgetreten sind.</returns>
        public async Task<List<string>> Validate(Stream contentStream)
        {
            using (var stream = new StreamReader(contentStream))
            {
                string json = await stream.ReadToEndAsync();
                return this._jsonSchema.Validate(json).Select(a => a.ToString()).ToList();
            }
        }

        /// <summary>
        /// Setzt die Eigenschaft "IsRequired" für einen Slot-Type, falls der Parameter in der Required-Collection gespeichert ist.
        /// </summary>
        /// <param name="schemaDefinition">Schema-Definition</param>
        private static void SetRequiredAttribute(SchemaDefinition schemaDefinition)
        {
            string[] requiredParametersInConfigFile = schemaDefinition?.Contract?.ParameterSchema?.Required;

            if (requiredParametersInConfigFile == null)
            {
                return;
            }

            foreach (string requiredSlot in requiredParametersInConfigFile)
            {
                if (schemaDefinition.Contract.ParameterSchema.Properties.TryGetValue(requiredSlot, out PropertyDefinition parameterValues))
                {
                    parameterValues.IsRequired = true;
                }
            }
        }

        /// <summary>
        /// Konvertiert die JSON-Schema-Datei zu einem Schema-Objekt.
        /// </summary>
        /// <param name="propertyFilesSet">Wenn wahr, werden die Werte der propertyFile Description-Keyword in den InputFiles/OutputModelFiles hineingesetzt, falls vorhanden.</param>
        /// <returns>JSON-Schema-Objekt.</returns>
        public SchemaDefinition GetSchemaDefinition(bool propertyFilesSet = true)
        {
            var schemaDefinition = JsonConvert.DeserializeObject<SchemaDefinition>(this._rawSchema);
            SetRequiredAttribute(schemaDefinition);

            if (propertyFilesSet)
            {
                ApplyPropertyFile(schemaDefinition);
            }

            return schemaDefinition;
        }

        /// <summary>
        /// Überprüft ob alle Buchstaben des ParameterSchema.Properties Schlüssels klein geschrieben ( [a-z] ), Ziffern ( [0-9] ) oder Unterstrich ( [_]) sind.
        /// </summary>
        /// <param name="parameterName">Parametername.</param>
        /// <returns>True, alle Buchstaben sind entweder [a-z], [0-9] oder [_]. False, wenn nicht alle Buchstaben [a-z], [0-9] oder [_] sind.</returns>
        private static bool AllLettersAreInLowerCaseOrUnderline(string parameterName)
        {
            return parameterName.All(c =>
            {
                if (c == '_')
                {
                    return true;
                }
                if (c >= 'a' && c <= 'z')
                {
                    return true;
                }
                if (c >= '0' && c <= '9')
                {
                    return true;
                }
                return false;
            });
        }

        /// <summary>
        /// Überprüft ob parameterName mit einem Unterstrich [_] oder einem Buchstaben [a-z] beginnt.
        /// Es wird nach dem Wert an Stelle [0] geprüft.
        /// </summary>
        /// <param name="parameterName">Parametername.</param>
        /// <returns>True, parameterName startet mit einem Unterstrich [_] oder einem Buchstaben [a-z]. False, wenn parameterName nicht mit einem Unterstrich [_] oder einem Buchstaben [a-z] beginnt. </returns>
        private static bool IsUnderlineOrLowercase(string parameterName)
        {
            return parameterName[0] == '_' || (parameterName[0] >= 'a' && parameterName[0] <= 'z');
        }
    }
}
