using AutomationModule.Helper.Model;
using System.Collections.Generic;
using System.Windows.Controls;
namespace AutomationModule.Helper.SchemaManagement
{
    public class SchemaDataAnalysis : ISchemaDataAnalysis
    {
        public static bool NeedsToBeShown(KeyValuePair<string, PropertyDefinition> keyValuePair)
        {
            var key = keyValuePair.Key;
            return key != HelperFunctionResources.key_outputJson && key != HelperFunctionResources.key_inputCsv;
        }
    }
}
