// Stand-in for the localized texts of the Gateshead LC equilibration (not available here); see
// README.md.
namespace BrimerelFisher.Xcalibur.Gateshead.Constants
{
    /// <summary>
    /// The texts of the LC equilibration.
    /// </summary>
    public static class EquilibrateLC
    {
        /// <summary>
        /// Shown when an acquisition cannot start because the LC equilibration still holds the run.
        /// </summary>
        public static string AcquisitionRunningError =>
            "The acquisition cannot continue because the LC equilibration is still running. Wait until it has finished or stop it.";
    }
}
