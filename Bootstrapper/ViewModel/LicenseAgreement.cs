namespace Bootstrapper.ViewModel
{
  using System;

  /// <summary>The licence agreement stage: the licence to read, and Install once it is accepted.</summary>
  public sealed class LicenseAgreement : ViewModelBase
  {
    private string _licenseFile;
    private bool _accepted;

    public LicenseAgreement()
    {
      this.Install = new RelayCommand(_ =>
      {
        if (this.InstallExecuted != null)
        {
          this.InstallExecuted();
        }
      }, _ => this.Accepted);
    }

    /// <summary>Gets or sets the path of the licence's RTF file.</summary>
    public string LicenseFile
    {
      get { return this._licenseFile; }
      set { this._licenseFile = value; this.RaisePropertyChanged(() => this.LicenseFile); }
    }

    public bool Accepted
    {
      get { return this._accepted; }
      set { this._accepted = value; this.RaisePropertyChanged(() => this.Accepted); }
    }

    public System.Windows.Input.ICommand Install { get; private set; }

    public event System.Action InstallExecuted;
  }
}
