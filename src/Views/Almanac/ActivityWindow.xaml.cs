using System.Diagnostics.CodeAnalysis;

namespace BrimerelFisher.Xcalibur.HomePage.Views.Almanac
{
    /// <summary>
    /// The activity window: the page's log notifications and errors (<see cref="Feedback"/>) and a
    /// button that clears them. Its data context is the ActivityWindowViewModel.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class ActivityWindow
    {
        public ActivityWindow()
        {
            InitializeComponent();
        }
    }
}
