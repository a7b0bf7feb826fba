/*
 * Declares access to the main and activity WPF windows, and setup of the activity window from its
 * view model.
 */
using System.Windows;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Almanac
{
    interface IWindowProvider
    {
        Window GetMainWindow();
        Window GetActivityWindow();
        void SetupActivityWindow(ActivityWindowViewModel activityWindowViewModel);
    }
}
