using System.Diagnostics.CodeAnalysis;
using System.Windows;
using BrimerelFisher.Xcalibur.BrowserSupport;

namespace BrimerelFisher.Xcalibur.HomePage.Views.RealtimeDisplay
{
    /// <summary>
    /// The real time display, or the AcquireX monitor page in the browser while an AcquireX job
    /// runs. Once loaded it hands its browser to the view model.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class AcquireXMonitorView
    {
        public AcquireXMonitorView()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ISupportBrowserService)?.SetBrowserService(new ChromiumBrowserService(Browser));
        }
    }
}
