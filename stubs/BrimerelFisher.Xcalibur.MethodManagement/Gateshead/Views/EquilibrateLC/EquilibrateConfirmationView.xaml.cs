// Stand-in view of a dialog of the Gateshead LC equilibration (not available here); see README.md.
using System.Windows;

namespace BrimerelFisher.Xcalibur.Gateshead.Views.EquilibrateLC
{
    /// <summary>
    /// The view of the equilibration question, which the dialog service finds by its name. OK closes
    /// the dialog with true, Cancel with false.
    /// </summary>
    public partial class EquilibrateConfirmationView
    {
        public EquilibrateConfirmationView()
        {
            InitializeComponent();
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).DialogResult = true;
        }
    }
}
