using AutomationModule.Helper.CommandExecution;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace AutomationModule.XamlTools
{
  /// <summary>
  /// Interaction logic for ProgressDialog.xaml
  /// </summary>
  public partial class ProgressDialog : Window, IStdObserver
  {
    private volatile bool doNotQuit = false;

    private double originalHeight = 300;
    private BackgroundWorker backgroundWorker = new BackgroundWorker();

    private ProgressDialogResult progressDialogResult = new ProgressDialogResult();

    private readonly IScriptExecutor scriptExecutor;

    private bool hasProgressBarSetMaximumBeenCalled = false;

    private readonly string name;

    public ProgressDialog(ProgressDialogSettings settings, IScriptExecutor scriptExecutor = null)
    {
      InitializeComponent();

      if (!settings.ShowProgressBarIndeterminate)
      {
        ProgressBar.Minimum = 0;
        ProgressBar.Maximum = settings.NumberOfSteps;
        ProgressBar.Value = 0;
      }

      //Default height of when sub label is OPENED
      originalHeight = 300;

      ProgressBar.IsIndeterminate = settings.ShowProgressBarIndeterminate;
      CancelButton.Visibility = settings.ShowCancelButton ? Visibility.Visible : Visibility.Collapsed;
      SubLabel.Visibility = CancelButton.Visibility;
      SubLabel.IsEnabled = settings.ShowCancelButton;
      Title = settings.OperationTitle;

      this.name = Path.GetFileName(settings.ExecutableFile);

      this.scriptExecutor = scriptExecutor;

      //If its the screen for adding/removing a file, set the progressdialog height to the smallest size i.e.. NO sub label/subscript box
      if (settings.OperationTitle == DialogTexts.ADD_REMOVE_HTM_FILE)
      {
        ProgressContent.Visibility = Visibility.Hidden;
        ProgressContent.IsEnabled = false;
        originalHeight = 160;
        Height = 160;
        Width = 400;
      }

      UpdateControlsFromProgressDialogType();
    }

    private void UpdateSubLabel(string label)
    {
      OperationLabel.Text = label;
    }

    private void UpdateStatusLabel(string status)
    {
      StatusLabel.Text = status;
    }

    /// <summary>
    /// Operation should be a lambda such as:
    /// () => { MethodOne; MethodTwo; }
    /// </summary> 
    private ProgressDialogResult Start(object operation)
    {
      if (operation == null)
      {
        throw new ArgumentNullException("operation is null");
      }

      progressDialogResult = new ProgressDialogResult();
      doNotQuit = true;
      backgroundWorker.WorkerReportsProgress = true;
      backgroundWorker.WorkerSupportsCancellation = true;
      //Do the work method once startBackorund worker is called.
      //Changes made here are not on the same thread as the UI thread so UI elemenets cannot be changed neccessarily...
      backgroundWorker.DoWork += (senderBgw, workArgs) =>
      {
        if (operation is Action action)
        {
          action();
        }
        else if (operation is Action<BackgroundWorker> actionWithBackgroundWorker)
        {
          actionWithBackgroundWorker(senderBgw as BackgroundWorker);
        }
        else if (operation is Action<BackgroundWorker, DoWorkEventArgs> actionWithBgwArgs)
        {
          actionWithBgwArgs(senderBgw as BackgroundWorker, workArgs);
        }
        else if (operation is Func<object> func)
        {
          workArgs.Result = func();
        }
        else if (operation is Func<BackgroundWorker, object> funcWithBW)
        {
          workArgs.Result = funcWithBW(senderBgw as BackgroundWorker);
        }
        else if (operation is Func<BackgroundWorker, DoWorkEventArgs, object> funcWithBWArgs)
        {
          workArgs.Result = funcWithBWArgs(senderBgw as BackgroundWorker, workArgs);
        }
        else
        {
          throw new InvalidOperationException(DialogTexts.INVALID_OPERATION);
        }
      };

      // The result of all the operations goes to this method...
      backgroundWorker.RunWorkerCompleted += (senderBgw, e) =>
      {
        progressDialogResult = new ProgressDialogResult(e);
        //When DoWork completes, progressDialogResults will be set to what it was sent to the method RunWorkerCompleted
        //which will contain the result of the operation in start.
        Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback((p) =>
        {
          doNotQuit = false;
          Close();
        }), null);
      };

      backgroundWorker.RunWorkerAsync();
      ShowDialog();

      return progressDialogResult;
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
      backgroundWorker.CancelAsync();

      if (backgroundWorker != null && backgroundWorker.WorkerSupportsCancellation)
      {
        UpdateStatusLabel(DialogTexts.CANCELLING);
        CancelButton.IsEnabled = false;
        scriptExecutor?.CancelScript(name);
        progressDialogResult.Cancelled = true;
        backgroundWorker.Dispose();
        backgroundWorker = null;
        doNotQuit = false;
        Close();
      }
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
      e.Cancel = doNotQuit;
    }


    /// <summary>
    /// Simple helper for displaying progress with a BackgoundWorker. The operation passed will be executed on a BackgoundWorker that
    /// is started before the method returns and disposed before it leaves. A WPF window is displayed to indicate ongoing progress which
    /// cannot be cancelled. Returns the result of the operation.
    /// </summary>
    internal static ProgressDialogResult Start
    (
      Window owner,
      string label,
      Action operation
    )
    {
      return Start(owner, label, (object)operation, null);
    }


    /// <summary>
    /// Simple helper for displaying progress with a BackgoundWorker. The operation passed will be executed on a BackgroundWorker that
    /// is started before the method returns and disposed before it leaves. A WPF window is displayed to indicate ongoing progress which
    /// cannot be cancelled. Returns the result of the operation.
    /// </summary>
    internal static ProgressDialogResult Start
    (
      Window owner,
      string label,
      Action operation,
      ProgressDialogSettings settings
    )
    {
      return Start(owner, label, (object)operation, settings);
    }

    /// <summary>
    /// Simple helper for displaying progress with a BackgoundWorker. The operation passed will be executed on a BackgroundWorker that
    /// is started before the method returns and disposed before it leaves. A WPF window is displayed to indicate ongoing progress which
    /// can be cancelled. Returns the result of the operation.
    /// </summary>
    internal static ProgressDialogResult Start
    (
      Window owner,
      string label,
      Action<BackgroundWorker> operation
    )
    {
      return Start(owner, label, (object)operation, null);
    }

    /// <summary>
    /// Simple helper for displaying progress with a BackgoundWorker. The operation passed will be executed on a BackgroundWorker that
    /// is started before the method returns and disposed before it leaves. A WPF window is displayed to indicate ongoing progress which
    /// can be cancelled. Returns the result of the operation.
    /// </summary>
    internal static ProgressDialogResult Start
    (
      Window owner,
      string label,
      Action<BackgroundWorker> operation,
      ProgressDialogSettings settings
    )
    {
      return Start(owner, label, (object)operation, settings);
    }

    /// <summary>
    /// Simple helper for displaying progress with a BackgoundWorker. The operation passed will be executed on a BackgroundWorker that
    /// is started before the method returns and disposed before it leaves. A WPF window is displayed to indicate ongoing progress which
    /// cannot be cancelled. Returns the result of the operation.
    /// </summary>
    internal static ProgressDialogResult Start
    (
      Window owner,
      string label,
      Action<BackgroundWorker, DoWorkEventArgs> operation
    )
    {
      return Start(owner, label, (object)operation, null);
    }

    /// <summary>
    /// Simple helper for displaying progress with a BackgoundWorker. The operation passed will be executed on a BackgroundWorker that
    /// is started before the method returns and disposed before it leaves. A WPF window is displayed to indicate ongoing progress which
    /// cannot be cancelled. Returns the result of the operation.
    /// </summary>
    internal static ProgressDialogResult Start
    (
      Window owner,
      string label,
      Action<BackgroundWorker, DoWorkEventArgs> operation,
      ProgressDialogSettings settings,
      Action<IStdObserver> doOnCreation = null,
      IScriptExecutor scriptExecutor = null
    )
    {
      return Start(owner, label, (object)operation, settings, doOnCreation, scriptExecutor);
    }

    /// <summary>
    /// Simple helper for displaying progress with a BackgoundWorker. The operation passed will be executed on a BackgroundWorker that
    /// is started before the method returns and disposed before it leaves. A WPF window is displayed to indicate ongoing progress which
    /// cannot be cancelled. Returns the result of the operation.
    /// </summary>
    internal static ProgressDialogResult Start
    (
      Window owner,
      string label,
      Func<object> operation
    )
    {
      return Start(owner, label, (object)operation, null);
    }

    /// <summary>
    /// Simple helper for displaying progress with a BackgoundWorker. The operation passed will be executed on a BackgroundWorker that
    /// is started before the method returns and disposed before it leaves. A WPF window is displayed to indicate ongoing progress which
    /// cannot be cancelled. Returns the result of the operation.
    /// </summary>
    internal static ProgressDialogResult Start
    (
      Window owner,
      string label,
      Func<object> operation,
      ProgressDialogSettings settings
    )
    {
      return Start(owner, label, (object)operation, settings);
    }

    /// <summary>
    /// Simple helper for displaying progress with a BackgoundWorker. The operation passed will be executed on a BackgroundWorker that
    /// is started before the method returns and disposed before it leaves. A WPF window is displayed to indicate ongoing progress which
    /// cannot be cancelled. Returns the result of the operation.
    /// </summary>
    internal static ProgressDialogResult Start
    (
      Window owner,
      string label,
      Func<BackgroundWorker, object> operation
    )
    {
      return Start(owner, label, (object)operation, null);
    }

    /// <summary>
    /// Simple helper for displaying progress with a BackgoundWorker. The operation passed will be executed on a BackgroundWorker that
    /// is started before the method returns and disposed before it leaves. A WPF window is displayed to indicate ongoing progress which
    /// cannot be cancelled. Returns the result of the operation.
    /// </summary>
    internal static ProgressDialogResult Start
    (
      Window owner,
      string label,
      Func<BackgroundWorker, object> operation,
      ProgressDialogSettings settings
    )
    {
      return Start(owner, label, (object)operation, settings);
    }

    /// <summary>
    /// Simple helper for displaying progress with a BackgoundWorker. The operation passed will be executed on a BackgroundWorker that
    /// is started before the method returns and disposed before it leaves. A WPF window is displayed to indicate ongoing progress which
    /// cannot be cancelled. Returns the result of the operation.
    /// </summary>
    internal static ProgressDialogResult Start
    (
      Window owner,
      string label,
      Func<BackgroundWorker, DoWorkEventArgs, object> operation
    )
    {
      return Start(owner, label, (object)operation, null);
    }

    /// <summary>
    /// Simple helper for displaying progress with a BackgoundWorker. The operation passed will be executed on a BackgroundWorker that
    /// is started before the method returns and disposed before it leaves. A WPF window is displayed to indicate ongoing progress which
    /// cannot be cancelled. Returns the result of the operation.
    /// </summary>
    internal static ProgressDialogResult Start
    (
      Window owner,
      string label,
      Func<BackgroundWorker, DoWorkEventArgs, object> operation,
      ProgressDialogSettings settings
    )
    {
      return Start(owner, label, (object)operation, settings);
    }

    /// <summary>
    /// Simple helper for displaying progress with a BackgoundWorker. The operation passed will be executed on a BackgroundWorker that
    /// is started before the method returns and disposed before it leaves. A WPF window is displayed to indicate ongoing progress which
    /// cannot be cancelled. If the operation returns a result it is ignored.
    /// </summary>
    internal static void Start
    (
      Window owner,
      string label,
      Action operation,
      Action<ProgressDialogResult> onSuccess,
      Action<ProgressDialogResult> onError = null,
      Action<ProgressDialogResult> onCancel = null
    )
    {
      ProgressDialogResult r = Start(owner, label, (object)operation, null);

      if (r.Cancelled && onCancel != null)
      {
        onCancel(r);
      }
      else if (r.OperationFailed && onError != null)
      {
        onError(r);
      }
      else if (onSuccess != null)
      {
        onSuccess(r);
      }
    }

    private static ProgressDialogResult Start
    (
      Window owner,
      string label,
      object operation,
      ProgressDialogSettings settings,
      Action<IStdObserver> doOnCreation = null,
      IScriptExecutor scriptExecutor = null
    )
    {
      var view = new ProgressDialog(settings ?? new ProgressDialogSettings(false, false, true), scriptExecutor)
      {
        Owner = owner,
      };

      doOnCreation?.Invoke(view);

      if (!String.IsNullOrEmpty(label))
      {
        view.UpdateSubLabel(label);
      }

      return view.Start(operation);
    }

    private static bool CancelIfRequested(BackgroundWorker bw, DoWorkEventArgs e)
    {
      if (bw.WorkerSupportsCancellation && bw.CancellationPending)
      {
        e.Cancel = true;
      }

      return e.Cancel;
    }

    internal static bool CancelIfRequested(BackgroundWorker bw, DoWorkEventArgs e, string name)
    {
      return CancelIfRequested(bw, e);
    }

    /// <summary>
    /// Calculates percentage complete from the last non-empty line of the console output.
    /// </summary>
    private Int32? GetPercentageComplete(string content)
    {
      var htmlLines = content.Split(new char[] { '\n' });

      var statusLine = htmlLines.LastOrDefault(s => !String.IsNullOrEmpty(s));

      if (statusLine == null || !statusLine.Contains(DialogTexts.PERCENTAGE_SIGN))
      {
        return null;
      }

      //If its not a number or there is no % char, then do not update the ui
      if (Int32.TryParse(statusLine.Split(' ').Last(), out int number))
      {
        return Math.Min(number, 100);
      }
      else
      {
        return null;
      }
    }

    private void SetProgressPercentage(int percentage)
    {
      ProgressBar.Maximum = 100;
      ProgressLabel.Text = string.Format(DialogTexts.PERCENTAGE_DONE, percentage);
      ProgressBar.Value = percentage;
    }

    public void Update(string content)
    {
      progressDialogResult.Content = content;

      SubLabel.Dispatcher.Invoke(DispatcherPriority.Input, new Action(() =>
      {
        //This shows it in the TextBox
        SubLabel.Text = content;

        //This makes the cancel button clickable once the first call made
        CancelButton.IsEnabled = true;

        if (!ProgressBar.IsIndeterminate)
        {
          var foundPercentage = GetPercentageComplete(content);
          hasProgressBarSetMaximumBeenCalled = hasProgressBarSetMaximumBeenCalled || foundPercentage != null;

          if (hasProgressBarSetMaximumBeenCalled == false)
          {
            ProgressBar.Value++;
          }
          else
          {
            if (foundPercentage != null)
            {
              SetProgressPercentage(foundPercentage.Value);
            }
            return;
          }
        }

        if (!ProgressContent.IsEnabled && content != string.Empty)
        {
          ProgressContent.IsEnabled = true;
        }
        UpdateControlsFromProgressDialogType();
      }));
    }

    private void UpdateControlsFromProgressDialogType()
    {
      //If the progress dialog mode is indeterminate, e.g. time spent progressing is not considered, then there is no percentage sign displayed in teh ui
      if (ProgressBar.IsIndeterminate)
      {
        ProgressLabel.Text = string.Empty;
      }
      else
      {
        ProgressLabel.Text = string.Format(DialogTexts.PERCENTAGE_COMPLETE, ProgressBar.Value, ProgressBar.Maximum);
      }
    }

    private void ShowDetails_Click(object sender, RoutedEventArgs e)
    {
      originalHeight = Height;
      Height = 190;
    }

    private void HideDetails_Collapsed(object sender, RoutedEventArgs e)
    {
      Height = originalHeight;
    }
  }
}
