using System.Diagnostics.CodeAnalysis;
using System.Windows;
using BrimerelFisher.Xcalibur.BrowserSupport;

namespace BrimerelFisher.Xcalibur.HomePage.Views.RealtimeDisplay
{
    /// <summary>
    /// The real time display, or the AcquireX monitor page in the browser while an AcquireX job
    /// runs. Once loaded it hands the view model its browser host.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class AcquireXMonitorView
    {
        private BrowserHost _browserHost;

        public AcquireXMonitorView()
        {
            InitializeComponent();
        }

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
