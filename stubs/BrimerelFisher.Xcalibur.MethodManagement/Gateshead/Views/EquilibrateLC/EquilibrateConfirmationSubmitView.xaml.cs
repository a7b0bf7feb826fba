// Stand-in view of a dialog of the Gateshead LC equilibration (not available here); see README.md.
namespace BrimerelFisher.Xcalibur.Gateshead.Views.EquilibrateLC
{
    /// <summary>
    /// The view of the notice that a sequence cannot be submitted, which the dialog service finds by its name.
    /// </summary>
    public partial class EquilibrateConfirmationSubmitView
    {
        public EquilibrateConfirmationSubmitView()
        {
            InitializeComponent();
        }
    }
}
