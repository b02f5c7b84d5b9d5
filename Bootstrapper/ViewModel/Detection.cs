/*
 * Holds the detection stage's description text, raising PropertyChanged for Description only when
 * a different value is assigned.
 */
namespace Bootstrapper.ViewModel
{
  public sealed class Detection : ViewModelBase
  {
    private string _description;

    public string Description
    {
      get { return this._description; }
      set
      {
        if (this._description != value)
        {
          this._description = value;
          this.RaisePropertyChanged(() => this.Description);
        }
      }
    }
  }
}
