/*
 * Exposes Repair and Uninstall commands whose execution only raises the matching event, so
 * whichever code subscribes decides what each action does; with no subscriber, executing a command
 * does nothing.
 */
namespace Bootstrapper.ViewModel
{
  using System;

  public sealed class Maintenance : ViewModelBase
  {
    public Maintenance()
    {
      this.Repair = new RelayCommand(_ =>
      {
        if (this.RepairExecuted != null)
        {
          this.RepairExecuted();
        }
      });

      this.Uninstall = new RelayCommand(_ =>
      {
        if (this.UninstallExecuted != null)
        {
          this.UninstallExecuted();
        }
      });
    }

    public System.Windows.Input.ICommand Repair { get; private set; }

    public event System.Action RepairExecuted;

    public System.Windows.Input.ICommand Uninstall { get; private set; }

    public event System.Action UninstallExecuted;
  }
}
