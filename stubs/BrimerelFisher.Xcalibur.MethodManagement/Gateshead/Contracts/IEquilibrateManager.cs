// Stand-in for the Gateshead contracts (not available here); see README.md.
using System.Threading.Tasks;
using BrimerelFisher.Xcalibur.Gateshead.Constants;

namespace BrimerelFisher.Xcalibur.Gateshead.Contracts
{
    /// <summary>
    /// Runs the equilibration of the LC and tells whether it holds back an acquisition.
    /// </summary>
    public interface IEquilibrateManager
    {
        /// <summary>
        /// True while an equilibration runs.
        /// </summary>
        bool IsEquilibrating { get; }

        /// <summary>
        /// True while an equilibration runs; the submission of a sequence waits for it.
        /// </summary>
        bool IsEquilibrateInProgress { get; }

        /// <summary>
        /// True when an equilibration was stopped before it finished.
        /// </summary>
        bool EquilibrationStopped { get; }

        /// <summary>
        /// The acquisition step the user asked for during the equilibration.
        /// </summary>
        AcquisitionStepEnum AcquisitionAction { get; set; }

        /// <summary>
        /// Stops the equilibration.
        /// </summary>
        /// <returns>true when no equilibration runs any more.</returns>
        Task<bool> Cancel();

        /// <summary>
        /// True when the acquisition waits, paused, for the user after the equilibration.
        /// </summary>
        Task<bool> IsAcquisitionPaused();
    }
}
