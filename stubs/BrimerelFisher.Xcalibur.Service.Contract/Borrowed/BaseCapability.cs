// Borrowed declaration; the owning area completes it.
namespace Brimerel.Xcalibur.Common.Models.Experiment.Capabilities
{
    /// <summary>
    /// Base of the capabilities a sequence carries.
    /// </summary>
    public class BaseCapability
    {
    }
}
