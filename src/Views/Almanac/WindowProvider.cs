using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.Almanac;

namespace BrimerelFisher.Xcalibur.HomePage.Views.Almanac
{
    /// <summary>
    /// The windows the tray's page acts on: the main window, and the activity window, which shows
    /// the page's log once it is set up.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Export(typeof(IWindowProvider))]
    internal class WindowProvider : IWindowProvider
    {
        private ActivityWindow _activityWindow;

        public Window GetMainWindow()
        {
            return Application.Current?.MainWindow;
        }

        /// <summary>
        /// Null until <see cref="SetupActivityWindow"/> has run.
        /// </summary>
        public Window GetActivityWindow()
        {
            return _activityWindow;
        }

        /// <summary>
        /// Shows the activity window, owned by the main window, with the view model writing to its
        /// log. Runs on the UI thread.
        /// </summary>
        public void SetupActivityWindow(ActivityWindowViewModel activityWindowViewModel)
        {
            _activityWindow = new ActivityWindow { DataContext = activityWindowViewModel, Owner = GetMainWindow() };
            activityWindowViewModel.Init(_activityWindow.Feedback);
            _activityWindow.Show();
        }
    }
}
