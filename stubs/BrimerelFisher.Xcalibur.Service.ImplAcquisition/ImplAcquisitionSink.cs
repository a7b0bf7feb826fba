// Stand-in: the marker type of an instrument-software assembly that is not available here.
// Bootstrapper names it to add this assembly's parts to its catalog; see README.md.
namespace BrimerelFisher.Xcalibur.Service.ImplAcquisition
{
    /// <summary>
    /// Marks the acquisition service client assembly.
    /// </summary>
    public class ImplAcquisitionSink
    {
    }
}
