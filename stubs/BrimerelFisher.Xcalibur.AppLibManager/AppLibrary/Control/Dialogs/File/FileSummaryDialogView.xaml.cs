// Stand-in view of the application library's file summary dialog (not available here); see README.md.
namespace BrimerelFisher.Xcalibur.AppLibrary.Control.Dialogs.File
{
    /// <summary>
    /// The view of the file summary dialog, which the dialog service finds by its name.
    /// </summary>
    public partial class FileSummaryDialogView
    {
        public FileSummaryDialogView()
        {
            InitializeComponent();
        }
    }
}
