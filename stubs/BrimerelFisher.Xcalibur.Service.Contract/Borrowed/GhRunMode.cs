// Borrowed declaration; the owning area completes it.
namespace Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.GhInfoCapability
{
    /// <summary>
    /// How the Gateshead rows of a sequence are run.
    /// </summary>
    public enum GhRunMode
    {
        Standard,
        Tandem,
        Priority,
        WithoutLc,
        Plate
    }
}
