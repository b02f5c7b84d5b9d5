/*
 * Dialog contract that mixes WPF and Windows Forms types: ShowDialog returns a nullable bool,
 * while UserDialogResult uses the Forms DialogResult.
 */
using System.Windows;
using System.Windows.Forms;

namespace AutomationModule.Helper.Model
{
    public interface ICustomDialog
    {
        bool? ShowDialog();
        DialogResult UserDialogResult { get;}
        void ShowDialogToFront();
    }
}
