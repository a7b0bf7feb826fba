// Borrowed declaration; the owning area completes it.
namespace BrimerelFisher.Xcalibur.Sequence.Data
{
    /// <summary>
    /// The information of a sequence beyond its rows.
    /// </summary>
    public interface ISequenceInfo
    {
        /// <summary>
        /// The private user labels of the sequence; label 14 holds the sequence extension data as JSON.
        /// </summary>
        string[] UserPrivateLabel { get; }
    }
}
