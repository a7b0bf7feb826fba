// Stand-in for the variables components of the AcquireX parts (not available here); see README.md.
namespace BrimerelFisher.Xcalibur.AcquireX.Parts.ViewModels.Components.Variables
{
    /// <summary>
    /// The namespace of the AcquireX variables components. The home page imports it but uses none
    /// of its components, so it holds only this description.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}
