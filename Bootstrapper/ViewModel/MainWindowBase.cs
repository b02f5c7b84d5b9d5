namespace Bootstrapper.ViewModel
{
  using System;

  /// <summary>The base view model of the main window, holding the installation stages.</summary>
  public abstract class MainWindowBase : ViewModelBase
  {
    /// <summary>Initializes a new instance of the <see cref="MainWindowBase"/> class.</summary>
    protected MainWindowBase()
    {
      this.Exit = new RelayCommand(_ =>
      {
        if (this.ExitExecuted != null)
        {
          this.ExitExecuted();
        }
      },
      _ => !(this.Stage == this.Installation && this.Installation.Canceling && !this.Installation.Completed));
    }

    /// <summary>Gets the title that will be displayed.</summary>
    /// <value>The title.</value>
    public string Title { get; protected set; }

    private string _exitTitle;

    /// <summary>Gets the buttons exit title.</summary>
    /// <value>The buttons exit title.</value>
    public string ExitTitle
    {
      get
      {
        return this._exitTitle;
      }
      protected set
      {
        if (this._exitTitle != value)
        {
          this._exitTitle = value;
          this.RaisePropertyChanged(() => this.ExitTitle);
        }
      }
    }

    private ViewModelBase _currentStage;

    public InstallationStage CurrentStage
    {
      get
      {
        if (this._currentStage == this.Detection)
        {
          return InstallationStage.Detection;
        }
        if (this._currentStage == this.LicenseAgreement)
        {
          return InstallationStage.LicenseAgreement;
        }
        if (this._currentStage == this.Installation)
        {
          return InstallationStage.Installation;
        }
        if (this._currentStage == this.Maintenance)
        {
          return InstallationStage.Maintenance;
        }
        return InstallationStage.None;
      }
    }

    public Detection Detection { get; set; }

    public LicenseAgreement LicenseAgreement { get; set; }

    public Installation Installation { get; set; }

    public Maintenance Maintenance { get; set; }

    public event System.Action ExitExecuted;

    public ViewModelBase Stage
    {
      get
      {
        return this._currentStage;
      }
      protected set
      {
        this._currentStage = value;
        this.RaisePropertiesChanged();
      }
    }

    public System.Windows.Input.ICommand Exit { get; private set; }

    public virtual void ExecutePostInstallationTasks()
    {
      // by default this does nothing. A deriving class may, however, perform actions
      // by overriding this method.
    }
  }
}
