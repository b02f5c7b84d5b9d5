/*
 * Holds the files in use plus a title and description for display. Each of the three commands
 * records the user's answer in Result and then raises ResultReady, so a listener reads Result when
 * the event fires.
 */
namespace Bootstrapper.ViewModel
{
  using System;
  using System.Collections.Generic;
  using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

  /// <summary>The files in use during the installation, and what the user answers: retry, ignore or abort.</summary>
  public sealed class ObjectsInUse : ViewModelBase
  {
    public ObjectsInUse()
    {
      this.Retry = new RelayCommand(_ => this.Answer(Result.Retry));
      this.Ignore = new RelayCommand(_ => this.Answer(Result.Ignore));
      this.Abort = new RelayCommand(_ => this.Answer(Result.Abort));
    }

    public IList<string> Objects { get; set; }

    public string Title { get; set; }

    public string Description { get; set; }

    public Result Result { get; private set; }

    public System.Windows.Input.ICommand Retry { get; private set; }

    public System.Windows.Input.ICommand Ignore { get; private set; }

    public System.Windows.Input.ICommand Abort { get; private set; }

    public event System.Action ResultReady;

    /// <summary>
    /// Result is set before the event is raised, so handlers see the new answer; with no subscriber
    /// the answer is only stored.
    /// </summary>
    private void Answer(Result result)
    {
      this.Result = result;
      if (this.ResultReady != null)
      {
        this.ResultReady();
      }
    }
  }
}
