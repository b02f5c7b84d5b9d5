/*
 * Holds the outcome of an operation run by ProgressDialog: a cancellation flag, an error or the
 * returned value, plus the last console text passed to Update.
 */
using System;
using System.ComponentModel;

namespace AutomationModule.XamlTools
{
  public class ProgressDialogResult
  {
    private object resultValue;
    public object Result { get => resultValue; private set => resultValue = value; }

    private bool cancelled;
    public bool Cancelled { get => cancelled; set => cancelled = value; }

    private Exception error;
    public Exception Error { get => error; private set => error = value; }

    private string content;
    public string Content { get => content; set => content = value; }

    public bool OperationFailed => Error != null;

    public ProgressDialogResult() { }

    /// <summary>
    /// Cancelled takes precedence over Error, and Result is read only when neither is set, because
    /// RunWorkerCompletedEventArgs.Result throws in those cases.
    /// </summary>
    public ProgressDialogResult(RunWorkerCompletedEventArgs e)
    {
      if (e.Cancelled)
      {
        Cancelled = true;
      }
      else if (e.Error != null)
      {
        Error = e.Error;
      }
      else
      {
        Result = e.Result;
      }
    }
  }
}
