/*
 * Hosts the Quan page shown in an embedded browser and connects that page to the desktop
 * application. MEF builds it with registry, agent-service, activity-window and window providers,
 * and nothing is wired until SetBrowserService runs. That method links the page's host proxy to
 * main-window and agent-service actions and routes tray log notifications into the activity
 * window. It then starts the agent service on a background task and raises BrowserServiceSet. The
 * failure path of that start writes to the same activity window view model.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.BrowserSupport;
using BrimerelFisher.Xcalibur.Framework.UI;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Almanac;
using BrimerelFisher.Xcalibur.HomePage.Services.AlmanacTray;
using BrimerelFisher.Xcalibur.HomePage.Services.XcalService;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.Almanac;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels
{
    [Export]
    [Export(typeof(ViewModelBase))]
    [ViewMetaData(ViewNames.QuanView, "View_QuanView_MenuLabel", 3, null, null)]
    public class QuanViewModel : ViewModelBase, ISupportBrowserService
    {
        private readonly ILegacyRegistryProvider _registryProvider;
        private readonly IStartAgentService _startAgentService;
        private readonly ActivityWindowViewModel _activityWindowViewModel;
        private readonly IWindowProvider _windowProvider;

        /// <summary>
        /// This is the fixed local address the browser loads, set once in the constructor.
        /// </summary>
        public string Source { get; }

        [ImportingConstructor]
        internal QuanViewModel(ILegacyRegistryProvider registryProvider, IStartAgentService startAgentService,
            ActivityWindowViewModel activityWindowViewModel, IWindowProvider windowProvider)
        {
            _registryProvider = registryProvider;
            _startAgentService = startAgentService;
            _activityWindowViewModel = activityWindowViewModel;
            _windowProvider = windowProvider;
            Source = "http://localhost:8099";
        }

        /// <summary>
        /// Sets up the page: registers its host ("hostService") and log ("trayUILogService")
        /// objects, shows the log in the activity window, sends the page's minimize and exit
        /// requests to the main window and its agent-service restarts to the agent-service
        /// control, and starts the agent service.
        /// </summary>
        public void SetBrowserService(IBrowserService browserService)
        {
            var hostService = new HostServiceProxy(browserService, _registryProvider);
            // The main window is looked up each time a request fires instead of being cached when
            // the handler is wired.
            hostService.MinimizeWindowRequested += (s, e) => WpfUtils.SafeInvoke(() => _windowProvider.GetMainWindow().WindowState = WindowState.Minimized);
            hostService.ExitApplicationRequested += (s, e) => WpfUtils.SafeInvoke(() => _windowProvider.GetMainWindow().Close());
            // The restart runs on the thread pool, so the page's request returns without waiting
            // for it to finish.
            hostService.StartAgentServiceRequested += (s, e) => Task.Run(() => _startAgentService.RestartAgentService());

            // The activity window is set up before the log proxy subscribes and before the start
            // task is queued, since both send notifications to this view model.
            _windowProvider.SetupActivityWindow(_activityWindowViewModel);
            var trayUiLogService = new TrayUiLogServiceProxy(browserService);
            trayUiLogService.TrayUiNotifyEvent += _activityWindowViewModel.LogProgressNotification;

            // The start is not awaited, so BrowserServiceSet is raised right away and its handlers
            // may run before the agent service has started or failed.
            Task.Run(() => StartAgentService());
            BrowserServiceSet?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> BrowserServiceSet;

        /// <summary>
        /// Runs off the UI thread, as the start waits for the service; a failure is logged and
        /// shown in the activity window.
        /// </summary>
        private void StartAgentService()
        {
            try
            {
                _startAgentService.Start();
            }
            catch (Exception ex)
            {
                // Only the exception message is kept. It goes both to the tray log and, as an
                // error-coloured "Startup" entry, to the activity window.
                new TrayUiLogger().Log(ex.Message, LogCategory.Error);
                _activityWindowViewModel.LogProgressNotification(new NotifyEventArgs
                {
                    EventSource = "Startup",
                    Message = ex.Message,
                    Color = ProgressNotifyColor.Error
                });
            }
        }
    }
}
