/*
 * Acts as the hub between the shell, its views and the acquisition service: views and the main
 * window subscribe to its events, and it holds the shared system model, user settings, view
 * metadata, view factories and warning flags. The constructor starts a named-pipe server and fills
 * the view tables; text arriving on the pipe becomes a request to show the sequence setup view and
 * open a sequence. Initialize runs critical init synchronously before the window is shown, then
 * the rest on a background task ending in ApplicationInitialized. Dispose saves settings and stops
 * the pipe server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.Framework.UI;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.Main;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Application;
using BrimerelFisher.Xcalibur.Service.Contract.Services;
using Brimerel.Xcalibur.Service.Utilities;
using Brimerel.Xcalibur.Common.Models;
using GatesheadConfiguration = Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;


namespace BrimerelFisher.Xcalibur.HomePage.Controller
{
    /// <summary>
    /// No creation policy is set, so MEF's default lets both exported contracts resolve to one
    /// shared instance unless an importer asks for a non-shared one.
    /// </summary>
    [Export(typeof(IApplicationController))]
    [Export(typeof(IApplicationControllerBase))]
    [SuppressMessage("ReSharper", "ClassTooBig")]
    internal class ApplicationController : IApplicationController, IApplicationControllerBase, IDisposable
    {
        /// <summary>
        /// Fallback images, written in the constructor into any view metadata that gives none.
        /// </summary>
        private const string DefaultRegularImageSource = "/Resources/Images/Toolbar_Default.png";
        private const string DefaultLargeImageSource = "/Resources/Images/Toolbar_Default_Large.png";
        /// <summary>
        /// Used both as the key of the view to show and as the module name for the command sent
        /// when pipe text arrives.
        /// </summary>
        private const string SequenceSetupViewId = "SequenceSetupViewModel";

        private readonly IAcquisitionManager _acquisitionManager;
        /// <summary>
        /// Imported with AllowDefault, so this and the logger are null when no export exists; both
        /// are passed on to UserSettings as given.
        /// </summary>
        private readonly ILegacyRegistryProvider _registryProvider;
        private readonly INamedPipeManager _namedPipeManager;
        private readonly ILogger _logger;

        private string _currentApplicationTitle;

        /// <summary>
        /// Forwards add and remove to the acquisition manager, so handlers live on the manager's
        /// event and receive whatever sender the manager raises with, not this controller.
        /// </summary>
        public event EventHandler<string> RequestConnectFinishedNotification
        {
            add { _acquisitionManager.RequestConnectFinishedNotification += value; }
            remove { _acquisitionManager.RequestConnectFinishedNotification -= value; }
        }

        public event EventHandler<string> CurrentApplicationTitleChange;
        public event EventHandler<ModuleCommandInvokedArgs> ModuleCommandInvoked;
        public event EventHandler<ChangeViewCommandArgs> ShowViewAndExecuteCommandRequested;
        public event EventHandler<string> ShowTrayNameExecuteCommandRequested;
        public event EventHandler<EventArgs> RequestRefreshView;
        public event EventHandler<CloseRequestEnum> CloseApplicationRequested;
        /// <summary>
        /// Raised at the end of the background init on a thread-pool thread, as is
        /// RequestRefreshView just before it, so handlers that touch UI must marshal to the
        /// dispatcher themselves.
        /// </summary>
        public event EventHandler ApplicationInitialized;
        public event EventHandler<bool> ApplicationEnabling;
        public event EventHandler<Exception> ApplicationInitializationError;

        public IDictionary<string, IViewMetaDataAttribute> ViewsMetaData { get; }
        /// <summary>
        /// Each factory reads the export's Value when called, so the view model is obtained when
        /// the factory is invoked, not during construction.
        /// </summary>
        public IDictionary<string, Func<ViewModelBase>> ViewFactories { get; }
        public IDictionary<WarningEnum.WarningState, bool> WarningStates { get; }

        public IUserSettings UserSettings { get; }

        public ISystemModel SystemModel { get; private set; }

        public string CurrentApplicationTitle
        {
            get { return _currentApplicationTitle; }
            // Raises CurrentApplicationTitleChange on every set, even when the value is unchanged.
            set
            {
                _currentApplicationTitle = value;
                CurrentApplicationTitleChange?.Invoke(this, _currentApplicationTitle);
            }
        }

        public string ApplicationTitle { get; }

        public string[] ApplicationStartArgs { get; set; }
        /// <summary>
        /// Captured when the field initializer runs, before the constructor body; it is null
        /// without a WPF Application, and then RefreshToolbarAndMenu does nothing.
        /// </summary>
        private readonly System.Windows.Threading.Dispatcher _dispatcher = Application.Current?.Dispatcher;

        #region Constructor

        [ImportingConstructor]
        //constructor
        [SuppressMessage("ReSharper", "TooManyDependencies")]
        public ApplicationController(IViewMetaDataService viewMetaDataService,
                                     [Import(AllowDefault = true)] ILegacyRegistryProvider registryProvider,
                                     IAcquisitionManager acquisitionManager,
                                     INamedPipeManager namedPipeManager,
                                     [Import(AllowDefault = true)] ILogger logger)
        {
            _acquisitionManager = acquisitionManager;
            _registryProvider = registryProvider;
            _namedPipeManager = namedPipeManager;
            _logger = logger;
            _namedPipeManager.Initialize(HomePageConstants.ModuleCommands);
            _namedPipeManager.StartServer();
            _namedPipeManager.ReceiveString += NamedPipeManagerReceiveString;

            SystemModel = new SystemModel();
            UserSettings = new UserSettings(registryProvider);
            ApplicationTitle = AppStrings.ApplicationTitle;
            CurrentApplicationTitle = ApplicationTitle;
            ViewsMetaData = new Dictionary<string, IViewMetaDataAttribute>();
            ViewFactories = new Dictionary<string, Func<ViewModelBase>>();
            WarningStates = new Dictionary<WarningEnum.WarningState, bool>();
            LoadWarnings();
            // The lambda captures the per-iteration loop variable, so each factory returns its own
            // entry's value; a duplicate key makes Add throw ArgumentException and stops
            // construction.
            foreach (var metaDataEntry in viewMetaDataService.ViewsMetaData)
            {
                ViewsMetaData.Add(metaDataEntry.Key, metaDataEntry.Value.Metadata);
                ViewFactories.Add(metaDataEntry.Key, () => metaDataEntry.Value.Value);
                // Missing images are filled by casting to the concrete ViewMetaDataAttribute, so
                // metadata of another type without an image would throw InvalidCastException.
                if (string.IsNullOrWhiteSpace(metaDataEntry.Value.Metadata.RegularImageSource))
                {
                    ((ViewMetaDataAttribute)metaDataEntry.Value.Metadata).RegularImageSource = DefaultRegularImageSource;
                }
                if (string.IsNullOrWhiteSpace(metaDataEntry.Value.Metadata.LargeImageSource))
                {
                    ((ViewMetaDataAttribute)metaDataEntry.Value.Metadata).LargeImageSource = DefaultLargeImageSource;
                }
            }
            // Subscribing through the forwarding event attaches this handler to the acquisition
            // manager itself.
            RequestConnectFinishedNotification += (sender, s) =>
                {
                    //Update available commands after connection event
                    RefreshToolbarAndMenu();
                };

            _acquisitionManager.FoundationServicesStateChanged += RefreshToolbarAndMenu;
        }

        #endregion Constructor

        #region Methods

        public void InvokeModuleCommand(string moduleName, string commandName, object parameters)
        {
            // Handlers run before the main window is activated, so the window comes forward after
            // the command has been dispatched; with no WPF Application the activation is skipped.
            ModuleCommandInvoked?.Invoke(this, new ModuleCommandInvokedArgs(moduleName, commandName, parameters));

            if (Application.Current != null)
            {
                Application.Current.MainWindow?.Activate();
            }
        }

        public void ShowView(ChangeViewCommandArgs args)
        {
            ShowViewAndExecuteCommandRequested?.Invoke(this, args);
        }

        public void ShowView(string moduleName)
        {
            var args = new ChangeViewCommandArgs(moduleName, null);
            ShowViewAndExecuteCommandRequested?.Invoke(this, args);
        }

        public void ShowTrayNameDialog(string trayName)
        {
            ShowTrayNameExecuteCommandRequested?.Invoke(this, trayName);
        }

        public void Dispose()
        {
            UserSettings.Save(false);
            _namedPipeManager.StopServer();
        }

        private void LoadWarnings()
        {
            WarningStates.Add(WarningEnum.WarningState.WarnCalibrationFilesNotExist, true);
        }

        public AboutBoxInfoModel LoadAboutBoxInfo()
        {
            return _registryProvider.RetrieveAboutBoxInfoFromRegistry();
        }

        public void RefreshView()
        {
            RequestRefreshView?.Invoke(this, EventArgs.Empty);
        }

        public bool IsAcquisitionServiceConnected => _acquisitionManager.IsConnected;

        public void ConnectToAcquisitionService(TimeSpan timeout)
        {
            _acquisitionManager.ConnectToAcquisitionService(timeout);
        }

        public void DisconnectFromAcquisitionService()
        {
            _acquisitionManager.DisconnectFromAcquisitionService();
        }

        public void RefreshToolbarAndMenu()
        {
            // InvalidateRequerySuggested makes WPF re-query CanExecute on commands; it is called
            // directly on the UI thread and otherwise sent there with a blocking Invoke, so a
            // background caller waits until the UI thread has run it.
            if (_dispatcher != null && _dispatcher.CheckAccess())
            {
                CommandManager.InvalidateRequerySuggested();
                return;
            }

            _dispatcher?.Invoke(new Action(CommandManager.InvalidateRequerySuggested));
        }

        public void Initialize(Action showWindow, IList<IApplicationInit> initList)
        {
            // Critical init completes on the calling thread before the window appears;
            // non-critical init starts afterwards and Initialize returns without waiting for it.
            InitCritical(initList);

            showWindow();

            AsyncUtilities.FireAndForget(
                Task.Run(async () => await InitNonCritical(initList)),
                (ex) =>
                {
                    // Failures that CheckConnectionFailure recognises as refused connections are
                    // not raised as ApplicationInitializationError; every other exception is.
                    if (!CheckConnectionFailure(ex))  //Handled error by displaying dialog
                    {
                        ApplicationInitializationError?.Invoke(this, ex);
                    }
                });
        }

        public void RaiseApplicationEnabling(bool isEnable)
        {
            WpfUtils.SafeInvoke(() => { ApplicationEnabling?.Invoke(this, isEnable); });
        }

        public void RequestCloseApplication(CloseRequestEnum closeRequest)
        {
            // None is dropped, so only the two switch requests reach CloseApplicationRequested
            // subscribers.
            if (closeRequest != CloseRequestEnum.None)
            {
                CloseApplicationRequested?.Invoke(this, closeRequest);
            }
        }

        #endregion

        private void InitCritical(IEnumerable<IApplicationInit> initList)
        {
            // Settings load first because the next step copies EnableXAppStoreAutoUpdate from them
            // into the system model's features, which must be the concrete ClientFeatures type for
            // the cast to succeed.
            UserSettings.Load(_logger);
            ((ClientFeatures)SystemModel.ClientFeatures).EnableXAppStoreAutoUpdate = UserSettings.EnableXAppStoreAutoUpdate;

            // Each init gets the same SystemModel in list order, so later inits can see what
            // earlier ones set.
            foreach (var init in initList)
            {
                init.InitCritical(SystemModel);
            }
        }

        private async Task InitNonCritical(IEnumerable<IApplicationInit> initList)
        {
            // The connection is requested with a two-minute timeout before any non-critical init
            // runs, still on the background thread.
            ConnectToAcquisitionService(TimeSpan.FromMinutes(2));

            // Inits are awaited one at a time; an exception stops the loop, skips the feature
            // update and ApplicationInitialized, and reaches the error callback in Initialize.
            foreach (var init in initList)
            {
                await init.InitNonCritical(SystemModel);
            }

            var clientFeatures = SystemModel.ClientFeatures as ClientFeatures;
            UpdateClientFeatures(clientFeatures);

            RefreshView();

            ApplicationInitialized?.Invoke(this, EventArgs.Empty);
        }

        private void NamedPipeManagerReceiveString(string received)
        {
            // The callback ignores its argument and sends the open-sequence command with the
            // received text as the parameter, to be run by whichever handler shows the view.
            var args = new ChangeViewCommandArgs(SequenceSetupViewId, _ => InvokeModuleCommand(SequenceSetupViewId, HomePageConstants.OpenSequenceCommand, received));
            ShowViewAndExecuteCommandRequested?.Invoke(this, args);
        }

        private void UpdateClientFeatures(ClientFeatures features)
        {
            // With no configuration nothing changes and the flags keep their earlier values. A
            // full configuration sets the LC panel, both chevrons, menu items, download icons,
            // recent methods, default grid columns and restart toolbar true and ShowAcquireXItems
            // false. A non-full AcquireXGateshead type sets HideMonitorView, default grid columns
            // and the restart toolbar true and the rest false. Any other non-full type sets only
            // ShowAcquireXItems true. HideMonitorView follows the type alone.
            if (SystemModel.GatesheadConfiguration != null)
            {
                features.ShowLcPanel = SystemModel.GatesheadConfiguration.IsFullGatesheadConfiguration;
                features.HideMonitorView = SystemModel.GatesheadConfiguration.GatesheadConfigurationType ==
                                           GatesheadConfiguration.GhConfigurationType.AcquireXGateshead;
                features.ShowDefaultGhSequenceGridColumns = SystemModel.GatesheadConfiguration.IsFullGatesheadConfiguration ||
                                                            SystemModel.GatesheadConfiguration.GatesheadConfigurationType ==
                                                            GatesheadConfiguration.GhConfigurationType.AcquireXGateshead;
                features.ShowInstrumentSetupChevron = SystemModel.GatesheadConfiguration.IsFullGatesheadConfiguration;
                features.ShowSequenceSetupChevron = SystemModel.GatesheadConfiguration.IsFullGatesheadConfiguration;
                features.ShowGhMenuItems = SystemModel.GatesheadConfiguration.IsFullGatesheadConfiguration;
                features.ShowGhDownloadIcons = SystemModel.GatesheadConfiguration.IsFullGatesheadConfiguration;
                features.ShowGhRecentMethods = SystemModel.GatesheadConfiguration.IsFullGatesheadConfiguration;
                features.ShowRestartAcqToolBar = SystemModel.GatesheadConfiguration.IsFullGatesheadConfiguration ||
                                                 SystemModel.GatesheadConfiguration.GatesheadConfigurationType ==
                                                 GatesheadConfiguration.GhConfigurationType.AcquireXGateshead;
                features.ShowAcquireXItems = !SystemModel.GatesheadConfiguration.IsFullGatesheadConfiguration &&
                                             SystemModel.GatesheadConfiguration.GatesheadConfigurationType !=
                                             GatesheadConfiguration.GhConfigurationType.AcquireXGateshead;
            }
        }

        private bool CheckConnectionFailure(Exception ex)
        {
            // Returns true if the exception itself is a refused connection or, for an
            // AggregateException, if any exception in its flattened tree is; Flatten unwraps
            // nested aggregates, so an aggregate inside an aggregate wrapping an
            // HttpRequestException over a ConnectFailure WebException still gives true.
            if (IsHttpConnectionFailure(ex))
            {
                return true;
            }

            var aex = ex as AggregateException;
            if (aex != null)
            {
                foreach (var inner in aex.Flatten().InnerExceptions)
                {
                    if (IsHttpConnectionFailure(inner))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool IsHttpConnectionFailure(Exception ex)
        {
            // Only two shapes count: a WebException itself, or one directly inside an
            // HttpRequestException. Deeper nesting, or any status other than ConnectFailure such
            // as Timeout, returns false.
            var webException = ex as WebException;
            if (webException == null)
            {
                webException = (ex as HttpRequestException)?.InnerException as WebException;
            }

            if (webException != null && webException.Status == WebExceptionStatus.ConnectFailure)
            {
                return true;
            }

            return false;
        }
    }
}
