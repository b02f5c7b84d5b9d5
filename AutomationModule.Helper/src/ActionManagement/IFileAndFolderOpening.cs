/*
 * Declares a factory contract that turns a string-keyed parameter dictionary and a
 * SchemaDefinition into an IFileOrFolderOpening action.
 */
using AutomationModule.Helper.Model;

namespace AutomationModule.Helper.ActionManagement
{
    public interface IFileAndFolderOpening
    {
        IFileOrFolderOpening CreateAction(System.Collections.Generic.Dictionary<string, object> parameters, AutomationModule.Helper.Model.SchemaDefinition schemaDefinition);
    }
}
