/*
 * Builds Windows cmd command lines: one that changes into the script's folder and runs the script
 * with positional arguments followed by "--key value" options, and one that force-kills a process
 * by image name. String option values are wrapped in double quotes and escaped, while other values
 * are written as their default text form through interpolation.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace AutomationModule.Helper.CommandExecution;

public class CmdCreator : ICmdCreator
{
    public string GetCmdForRunningScript(string pythonScript, Dictionary<string, object> parameters, params string[] arguments)
    {
        var argumentsString = string.Join(" ", arguments);
        var parametersString = GetParameterString(parameters);

        // The literal `" --quiet` suffix is stripped first so the directory is taken from the
        // script path rather than from the trailing switch.
        string venvPath = Path.GetDirectoryName(pythonScript.Replace("\" --quiet", ""));

        // The /d switch lets cd also change the current drive when the script lives on another
        // drive.
        var changeDirectoryCommand = "cd /d " + venvPath;

        return changeDirectoryCommand + " && " + pythonScript + " " + argumentsString + " " + parametersString;
    }

    public string GetCmdForCancelScriptExecution(string executableFile)
    {
        return $@"taskkill /f /im {executableFile}";
    }

    private static string GetParameterString(Dictionary<string, object> parameters)
    {
        // For {"name": "x y", "count": 3} this yields `--name "x y" --count 3`, because only
        // string values get the surrounding quotes.
        var parameterAssignments = parameters.Select(parameter => $"--{parameter.Key} {QuoteFilePathParameter(parameter.Value)}{FormatParameterValue(parameter.Value)}{QuoteFilePathParameter(parameter.Value)}");
        return string.Join(" ", parameterAssignments);
    }

    private static object FormatParameterValue(object value)
    {
        return value is string text ? EscapeQuotedText(text) : value;
    }

    /// <summary>
    /// Applies the Windows argument-quoting rules: backslashes directly before a quote are doubled
    /// and the quote becomes `""`, while other backslashes stay as they are.
    /// </summary>
    private static string EscapeQuotedText(string text)
    {
        var builder = new StringBuilder(text.Length);
        var backslashes = 0;
        foreach (var character in text)
        {
            if (character == '\\')
            {
                backslashes++;
                continue;
            }

            if (character == '\"')
            {
                // For input a\"b this writes a\\""b, so the backslashes stay literal and the quote
                // does not end the quoted value.
                builder.Append('\\', backslashes * 2);
                builder.Append("\"\"");
            }
            else
            {
                builder.Append('\\', backslashes);
                builder.Append(character);
            }

            backslashes = 0;
        }

        // Trailing backslashes are doubled so they cannot escape the closing quote added
        // afterwards, for example C:\dir\ becomes C:\dir\\.
        builder.Append('\\', backslashes * 2);
        return builder.ToString();
    }

    internal static string QuoteFilePathParameter(object value)
    {
        return value is string
                   ? '\"'.ToString()
                   : string.Empty;
    }
}
