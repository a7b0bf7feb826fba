// Stand-in for a dialog of the Gateshead LC equilibration (not available here); see README.md.
using System.ComponentModel.Composition;
using BrimerelFisher.UXLibrary.Common;

namespace BrimerelFisher.Xcalibur.Gateshead.ViewModels.EquilibrateLC
{
    /// <summary>
    /// Asks the user, when an acquisition is to start while the LC equilibrates, whether to stop
    /// the equilibration or to wait for it. The dialog closes with true when the user answered.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EquilibrateConfirmationViewModel : ViewModelBase
    {
        private bool _stopRequested;

        /// <summary>
        /// Creates the question; nothing is answered yet.
        /// </summary>
        public EquilibrateConfirmationViewModel()
        {
            DisplayName = "Equilibrate LC";
        }

        /// <summary>
        /// True when the user chose to stop the equilibration, false to wait for it to finish.
        /// </summary>
        public bool StopRequested
        {
            get => _stopRequested;
            set => SetProperty(ref _stopRequested, value);
        }
    }
}
