// Stand-in for a dialog of the Gateshead LC equilibration (not available here); see README.md.
using BrimerelFisher.UXLibrary.Common;

namespace BrimerelFisher.Xcalibur.Gateshead.ViewModels.EquilibrateLC
{
    /// <summary>
    /// Tells the user that a sequence cannot be submitted while the LC equilibration runs or after
    /// it was stopped.
    /// </summary>
    public class EquilibrateConfirmationSubmitViewModel : ViewModelBase
    {
        /// <summary>
        /// Creates the notice.
        /// </summary>
        public EquilibrateConfirmationSubmitViewModel()
        {
            DisplayName = "Equilibrate LC";
        }

        /// <summary>
        /// The text of the notice.
        /// </summary>
        public string Message =>
            "The sequence cannot be submitted while the LC equilibration runs or after it was stopped.";
    }
}
