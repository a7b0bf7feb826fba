// Borrowed declaration; the owning area completes it.
namespace BrimerelFisher.UXLibrary.Common.Services
{
    /// <summary>
    /// The options of the file open dialog.
    /// </summary>
    public class FileOpenDialogOptions
    {
        public string Title { get; set; }

        public string Filter { get; set; }

        public string DefaultExtension { get; set; }

        public bool IsMultipleSelectionAllowed { get; set; }
    }
}
