// Stand-in for the acquisition dialogs of the application library's controls (not available here); see README.md.
namespace BrimerelFisher.Xcalibur.AppLibrary.Control.Dialogs.Acquisition
{
    /// <summary>
    /// The namespace of the application library's acquisition dialogs. The home page imports it but
    /// uses none of its dialogs, so it holds only this description.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}
