// Borrowed declaration; the owning area completes it.
namespace Brimerel.Xcalibur.Common.Models.Experiment
{
    /// <summary>
    /// The capabilities a sequence carries besides its rows.
    /// </summary>
    public class SequenceExtensionInfo
    {
    }
}
