// Stand-in: the marker type of an instrument-software assembly that is not available here.
// Bootstrapper names it to add this assembly's parts to its catalog; see README.md.
namespace BrimerelFisher.Xcalibur.MethodManagement.Parts
{
    /// <summary>
    /// The method management module.
    /// </summary>
    public class MethodManagementModule
    {
    }
}
