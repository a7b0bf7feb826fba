// Stand-in for the LC equilibration manager of Gateshead (not available here); see README.md.
// Plain stand-in: the equilibration starts and ends, and the acquisition pauses, only when the
// public simulation methods are called; the answers come from that state.
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using BrimerelFisher.Xcalibur.Gateshead.Constants;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;

namespace BrimerelFisher.Xcalibur.Gateshead.Parts
{
    /// <summary>
    /// Runs the equilibration of the LC.
    /// </summary>
    [Export(typeof(IEquilibrateManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class EquilibrateManager : IEquilibrateManager
    {
        private bool _running;
        private bool _acquisitionPaused;

        /// <inheritdoc />
        public bool IsEquilibrating => _running;

        /// <inheritdoc />
        public bool IsEquilibrateInProgress => _running;

        /// <inheritdoc />
        public bool EquilibrationStopped { get; private set; }

        /// <inheritdoc />
        public AcquisitionStepEnum AcquisitionAction { get; set; }

        /// <summary>
        /// Stops a running equilibration, which then counts as stopped. Nothing to stop counts as done.
        /// </summary>
        public Task<bool> Cancel()
        {
            if (_running)
            {
                _running = false;
                EquilibrationStopped = true;
            }

            return Task.FromResult(true);
        }

        /// <inheritdoc />
        public Task<bool> IsAcquisitionPaused()
        {
            return Task.FromResult(_acquisitionPaused);
        }

        /// <summary>
        /// Simulation: an equilibration starts.
        /// </summary>
        public void StartEquilibration()
        {
            _running = true;
            EquilibrationStopped = false;
        }

        /// <summary>
        /// Simulation: the equilibration finishes.
        /// </summary>
        public void CompleteEquilibration()
        {
            _running = false;
            EquilibrationStopped = false;
        }

        /// <summary>
        /// Simulation: the acquisition pauses (or resumes) to wait for the user.
        /// </summary>
        public void SetAcquisitionPaused(bool paused)
        {
            _acquisitionPaused = paused;
        }
    }
}
