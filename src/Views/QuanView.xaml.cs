using System.Diagnostics.CodeAnalysis;
using System.Windows;
using BrimerelFisher.Xcalibur.BrowserSupport;

namespace BrimerelFisher.Xcalibur.HomePage.Views
{
    /// <summary>
    /// The view of the Quan page: its browser shows the view model's page, and once the view is
    /// loaded it hands the view model a browser host over that browser, where the page's objects
    /// are registered.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class QuanView
    {
        private BrowserHost _browserHost;

        public QuanView()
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
