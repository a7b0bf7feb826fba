/*
 * Hosts a browser-based monitor page and tracks whether an experiment job is running, exposing
 * that as IsRunningAcquireXExperiment. The page path comes from an app setting resolved against
 * the executing assembly's folder. When the host supplies a browser service, SetBrowserService
 * builds an exchange proxy whose callbacks let the page read the current experiment, the last
 * injection error and a JSON configuration, and launch registered applications. Activations and
 * experiment start/end events all end in UpdateAcquisitionView, which only raises a change
 * notification so bindings re-read the property. Experiment events are ignored until the first
 * activation's delayed refresh has set _firstActivated.
 */
using System;
using System.ComponentModel.Composition;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.UXLibrary.Common.Services;

using BrimerelFisher.Xcalibur.AppLibManager;
using BrimerelFisher.Xcalibur.AppLibrary.BaseInfo;
using BrimerelFisher.Xcalibur.BrowserSupport;
using BrimerelFisher.Xcalibur.Framework.UI.ToolBar;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Services.XcalService;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.Contract.Experiment;
using BrimerelFisher.Xcalibur.Service.Contract.Extensions;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Events;
using BrimerelFisher.Xcalibur.Utilities;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.RealtimeDisplay
{
    /// <summary>
    /// Exported under its own type and as ViewModelBase, so it can be imported directly or among
    /// the view models; the metadata registers it under RealTimeDisplayView with its menu label key
    /// and toolbar images.
    /// </summary>
    [Export]
    [Export(typeof(ViewModelBase))]
    [ViewMetaData(ViewNames.RealTimeDisplayView, ViewDisplayNameKey, 2,
        RegularImageSource, LargeImageSource, null)]
    internal class AcquireXMonitorViewModel : ProvideCommandsViewModelBase, ISupportBrowserService
    {
        private const string RegularImageSource = "/Resources/Images/Toolbar_RealtimePlotView.png";
        private const string LargeImageSource = "/Resources/Images/Toolbar_RealtimePlotView_Large.png";
        private const string ViewDisplayNameKey = "View_RealtimePlotView_MenuLabel";
        /// <summary>
        /// Kept as a constant so every notification path raises the same property name.
        /// </summary>
        private const string IsRunningAcquireXExperimentPropertyName = nameof(IsRunningAcquireXExperiment);

        /// <summary>
        /// Experiment events wait DelayTime (100 ms) before refreshing; the first activation waits
        /// DelayTime * 20, which is 2000 ms.
        /// </summary>
        private const int DelayTime = 100; //ms

        /// <summary>
        /// Null when the setting is missing or empty, or when the assembly folder cannot be
        /// resolved; otherwise the relative setting joined to the executing assembly's directory.
        /// </summary>
        public string Source { get; }

        public RealtimeDisplayViewModel RealtimeDisplay { get; set; }

        /// <summary>
        /// Computed on every read, so it only changes in the view when a property change
        /// notification is raised; it is true only when a job id is non-blank and client features
        /// do not hide the monitor view.
        /// </summary>
        public bool IsRunningAcquireXExperiment =>
            !string.IsNullOrWhiteSpace(_currentExperimentController.CurrentExperimentJobId)
            && !_applicationController.SystemModel.ClientFeatures.HideMonitorView;

        internal AcquireXExchangeProxy DataExchangeService => _dataExchangeService;

        private readonly IMessageBoxService _messageBoxService;
        private readonly IApplicationController _applicationController;
        private readonly IAppLibManager _appLibManager;
        private readonly ILogger _logger;

        /// <summary>
        /// Manual reset: once set by the first activation it stays set, so later waits on it return
        /// at once.
        /// </summary>
        private readonly ManualResetEvent _firstActivationSignal = new ManualResetEvent(false);

        /// <summary>
        /// Null until SetBrowserService runs; created at most once.
        /// </summary>
        private AcquireXExchangeProxy _dataExchangeService;

        private LoggerServiceProxy _loggerService;


        private ICurrentExperimentController _currentExperimentController;

        /// <summary>
        /// Set only inside the delayed continuation of the first activation, which runs on a
        /// thread-pool thread.
        /// </summary>
        private bool _firstActivated;

        public event EventHandler<EventArgs> BrowserServiceSet;

        [ImportingConstructor]
        public AcquireXMonitorViewModel(RealtimeDisplayViewModel realtimeDisplay, IViewDefaultServices viewServices,
            IExperimentManager experimentManager,
            ICurrentExperimentController currentExperimentController,
            IAppLibManager appLibManager)
            : base(viewServices.MenuService, viewServices.ToolBarService, viewServices.StatusBarService)
        {
            _applicationController = viewServices.ApplicationController;
            _messageBoxService = viewServices.MessageBoxService;
            _appLibManager = appLibManager;
            _logger = viewServices.Logger;

            RealtimeDisplay = realtimeDisplay;

            _currentExperimentController = currentExperimentController;
            // Start and end both lead to UpdateAcquisitionView so the running flag is re-evaluated
            // when a job id appears or clears.
            _currentExperimentController.CurrentExperimentStarted += OnExperimentStarted;
            _currentExperimentController.CurrentExperimentEnded += OnExperimentEnded;

            // When the setting is absent, Source stays null and no page path is set.
            var path = ConfigurationManager.AppSettings["AcquireXMonitorNewHostAddress"];
            if (!string.IsNullOrEmpty(path))
            {
                var folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (folder != null) Source = Path.Combine(folder, path);
            }

        }

        protected override void OnActivate()
        {
            RealtimeDisplay.Activate();

            // The first activation takes the delayed path; every later one refreshes at once.
            if (!_firstActivated)
            {
                _firstActivationSignal.Set();

                // delay to enlarge the time gap to give the browser enough time to run the javascript 'window.load'
                Task.Delay(DelayTime * 20).ContinueWith(_ =>
                {
                    // Runs about 2000 ms after activation; _firstActivated is set only after this
                    // refresh, so experiment events arriving earlier are dropped rather than
                    // refreshing a page that is still loading.
                    UpdateAcquisitionView();
                    _applicationController.RefreshView();
                    _firstActivated = true;

                    OnPropertyChanged(IsRunningAcquireXExperimentPropertyName);
                });
            }
            else
            {
                // Later activations refresh immediately because the page has already loaded.
                UpdateAcquisitionView();
                _applicationController.RefreshView();

                OnPropertyChanged(IsRunningAcquireXExperimentPropertyName);
            }

        }

        protected override void OnDeactivate()
        {
            RealtimeDisplay.Deactivate();
        }

        public void SetBrowserService(IBrowserService browserService)
        {
            // Only the first call builds the proxies and raises BrowserServiceSet; later calls,
            // even with a different browser service, change nothing.
            if (_dataExchangeService == null)
            {
                _dataExchangeService = new AcquireXExchangeProxy(browserService);
                _dataExchangeService.SetGetCurrentExperiment(GetCurrentExperiment);
                _dataExchangeService.SetGetLastError(GetLastError);
                _dataExchangeService.SetLaunchApplication(LaunchApplication);
                _dataExchangeService.SetGhCardConfiguration(GetGhCardConfiguration);

                // Bridges logging from the page to _logger through the same browser service.
                _loggerService = new LoggerServiceProxy(browserService, _logger, true);

                // Lets listeners know the exchange proxy now exists and can be used.
                BrowserServiceSet?.Invoke(this, EventArgs.Empty);
            }
        }

        private void LaunchApplication(string appName, string cmdLineParameters)
        {
            // Compares each registered name, trimmed, to appName with exact case-sensitive
            // equality; the first match wins and an unknown name launches nothing.
            var app = _appLibManager.AppBaseInfo.AppLibBaseInfos.FirstOrDefault(a => a.Name.Trim() == appName);
            // An entry named "UnitTest" is never launched.
            if (app != null && app.Name != "UnitTest")
            {
                // A failure while launching is reported in a message box instead of being thrown
                // back to the page call.
                Service.Contract.Extensions.Utilities.TryCatchMessageBox(() =>
                {
                    InvokeApp.Launch(app.AppPath, cmdLineParameters, false, false, true);
                });
            }
        }

        /// <summary>
        /// Async void event handler: the try/catch is what keeps an exception after the await from
        /// escaping unhandled.
        /// </summary>
        private async void OnExperimentStarted(object sender, string e)
        {
            _logger.LogInformation("C# OnExperimentStarted");


            // do not update the view until the view finishes loading
            if (!_firstActivated) return;

            // _firstActivationSignal is only ever set by the first activation, so this wait returns
            // at once for every call that got past the _firstActivated check.
            _firstActivationSignal.WaitOne();

            try
            {
                // Gives the current-experiment state 100 ms to settle before the view re-reads it.
                await Task.Delay(DelayTime);

                UpdateAcquisitionView();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex);
                SafeShowErrorMessage(ErrorStrings.HTMLError, ex);
            }
        }

        /// <summary>
        /// Same gating and delay as OnExperimentStarted, so the flag drops once the job id clears.
        /// </summary>
        private async void OnExperimentEnded(object sender, string e)
        {
            // do not update the view until the view finishes loading
            if (!_firstActivated) return;

            _firstActivationSignal.WaitOne();

            try
            {
                await Task.Delay(DelayTime);

                UpdateAcquisitionView();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex);
                SafeShowErrorMessage(ErrorStrings.HTMLError, ex);
            }
        }

        /// <summary>
        /// Read live each time the page asks, so the page always gets the controller's current
        /// experiment.
        /// </summary>
        private AcqXExperiment GetCurrentExperiment()
        {
            return _currentExperimentController.CurrentExperiment;
        }

        private InjectionErrorEventArgs GetLastError()
        {
            return _currentExperimentController.LastError;
        }

        private void UpdateAcquisitionView()
        {
            OnPropertyChanged(IsRunningAcquireXExperimentPropertyName);
        }

        /// <summary>
        /// Joins the caller's text and the exception message with a newline, e.g. "HTML error" and
        /// "Timeout" become two lines.
        /// </summary>
        private void SafeShowErrorMessage(string errorMessage, Exception ex)
        {
            string message = $"{errorMessage}\n{ex.Message}";
            SafeShowErrorMessage(message);
        }

        /// <summary>
        /// Shows the box directly when the dispatcher has thread access; otherwise Invoke marshals
        /// the call onto the dispatcher.
        /// </summary>
        private void SafeShowErrorMessage(string message)
        {
            if (Dispatcher.CurrentDispatcher.CheckAccess())
            {
                _messageBoxService.Show(message, AppStrings.ApplicationTitle, MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
            }
            else
            {
                Dispatcher.CurrentDispatcher.Invoke(() => _messageBoxService.Show(
                    message,
                    AppStrings.ApplicationTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation));
            }
        }

        /// <summary>
        /// Camel-case resolution makes the JSON property names start lower-case, e.g. a property
        /// SlotCount is written as slotCount, for the page's script.
        /// </summary>
        private string GetGhCardConfiguration()
        {
            return JsonConvert.SerializeObject(_applicationController.SystemModel.GatesheadConfiguration, new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });
        }
    }
}
