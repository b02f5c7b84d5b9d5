using System.Windows;
using System.Windows.Controls;
using Bootstrapper.ViewModel;
using System.Windows.Interop;

namespace Bootstrapper
{
    /// <summary>
    /// Interaction logic for ObjectsInUse.xaml
    /// </summary>
    public partial class ObjectsInUse : Window
    {
        private bool _closingAllowed;

        public ObjectsInUse()
        {
        }

        internal ObjectsInUse(ViewModel.ObjectsInUse viewModel)
        {
            DataContext = viewModel;

            // Do not allow user to close the window in a natural way. The closing of the window
            // is allowed by the press of a button in the UI.
            Closing += (sender, args) => args.Cancel = !_closingAllowed;

            // Close the window with the answer when the result is ready
            // ... but allow to do it "unnaturally"
            viewModel.ResultReady +=
                delegate
                {
                    _closingAllowed = true;
                    DialogResult = true;
                };

            InitializeComponent();
        }
    }
}
