using System.Diagnostics.CodeAnalysis;

namespace BrimerelFisher.Xcalibur.HomePage.Views.Sequence
{
    /// <summary>
    /// The view of the go to row dialog, which the dialog service finds by its name.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class GotoRowView
    {
        public GotoRowView()
        {
            InitializeComponent();
        }
    }
}
