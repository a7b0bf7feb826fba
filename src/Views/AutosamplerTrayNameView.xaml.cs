using System.Diagnostics.CodeAnalysis;

namespace BrimerelFisher.Xcalibur.HomePage.Views
{
    /// <summary>
    /// The view of the dialog's view model, which the dialog service finds by its name.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class AutosamplerTrayNameView
    {
        public AutosamplerTrayNameView()
        {
            InitializeComponent();
        }
    }
}
