using System.Diagnostics.CodeAnalysis;

namespace BrimerelFisher.Xcalibur.HomePage.Views.Sequence
{
    /// <summary>
    /// The view of the dialog that chooses the instruments of a run, which the dialog service finds by its name.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class ChangeInstrumentsView
    {
        public ChangeInstrumentsView()
        {
            InitializeComponent();
        }
    }
}
