using System.Diagnostics.CodeAnalysis;

namespace BrimerelFisher.Xcalibur.HomePage.Views.Sequence
{
    /// <summary>
    /// The view of the print dialog of a sequence, which the dialog service finds by its name.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class PrintSelectionDialogView
    {
        public PrintSelectionDialogView()
        {
            InitializeComponent();
        }
    }
}
