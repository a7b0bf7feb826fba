// Borrowed declaration; the owning area completes it.
namespace Brimerel.Xcalibur.Common.Models.Experiment.Capabilities
{
    /// <summary>
    /// The kinds of capability a sequence can carry.
    /// </summary>
    public enum CapabilityTypes
    {
        GhInfoCapability,
        GatesHeadConfig
    }
}
