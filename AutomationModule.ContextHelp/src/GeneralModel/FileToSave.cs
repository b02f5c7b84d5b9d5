/*
 * File name paired with its raw byte content.
 */
namespace AutomationModule.ContextHelp.GeneralModel
{
    public class FileToSave
    {
        public string FileName { get; set; }
        public byte[] Content { get; set; }
    }
}
