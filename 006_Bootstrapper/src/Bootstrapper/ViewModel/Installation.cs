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
  }
}
