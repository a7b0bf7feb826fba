// Stand-in for the experiment constants of the acquisition service (not available here); see
// README.md.
namespace Brimerel.Xcalibur.Common.Models.Experiment.Constants
{
    /// <summary>
    /// How the acquisition queue labels a sample.
    /// </summary>
    public enum InjectionDisplayLabel
    {
        Unknown,
        Reinject,
        Abort
    }

    /// <summary>
    /// The run state of the acquisition (the service spells it this way).
    /// </summary>
    public enum AcqusitionRunState
    {
        Acquiring,
        AcquiringData,
        Paused,
        Completed,
        Aborted,
        Error
    }

    /// <summary>
    /// A step of the run of a sample.
    /// </summary>
    public enum AcquisitionRunEvent
    {
        StartInjection,
        EndInjection
    }
}

namespace Brimerel.Xcalibur.Common.Models.Experiment.Services
{
    /// <summary>
    /// Whether the acquisition was paused or resumed.
    /// </summary>
    public enum AcquisitionPauseResume
    {
        Pause,
        Resume
    }
}
