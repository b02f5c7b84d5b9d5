/*
 * Builds and parses command-line switches of the form -name or /name with an optional :value. The
 * Match, Get and Unform methods split a received switch into its name and value. The FormParameter
 * overloads build switches, and AppendArgument and Compose join arguments into one command line
 * with quoting and escaping.
 */
namespace Nordeno.PluginSystem
{
	using System;
	using System.Globalization;
	using System.Linq;


	public static class CommandLineUtilities
	{
		public static bool IsParameter(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			// A bare "-" or "/" is not a switch; at least one name character must follow the
			// prefix.
			return (name.Length >= 2) && ((name[0] == '-') || (name[0] == '/'));
		}

		public static bool MatchParameter(string actual, string expected)
		{
			if (actual == null)
			{
				throw new ArgumentNullException("actual");
			}

			if (expected == null)
			{
				throw new ArgumentNullException("expected");
			}

			if (IsParameter(actual))
			{
				var index = actual.IndexOf(':');

				// Only the text between the prefix and the first colon is compared, ignoring case.
				// For example, "-Out:file.txt" against "out": the colon is at 4, Substring(1, 3)
				// is "Out", so the result is true.
				return index != -1
					? String.Compare(actual.Substring(1, index - 1), expected, StringComparison.OrdinalIgnoreCase) == 0
					: String.Compare(actual.Substring(1), expected, StringComparison.OrdinalIgnoreCase) == 0;
			}

			return false;
		}

		public static string GetParameterValue(string value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			var index = value.IndexOf(':');
			if (index == -1)
			{
				return null;
			}

			value = value.Substring(index + 1);
			if (String.IsNullOrEmpty(value))
			{
				return null;
			}
			
			// A quoted value must also end with a quote, and both quotes are stripped. For
			// example, "-p:\"a b\"" gives a b.
			if (value[0] == '"')
			{
				if (value.Last() != '"')
				{
					throw new ArgumentException("Missing ending double quotation mark.");
				}
				
				return value.Substring(1, value.Length - 2);
			}

			return value;
		}

		public static string UnformParameter(string name)
		{
			return name.Substring(1);
		}

		public static string FormParameter(string name)
		{
			return '-' + name;
		}

		/// <summary>
		/// Values that are empty or contain whitespace are quoted. For example, ("dir", "a b")
		/// gives -dir:"a b", and ("n", 5) gives -n:5 because formatting uses the invariant culture.
		/// </summary>
		public static string FormParameter(string name, object value)
		{
			if (value == null)
			{
				return FormParameter(name);
			}

			var valString = value.ToString();

			return valString.Length == 0 || valString.Any(c => Char.IsWhiteSpace(c))
				? String.Format(CultureInfo.InvariantCulture, "-{0}:\"{1}\"", name, valString)
				: String.Format(CultureInfo.InvariantCulture, "-{0}:{1}", name, valString);
		}

		public static void ThrowBadParameter(string name)
		{
			throw new Exception(String.Format(CultureInfo.CurrentCulture, "Unexpected parameter \"{0}\".", name));
		}

		public static string AppendArgument(string commandLine, string argument)
		{
			if (commandLine == null)
			{
				throw new ArgumentNullException("commandLine");
			}

			if (argument == null)
			{
				throw new ArgumentNullException("argument");
			}

			// Escape the double quotes.
			argument = argument.Replace("\"", "\\\"");

			// Add a delimiter before the argument if required.
			var last = commandLine.LastOrDefault();
			// A separator is added only when the line is non-empty and does not already end in a
			// space or tab.
			if (commandLine.Length != 0 && last != Convert.ToChar(' ') && last != Convert.ToChar('\t'))
			{
				commandLine += Convert.ToChar(' ');
			}

			// Enclose the argument in double quotes if required.
			if (argument.Length == 0)
			{
				commandLine += '\"' + argument + '\"';
			}
			else if (argument.Contains(' ') || argument.Contains('\t'))
			{
				// Calculate the number of backslashes at the end of the string.
				var counter = 0;
				// This counts trailing backslashes. For example, C:\My Dir\ has one, which is
				// doubled to give "C:\My Dir\\", so the closing quote is not read as escaped.
				for (var i = argument.Length - 1; i >= 0 && argument[i] == '\\'; --i)
				{
					++counter;
				}

				// Double them, so that the closing double quotes are not escaped.
				commandLine += '\"' + argument + new string('\\', counter) + '\"';
			}
			else
			{
				commandLine += argument;
			}

			return commandLine;
		}

		public static string Compose(System.Collections.Generic.IEnumerable<string> args)
		{
			// Folds each argument into an accumulating line through AppendArgument, starting from
			// an empty string.
			return args.Any() ? args.Aggregate(String.Empty, AppendArgument) : String.Empty;
		}
	}
}
