/*
 * Settings for a picker control: its name and format, whether it selects a file or a folder,
 * whether it is required, and whether it is intended as output.
 */
using System;

namespace AutomationModule.Helper.Model
{
    public enum SelectionType
    {
        File,
        Folder
    }

    public interface IFileFolderDialogControl
    {
        string Name { get; set; }
        string Format { get; set; }
        SelectionType Type { get; set; }
        bool IsRequired { get; set; }
        bool IntendedAsOutput { get; set; }
    }
}
