/*
 * Reads the main script file name from a JSON definition file, and turns a package signature check
 * result into text taken from string resources. The two methods are independent and keep no state.
 */
using AutomationModule.Helper.Model;
using AutomationModule.Helper.PackageManagement;
using Newtonsoft.Json;
using PluginSystem.Properties;
using System.IO;

namespace AutomationModule.Helper.ScriptManagement
{
    public static class ScriptManager
    {
        public static string ExtractMainPythonScriptFromJsonParam(string path)
        {
            string scriptFile = string.Empty;

            // The path is lower-cased before the suffix check, and a null path throws here. Any
            // other suffix returns an empty string without reading the file.
            if (path.ToLower().EndsWith(Resources.DEF_JSON))
            {
                SchemaDefinition scriptDef = JsonConvert.DeserializeObject<SchemaDefinition>(File.ReadAllText(path));
                scriptFile = scriptDef.FileName;
            }
            return scriptFile;
        }

        public static string GetDescription(SignatureValidationResult validationResult, string path)
        {
            string retVal;

            switch (validationResult)
            {
                case SignatureValidationResult.FileNotFound:
                    retVal = Resources.DESCR_FILE_NOT_FOUND;
                    break;
                case SignatureValidationResult.NoSignature:
                    retVal = Resources.DESCR_NO_SIGNATURE;
                    break;
                case SignatureValidationResult.InvalidSignature:
                    retVal = Resources.DESCR_INVALID_SIGNATURE;
                    break;
                case SignatureValidationResult.ValidSignature:
                    // Only a valid signature names the file: its name without the directory goes
                    // between two resource parts, so scripts/pkg.zip inserts pkg.zip.
                    retVal = Resources.DESCR_VALID_SIGNATURE_P1 + Path.GetFileName(path) + Resources.DESCR_VALID_SIGNATURE_P2;
                    break;
                // Any value not listed above, including an undefined number cast to the enum, gets
                // the unknown description.
                default:
                    retVal = Resources.DESCR_UNKNOWN;
                    break;
            }

            return retVal;
        }
    }
}
