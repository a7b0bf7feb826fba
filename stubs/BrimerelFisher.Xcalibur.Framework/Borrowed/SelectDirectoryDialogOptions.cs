// Borrowed declaration; the owning area completes it.
namespace BrimerelFisher.UXLibrary.Common.Services
{
    /// <summary>
    /// The options of the folder selection dialog.
    /// </summary>
    public class SelectDirectoryDialogOptions
    {
        public bool IsNewFolderButtonShown { get; set; }
    }
}
