/*
 * Wraps plugin calls so that a PluginException turns into a fallback value, optionally passing its
 * help instruction to a callback, while any other exception is rethrown as
 * InvalidOperationException. Every overload ends in the one that takes an explicit default.
 */
using System;

using Nordeno.UI.MVVM;

namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
  internal static class PluginExtensions
  {
    public static T Try<T>(Func<T> action, Action<string> showHelp = null)
    {
      return Try(action, default(T), showHelp);
    }

    public static string Try(Func<string> action, Action<string> showHelp = null)
    {
      // Strings fall back to empty rather than null, so callers can use the result directly.
      return Try(action, "", showHelp);
    }

    public static void Try(Action action, Action<string> showHelp = null)
    {
      Try(action.Void(), showHelp);
    }

    public static T Try<T>(Func<T> action, T @default, Action<string> showHelp = null)
    {
      try
      {
        return action();
      }
      catch (PluginException exception)
      {
        // Help is shown only when the exception carries an instruction and a callback was given;
        // in both cases the default is returned.
        if (exception.CanHelpUser && showHelp != null)
        {
          showHelp(exception.HelpInstruction);
        }

        return @default;
      }
      catch (Exception exception)
      {
        throw new InvalidOperationException($"Unhandled exception '{exception.Message}'.", exception);
      }
    }

    public static T TryGet<T>(this IPlugin plugin, Func<Licensing.IPlugin, T> get, T @default = default)
    {
      // No showHelp is passed, so help instructions raised here are dropped.
      return Try(() => get(plugin), @default);
    }
  }
}
