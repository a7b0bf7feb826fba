using System.Diagnostics.CodeAnalysis;
using System.Windows;
using BrimerelFisher.Xcalibur.BrowserSupport;

namespace BrimerelFisher.Xcalibur.HomePage.Views.AcquireX
{
    /// <summary>
    /// The view of the AcquireX screen: its browser shows the experiment editor page, and once the
    /// view is loaded it hands the view model its browser host, so that the page's objects are
    /// registered.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class AcquireXView
    {
        private BrowserHost _browserHost;

        public AcquireXView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loaded comes each time the view is shown again; the page is set up once.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_browserHost == null && DataContext is ISupportBrowserService viewModel)
            {
                _browserHost = new BrowserHost(Browser);
                viewModel.SetBrowserService(_browserHost);
            }
        }
    }
}
