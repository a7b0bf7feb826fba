// Borrowed declaration; the owning area completes it.
namespace Brimerel.Xcalibur.Common.Models.Experiment.Capabilities
{
    /// <summary>
    /// The capabilities a sequence carries beyond its rows.
    /// </summary>
    public class SequenceExtensionInfo
    {
    }
}
