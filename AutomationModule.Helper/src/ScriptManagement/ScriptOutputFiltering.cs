/*
 * Pulls info, warning and error messages out of script output text. Only lines starting with the
 * return-line prefix are kept. For each severity, it collects the text after the last occurrence
 * of that severity's separator on each line and joins the pieces with newlines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nordeno.PluginSystem.Plugin.Helper;
namespace AutomationModule.Helper.ScriptManagement
{
    public class ScriptOutputFiltering : IScriptOutputFiltering
    {
        private readonly IPluginLogger _pluginLogger;
        public ScriptOutputFiltering(IPluginLogger pluginLogger)
        {
            _pluginLogger = pluginLogger;
        }
        public ScriptOutputForPlugin Filter(string content)
        {
            _pluginLogger.Info(HelperFunctionResources.entering_Filter_function);
            // Splits on Environment.NewLine only, so text using another line break stays one line
            // and only its start is checked.
            var pyReturnLines = content.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Where(x => x.StartsWith(HelperFunctionResources.py_return_line)).ToList();
            return new ScriptOutputForPlugin
            {
                Info = GetMessage(pyReturnLines, HelperFunctionResources.SEPERATOR_INFO),
                Warning = GetMessage(pyReturnLines, HelperFunctionResources.SEPERATOR_WARNING),
                Error = GetMessage(pyReturnLines, HelperFunctionResources.SEPERATOR_ERROR)
            };
        }
        private static string GetMessage(IEnumerable<string> lines, string seperator)
        {
            var splittedLines = lines.Select(line => new
            {
                Line = line,
                SpecialMessage = GetSpecialMessageForLine(line, seperator)
            }).Where(x => x.SpecialMessage != null).Select(x => x.SpecialMessage);
            var joinedMessage = string.Join(Environment.NewLine, splittedLines);
            // Short results are dropped: a single "ok" (length 2) gives empty, while "ab" and "c"
            // joined with a two-character newline reach length 5 and are kept.
            if (joinedMessage.Length <= 3)
                return string.Empty;
            return joinedMessage;
        }
        private static string GetSpecialMessageForLine(string line, string seperator)
        {
            var split = line.Split(new[] { seperator }, StringSplitOptions.None);
            // Null when the separator is absent, since splitting then yields a single piece.
            return split.Length <= 1 ? null : split.Last();
        }
    }
    public class ScriptOutputForPlugin
    {
        public string Info { get; internal set; }
        public string Warning { get; internal set; }
        public string Error { get; internal set; }
    }
}
