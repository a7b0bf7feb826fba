using System.Diagnostics.CodeAnalysis;

namespace BrimerelFisher.Xcalibur.HomePage.Views.Sequence
{
    /// <summary>
    /// The view of the batch reprocess dialog, which the dialog service finds by its name.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class BatchReprocessSetupView
    {
        public BatchReprocessSetupView()
        {
            InitializeComponent();
        }
    }
}
