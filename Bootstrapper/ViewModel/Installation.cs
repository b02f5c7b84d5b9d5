namespace Bootstrapper.ViewModel
{
  using System;

  public sealed class Installation : ViewModelBase
  {
    /// <summary>Gets the product title.</summary>
    /// <value>The product title.</value>
    private string _productTitle;

    public String ProductTitle
    {
      get
      {
        return this._productTitle;

      }
      set
      {
        this._productTitle = value;
        this.RaisePropertyChanged(() => this.ProductTitle);
      }
    }

    private int _progressPercentage;

    /// <summary>Gets the progess percentage of the installation.</summary>
    /// <value>The progess percentage.</value>
    public int ProgressPercentage
    {
      get
      {
        return this._progressPercentage;
      }
      set
      {
        if (this._progressPercentage != value)
        {
          this._progressPercentage = value;
          this.RaisePropertyChanged(() => this.ProgressPercentage);
        }
      }
    }

    private bool _progressIndeterminate;

    /// <summary>Gets a value indicating whether this instance's progress is indeterminate.</summary>
    /// <value>
    /// <c>true</c> if progress is indeterminate; otherwise, <c>false</c>.
    /// </value>
    public bool ProgressIndeterminate
    {
      get
      {
        return this._progressIndeterminate;
      }
      set
      {
        if (this._progressIndeterminate != value)
        {
          this._progressIndeterminate = value;
          this.RaisePropertyChanged(() => this.ProgressIndeterminate);
        }
      }
    }

    private string _description;

    /// <summary>Gets a description of the current installation step.</summary>
    /// <value>The description.</value>
    public string Description
    {
      get
      {
        return this._description;
      }
      set
      {
        if (this._description != value)
        {
          this._description = value;
          this.RaisePropertyChanged(() => this.Description);
        }
      }
    }

    private string _title;

    /// <summary>Gets the title for the current installation step.</summary>
    /// <value>The title.</value>
    public string Title
    {
      get
      {
        return this._title;
      }
      set
      {
        if (this._title != value)
        {
          this._title = value;
          this.RaisePropertyChanged(() => this.Title);
        }
      }
    }

    private bool _completed;

    /// <summary>Gets a value indicating whether the installation was completed.</summary>
    /// <value>
    ///   <c>true</c> if completed; otherwise, <c>false</c>.
    /// </value>
    public bool Completed
    {
      get
      {
        return this._completed;
            
      }
      set
      {
        if (value != this._completed)
        {
          this._completed = value;
          this.RaisePropertiesChanged();
        }
      }
    }

    private bool _successful;

    /// <summary>Gets a value indicating whether the installation was succcessful.</summary>
    /// <value>
    ///   <c>true</c> if successful; otherwise, <c>false</c>.
    /// </value>
    public bool Successful
    {
      get
      {
        return this._successful;
      }
      set
      {
        if (value != this._successful)
        {
          this._successful = value;
          this.RaisePropertiesChanged();
        }
      }
    }

    private bool _canceling;

    /// <summary>Gets a value indicating whether the installation's cancelation is pending.</summary>
    /// <value>
    ///   <c>true</c> if canceling; otherwise, <c>false</c>.
    /// </value>
    public bool Canceling
    {
      get
      {
        return this._canceling;
      }
      set
      {
        if (value != this._canceling)
        {
          this._canceling = value;
          this.RaisePropertiesChanged();
        }
      }
    }

    private bool _canRestart;

    /// <summary>Gets a value indicating whether this instance can restart the machine.</summary>
    /// <value><c>true</c> if this instance can restart; otherwise, <c>false</c>.</value>
    public bool CanRestart
    {
      get
      {
        return this._canRestart;
      }
      set
      {
        if (value != this._canRestart)
        {
          this._canRestart = value;
          this.RaisePropertyChanged(() => this.CanRestart);
        }
      }
    }

    private bool _needsRestart;

    /// <summary>Gets a value indicating whether this instance needs restart.</summary>
    /// <value><c>true</c> if this instance needs restart; otherwise, <c>false</c>.</value>
    public bool NeedsRestart
    {
      get
      {
        return this._needsRestart;
      }
      set
      {
        if (value != this._needsRestart)
        {
          this._needsRestart = value;
          this.RaisePropertyChanged(() => this.NeedsRestart);
          this.RaisePropertyChanged(() => this.InstallationNeedsRestart);
        }
      }
    }

    public bool InstallationNeedsRestart
    {
      get { return this.NeedsRestart && !this.Canceling; }
    }

    private string _errorMessage;

    public string ErrorMessage
    {
      get { return this._errorMessage; }
      set { this._errorMessage = value; this.RaisePropertyChanged(() => this.ErrorMessage); }
    }

    private bool _installed;

    public bool Installed
    {
      get { return this._installed; }
      set { this._installed = value; this.RaisePropertyChanged(() => this.Installed); }
    }

    private string _progressMessage;

    public string ProgressMessage
    {
      get { return this._progressMessage; }
      set { this._progressMessage = value; this.RaisePropertyChanged(() => this.ProgressMessage); }
    }

    private bool _configuring;

    public bool Configuring
    {
      get { return this._configuring; }
      set { this._configuring = value; this.RaisePropertyChanged(() => this.Configuring); }
    }

    private bool _createDesktopShortcutEnabled;

    public bool CreateDesktopShortcutEnabled
    {
      get { return this._createDesktopShortcutEnabled; }
      set { this._createDesktopShortcutEnabled = value; this.RaisePropertyChanged(() => this.CreateDesktopShortcutEnabled); }
    }

    private bool _createDesktopShortcut;

    public bool CreateDesktopShortcut
    {
      get { return this._createDesktopShortcut; }
      set { this._createDesktopShortcut = value; this.RaisePropertyChanged(() => this.CreateDesktopShortcut); }
    }

    private bool _createProgramMenuEntryEnabled;

    public bool CreateProgramMenuEntryEnabled
    {
      get { return this._createProgramMenuEntryEnabled; }
      set { this._createProgramMenuEntryEnabled = value; this.RaisePropertyChanged(() => this.CreateProgramMenuEntryEnabled); }
    }

    private bool _createProgramMenuEntry;

    public bool CreateProgramMenuEntry
    {
      get { return this._createProgramMenuEntry; }
      set { this._createProgramMenuEntry = value; this.RaisePropertyChanged(() => this.CreateProgramMenuEntry); }
    }

    private bool _createStartMenuEntryEnabled;

    public bool CreateStartMenuEntryEnabled
    {
      get { return this._createStartMenuEntryEnabled; }
      set { this._createStartMenuEntryEnabled = value; this.RaisePropertyChanged(() => this.CreateStartMenuEntryEnabled); }
    }

    private bool _createStartMenuEntry;

    public bool CreateStartMenuEntry
    {
      get { return this._createStartMenuEntry; }
      set { this._createStartMenuEntry = value; this.RaisePropertyChanged(() => this.CreateStartMenuEntry); }
    }

    private bool _launchApplicationEnabled;

    public bool LaunchApplicationEnabled
    {
      get { return this._launchApplicationEnabled; }
      set { this._launchApplicationEnabled = value; this.RaisePropertyChanged(() => this.LaunchApplicationEnabled); }
    }

    private string _launchApplicationName;

    public string LaunchApplicationName
    {
      get { return this._launchApplicationName; }
      set { this._launchApplicationName = value; this.RaisePropertyChanged(() => this.LaunchApplicationName); }
    }

    private bool _launchApplication;

    public bool LaunchApplication
    {
      get { return this._launchApplication; }
      set { this._launchApplication = value; this.RaisePropertyChanged(() => this.LaunchApplication); }
    }

    private bool _launchApplicationEnabled2;

    public bool LaunchApplicationEnabled2
    {
      get { return this._launchApplicationEnabled2; }
      set { this._launchApplicationEnabled2 = value; this.RaisePropertyChanged(() => this.LaunchApplicationEnabled2); }
    }

    private string _launchApplicationName2;

    public string LaunchApplicationName2
    {
      get { return this._launchApplicationName2; }
      set { this._launchApplicationName2 = value; this.RaisePropertyChanged(() => this.LaunchApplicationName2); }
    }

    private bool _launchApplication2;

    public bool LaunchApplication2
    {
      get { return this._launchApplication2; }
      set { this._launchApplication2 = value; this.RaisePropertyChanged(() => this.LaunchApplication2); }
    }

    private bool _proceeded;

    private bool _planned;

    /// <summary>Sets a value indicating whether a plan has succeeded and can be applied.</summary>
    public bool Planned
    {
      set { this._planned = value; this.RaisePropertyChanged(() => this.CanProceed); }
    }

    /// <summary>Gets a value indicating whether Proceed is enabled: from a successful plan until it is pressed.</summary>
    public bool CanProceed
    {
      get { return this._planned && !this._proceeded; }
    }

    /// <summary>Gets the packages of the plan, with their states.</summary>
    public ObservableCollectionAndItems<Package> Packages { get; } = new ObservableCollectionAndItems<Package>();

    /// <summary>Gets a command that starts applying the plan.</summary>
    public System.Windows.Input.ICommand Proceed { get; private set; }

    public event System.Action ProceedExecuted;

    /// <summary>Gets a value indicating whether the plan is being applied: from Proceed until completion.</summary>
    public bool Proceeding
    {
      get { return this._proceeded && !this.Completed; }
    }

    public Installation()
    {
      this.Proceed = new RelayCommand(_ =>
      {
        this._proceeded = true;
        this.RaisePropertyChanged(() => this.Proceeding);
        this.RaisePropertyChanged(() => this.CanProceed);
        if (this.ProceedExecuted != null)
        {
          this.ProceedExecuted();
        }
      });
    }
  }
}
