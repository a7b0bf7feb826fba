// Stand-in: the marker type of an instrument-software assembly that is not available here.
// Bootstrapper names it to add this assembly's parts to its catalog; see README.md.
namespace BrimerelFisher.Xcalibur.Framework.UI.ViewModel
{
    /// <summary>
    /// Marks an editor that reports changes of its items' property values.
    /// </summary>
    public interface IItemPropertyValueChanged
    {
    }
}
