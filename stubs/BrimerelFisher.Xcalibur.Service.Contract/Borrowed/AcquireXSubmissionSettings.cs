// Borrowed declaration; the owning area completes it.
namespace BrimerelFisher.Xcalibur.Service.Contract.DataModel
{
    /// <summary>
    /// The settings an AcquireX experiment is submitted with.
    /// </summary>
    public class AcquireXSubmissionSettings
    {
    }
}
