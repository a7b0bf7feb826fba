using System.Diagnostics.CodeAnalysis;

namespace BrimerelFisher.Xcalibur.HomePage.Views.Sequence
{
    /// <summary>
    /// The view of the new sequence dialog, which the dialog service finds by its name.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class NewSequenceView
    {
        public NewSequenceView()
        {
            InitializeComponent();
        }
    }
}
