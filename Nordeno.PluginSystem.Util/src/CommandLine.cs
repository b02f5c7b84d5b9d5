/*
 * Turns the process argument array into one command plus its options, exposed through read-only
 * properties. The constructor walks the arguments with a single shared enumerator. The first
 * argument selects the command in ParseCommand, and each helper parser advances that same
 * enumerator to consume the value that follows. So each helper's MoveNext decides which argument
 * the next step sees. Missing or malformed values raise a plain Exception with a user-facing
 * message, and an empty argument array leaves Command at None.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Nordeno.PluginSystem.Util
{
    /// <summary>
    /// None is the zero value, so it is what Command holds when no argument was given.
    /// </summary>
    enum Command
    {
        None,
        Help,
        GetStatus,
        GetPlugin,
        AddPlugin,
        RemovePlugin,
        GetOperation,
        CancelOperation,
        SuspendOperation,
        ResumeOperation
    }

    internal sealed class CommandLine
    {
        public CommandLine(string[] args)
        {
            var argumentList = args.ToList();
            // Current is only valid after a successful first MoveNext, which is why ParseCommand
            // is reached only when at least one argument exists.
            using (IEnumerator<string> argumentEnumerator = argumentList.GetEnumerator())
            {
                if (argumentEnumerator.MoveNext()) // try to move to the first element.
                {
                    ParseCommand(argumentEnumerator);
                }
            }
        }

        public Command Command { get; private set; }

        public string Plugin { get; private set; }

        /// <summary>
        /// Set only by Cancel-, Get-, Resume- and Suspend-Operation when a trailing argument
        /// matches allSessions.
        /// </summary>
        public bool AllSessions { get; private set; }

        public bool AllOperations { get; private set; }

        /// <summary>
        /// Stays Guid.Empty when the operation argument is "*"; AllOperations is the flag that
        /// marks that case.
        /// </summary>
        public Guid OperationId { get; private set; }

        public bool Properties { get; private set; }

        /// <summary>
        /// Returns whether the current argument was the allSessions switch, so a caller can skip
        /// further checks on it; a non-matching argument is left untouched.
        /// </summary>
        private bool TryParseAllSessions(IEnumerator<string> argumentEnumerator)
        {
            if (CommandLineUtilities.MatchParameter(argumentEnumerator.Current, "allSessions"))
            {
                AllSessions = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Consumes the argument after Add-Plugin as-is; arguments after it are not read.
        /// </summary>
        private void ParsePluginDefinitionPath(IEnumerator<string> argumentEnumerator)
        {
            if (!argumentEnumerator.MoveNext())
            {
                throw new Exception("Missing plug-in definition path.");
            }
            Plugin = argumentEnumerator.Current;
        }

        /// <summary>
        /// Stores the next argument in the same Plugin property the path parser uses, without any
        /// validation.
        /// </summary>
        private void ParsePluginId(IEnumerator<string> argumentEnumerator)
        {
            if (!argumentEnumerator.MoveNext())
            {
                throw new Exception("No plug-in specified.");
            }
            Plugin = argumentEnumerator.Current;
        }

        /// <summary>
        /// Reads the argument after the command: "*" sets AllOperations, otherwise it must parse as
        /// a Guid, so "Cancel-Operation abc" throws "Invalid operation identifier.".
        /// </summary>
        private void ParseOperationId(IEnumerator<string> argumentEnumerator)
        {
            if (!argumentEnumerator.MoveNext())
            {
                throw new Exception("No operation specified.");
            }

            if (argumentEnumerator.Current == "*")
            {
                AllOperations = true;
            }
            else
            {
                Guid id;
                if (!Guid.TryParse(argumentEnumerator.Current, out id))
                {
                    throw new Exception("Invalid operation identifier.");
                }
                OperationId = id;
            }
        }

        /// <summary>
        /// Expects the enumerator to sit on the first argument. Command names are compared
        /// ordinally ignoring case, so "get-status" and "GET-STATUS" both select GetStatus.
        /// </summary>
        private void ParseCommand(IEnumerator<string> argumentEnumerator)
        {
            string currentArgument = argumentEnumerator.Current;

            if ((currentArgument == "?") || CommandLineUtilities.MatchParameter(currentArgument, "?"))
            {
                Command = Command.Help;
            }
            else if (string.Compare(currentArgument, "Add-Plugin", StringComparison.OrdinalIgnoreCase) == 0)
            {
                Command = Command.AddPlugin;
                ParsePluginDefinitionPath(argumentEnumerator);
            }
            else if (string.Compare(currentArgument, "Cancel-Operation", StringComparison.OrdinalIgnoreCase) == 0)
            {
                Command = Command.CancelOperation;
                ParseOperationId(argumentEnumerator);
                // With the id consumed, the remaining arguments are scanned, and any that do not
                // match allSessions are skipped without error.
                while (argumentEnumerator.MoveNext()) // move to the next argument
                {
                    TryParseAllSessions(argumentEnumerator);
                }
            }
            else if (string.Compare(currentArgument, "Get-Operation", StringComparison.OrdinalIgnoreCase) == 0)
            {
                Command = Command.GetOperation;
                ParseOperationId(argumentEnumerator);
                // Example: Get-Operation * followed by arguments matching allSessions and
                // properties sets AllOperations, AllSessions and Properties to true, while
                // OperationId stays Guid.Empty.
                while (argumentEnumerator.MoveNext()) // move to the next argument
                {
                    if (TryParseAllSessions(argumentEnumerator)) continue;
                    if (CommandLineUtilities.MatchParameter(argumentEnumerator.Current, "properties"))
                    {
                        Properties = true;
                    }
                }
            }
            else if (string.Compare(currentArgument, "Get-Plugin", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Get-Plugin and Get-Status take no further arguments; anything after the command
                // name is not read.
                Command = Command.GetPlugin;
            }
            else if (string.Compare(currentArgument, "Get-Status", StringComparison.OrdinalIgnoreCase) == 0)
            {
                Command = Command.GetStatus;
            }
            else if ((string.Compare(currentArgument, "Help", StringComparison.OrdinalIgnoreCase) == 0) || CommandLineUtilities.MatchParameter(currentArgument, "Help"))
            {
                // Help is accepted both as a bare word and in the parameter form MatchParameter
                // recognises, as with "?" above.
                Command = Command.Help;
            }
            else if (string.Compare(currentArgument, "Remove-Plugin", StringComparison.OrdinalIgnoreCase) == 0)
            {
                Command = Command.RemovePlugin;
                ParsePluginId(argumentEnumerator);
            }
            else if (string.Compare(currentArgument, "Resume-Operation", StringComparison.OrdinalIgnoreCase) == 0)
            {
                Command = Command.ResumeOperation;
                ParseOperationId(argumentEnumerator);
                while (argumentEnumerator.MoveNext()) // move to the next argument
                {
                    TryParseAllSessions(argumentEnumerator);
                }
            }
            else if (string.Compare(currentArgument, "Suspend-Operation", StringComparison.OrdinalIgnoreCase) == 0)
            {
                Command = Command.SuspendOperation;
                ParseOperationId(argumentEnumerator);
                while (argumentEnumerator.MoveNext()) // move to the next argument
                {
                    TryParseAllSessions(argumentEnumerator);
                }
            }
            else
            {
                // Any first argument not matched above ends parsing with this exception.
                throw new Exception(string.Format(CultureInfo.CurrentCulture, "Unknown command \"{0}\".", currentArgument));
            }
        }
    }
}
