namespace AutomationModule.Helper
{
    /// <summary>
    /// Constants of the script runs: the shell that runs a command line, and the texts around it.
    /// </summary>
    public static class Constants
    {
        public const string SystemController = "cmd.exe";

        /// <summary>Starts the command line that follows it; the command is closed by <see cref="SingleQuote"/>.</summary>
        public const string CmdEcho = "/S /C \"";

        public const string SingleQuote = "\"";

        public const string ExecutingCommand = "Executing command:";

        public const string ResponseFromCmd = "Response from cmd: ";

        public const string ErrorFromCmd = "Error from cmd: ";

        /// <summary>The parameter that gives a script the host application's version.</summary>
        public const string MagicsVersion = "magics_version";

        /// <summary>The processor whose icon runs the favourite script.</summary>
        public const string IDCAD_SCRIPT = ProcessorIds.Favorite;

        public const string WFA_XML_DEFINITION_FILE_NAME = "WFA.Definition.xml";
    }
}
