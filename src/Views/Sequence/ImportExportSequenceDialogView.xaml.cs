using System.Diagnostics.CodeAnalysis;

namespace BrimerelFisher.Xcalibur.HomePage.Views.Sequence
{
    /// <summary>
    /// The view of the CSV import and export dialog of a sequence, which the dialog service finds by its name.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class ImportExportSequenceDialogView
    {
        public ImportExportSequenceDialogView()
        {
            InitializeComponent();
        }
    }
}
