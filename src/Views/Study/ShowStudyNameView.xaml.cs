using System.Diagnostics.CodeAnalysis;

namespace BrimerelFisher.Xcalibur.HomePage.Views.Study
{
    /// <summary>
    /// The view of the dialog's view model, which the dialog service finds by its name.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class ShowStudyNameView
    {
        public ShowStudyNameView()
        {
            InitializeComponent();
        }
    }
}
