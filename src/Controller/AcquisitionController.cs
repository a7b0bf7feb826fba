using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Constants;
using Brimerel.Xcalibur.Common.Models.Experiment.Constants;
using Brimerel.Xcalibur.Common.Models.Experiment.Events;
using Brimerel.Xcalibur.Common.Models.Experiment.Services;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.Service.ImplAcquisition;
using BrimerelFisher.Xcalibur.Framework.UI;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.ToolBar;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.Gateshead.Constants;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.Gateshead.ViewModels.EquilibrateLC;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.ViewModels;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Services;

namespace BrimerelFisher.Xcalibur.HomePage.Controller
{
    /// <summary>
    /// Exported through MEF. It owns the acquisition commands, the Action menu and the restart
    /// toolbar item, and records each action in the audit trail.
    /// </summary>
    [Export(typeof(IAcquisitionController))]
    internal class AcquisitionController : IAcquisitionController, IAcquisitionCommandButtons, IDisposable
    {
        #region Private Members

        /// <summary>
        /// Permission id for starting an analysis.
        /// </summary>
        private const uint StartAnalysisPermissionId = 32859;

        /// <summary>
        /// Permission id for stopping an analysis.
        /// </summary>
        private const uint StopAnalysisPermissionId = 32860;

        /// <summary>
        /// Permission id for pausing an analysis.
        /// </summary>
        private const uint PauseAnalysisPermissionId = 32861;

        /// <summary>
        /// Permission id for turning all devices on.
        /// </summary>
        private const uint TurnAllDevicesOnPermissionId = 32894;

        /// <summary>
        /// Permission id for turning all devices to standby.
        /// </summary>
        private const uint TurnAllDevicesStandbyPermissionId = 32895;

        /// <summary>
        /// Permission id for turning all devices off.
        /// </summary>
        private const uint TurnAllDevicesOffPermissionId = 32896;

        /// <summary>
        /// Permission id for turning devices on automatically.
        /// </summary>
        private const uint AutoDeviceOnAllDevicesPermissionId = 32897;

        /// <summary>
        /// Time span for 1 seconds.
        /// </summary>
        private readonly TimeSpan _oneSecond = TimeSpan.FromSeconds(1);

        /// <summary>
        /// The acquisition manager.
        /// </summary>
        private readonly IAcquisitionManager _acquisitionManager;

        /// <summary>
        /// Checks and reports user permissions for each permission id.
        /// </summary>
        private readonly IAccessPermissionCheck _accessPermissionCheck;

        /// <summary>
        /// The audit trail manager.
        /// </summary>
        private readonly IAuditTrailManager _auditTrailManager;

        /// <summary>
        /// The instrument registry keys manager.
        /// </summary>
        private readonly ILegacyRegistryProvider _legacyRegistryProvider;

        private readonly IMessageBoxService _messageBoxService;

        private readonly ILogger _logger;

        private readonly Brimerel.Xcalibur.Service.Contracts.Common.Client.IExperimentClient _experimentClient;

        /// <summary>
        /// The application controller.
        /// </summary>
        private readonly IApplicationController _applicationController;

        private readonly IViewModelFactory _viewModelFactory;

        private readonly IModalDialogService _dialogService;

        /// <summary>
        /// Null when no IEquilibrateManager is exported, because the import allows a default. Every
        /// use checks for null first.
        /// </summary>
        private readonly IEquilibrateManager _equilibrateManager;

        /// <summary>
        /// Forwards the restart status of the acquisition service.
        /// </summary>
        private readonly Action<string> _refreshRestartAcquisitionServiceStatusHandler;

        /// <summary>
        /// The semaphore for the acquisition service connection.
        /// </summary>
        /// <remarks>Null when the acquisition service is unavailable.</remarks>
        private SemaphoreSlim _semaphoreConnectedAcquisitionService;

        /// <summary>
        /// Determines whether this instance is disposed.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Used to confirm the User if the Equilibration is cancelled before Acquisition.
        /// </summary>
        private EquilibrateConfirmationViewModel _equilibrateConfirmationViewModel;

        #endregion

        /// <summary>
        /// Occurs when the state of the pause changes.
        /// </summary>
        public event EventHandler<bool> PauseStateChanged;

        /// <summary>
        /// Gets a value indicating whether the queue is empty.
        /// </summary>
        public event Func<bool> IsAcqQueueEmpty;

        /// <summary>
        /// Occurs when the restart acquisition service toolbar icon and tooltip should be refreshed.
        /// </summary>
        public event Action<bool, string> RefreshRestartAcqSvcToolbarIcon;

        /// <summary>
        /// Occurs when the restart status of the acquisition service changes.
        /// </summary>
        public event Action<string> RefreshRestartAcquisitionServiceStatus;

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionController"/> class.
        /// </summary>
        /// <param name="acquisitionManager">The acquisition manager.</param>
        /// <param name="legacyRegistryProvider">The instrument registry keys manager.</param>
        /// <param name="serviceClientFactory">The service client factory.</param>
        /// <param name="viewDefaultServices">The View Default Services.</param>
        [ImportingConstructor]
        public AcquisitionController(
            IAcquisitionManager acquisitionManager,
            ILegacyRegistryProvider legacyRegistryProvider,
            IServiceClientFactory serviceClientFactory,
            IViewDefaultServices viewDefaultServices,
            [Import(AllowDefault = true)] IEquilibrateManager equilibrateManager)
        {
            _acquisitionManager = acquisitionManager;
            _legacyRegistryProvider = legacyRegistryProvider;
            _accessPermissionCheck = viewDefaultServices.AccessPermissionCheck;
            _auditTrailManager = viewDefaultServices.AuditTrailManager;
            _messageBoxService = viewDefaultServices.MessageBoxService;
            _logger = viewDefaultServices.Logger;
            _applicationController = viewDefaultServices.ApplicationController;
            _applicationController.ApplicationInitialized += ApplicationInitialized;
            _equilibrateManager = equilibrateManager;
            _viewModelFactory = viewDefaultServices.ViewModelFactory;
            _dialogService = viewDefaultServices.DialogService;

            _acquisitionManager.RequestShowErrorMessage += RequestShowErrorMessage;
            _acquisitionManager.RequestConnectFinishedNotification += AcquisitionManagerOnRequestConnectFinishedNotification;
            // Kept in a field so that Dispose can unsubscribe the same delegate instance. A new
            // lambda written in Dispose would be a different delegate and would not be removed.
            _refreshRestartAcquisitionServiceStatusHandler = s => RefreshRestartAcquisitionServiceStatus?.Invoke(s);
            _acquisitionManager.RefreshRestartAcquisitionServiceStatus += _refreshRestartAcquisitionServiceStatusHandler;
            _acquisitionManager.FoundationServicesStateChanged += FoundationServicesStateChanged;

            _experimentClient = serviceClientFactory.GetExperimentClient();
            _experimentClient.ExperimentAcqPauseResumeChangedEventRaised += ExperimentClient_OnExperimentAcqPauseResumeChangedEventRaised;

            StartCommand = new AsyncCommand(StartCommandExecute, StartCommandCanExecute);
            StopCommand = new AsyncCommand(StopCommandExecute, StopCommandCanExecute);
            TogglePauseCommand = new AsyncCommand(TogglePauseCommandExecute, TogglePauseCommandCanExecute);
            TurnAutoDevicesOnCommand = new RelayCommand<object>(TurnAutoDevicesOnCommandExecute, TurnAutoDevicesOnCommandCanExecute);
            TurnDevicesOffCommand = new RelayCommand(TurnDevicesOffCommandExecute, TurnDevicesOffCommandCanExecute);
            TurnDevicesStandbyCommand = new RelayCommand(TurnDevicesStandbyCommandExecute, TurnDevicesStandbyCommandCanExecute);
            TurnDevicesOnCommand = new RelayCommand(TurnDevicesOnCommandExecute, TurnDevicesOnCommandCanExecute);
            RestartAcquisitionServiceOnCommand = 
                new DecoratorCommand(new AsyncCommand(RestartAcquisitionServiceOnCommandExecute, RestartAcquisitionServiceOnCommandCanExecute));
            // Must be read before BuildActionMenu, because the automatic-on menu item takes its
            // initial IsChecked from this value.
            IsAutomaticDevicesOn = _legacyRegistryProvider.RetrieveDevicesAutomaticOnFromRegistry();
            ActionMenu = BuildActionMenu(viewDefaultServices.MenuService);
            // Built after the commands exist, and passes this instance to the toolbar factory.
            RestartAcqSvcToolbarCommandItem = BuildRestartAcqSvcToolbarCommandItem(viewDefaultServices.ToolBarService);
            // Maximum wait for the reconnect signal after a successful service restart.
            SignalConnectedAcquisitionServiceTimeout = TimeSpan.FromSeconds(60);
        }

        #region Properties

        /// <summary>
        /// Gets the start command.
        /// </summary>
        /// <value>
        /// The start command.
        /// </value>
        public ICommand StartCommand { get; }

        /// <summary>
        /// Gets the stop command.
        /// </summary>
        /// <value>
        /// The stop command.
        /// </value>
        public ICommand StopCommand { get; }

        /// <summary>
        /// Gets the toggle pause command.
        /// </summary>
        /// <value>
        /// The toggle pause command.
        /// </value>
        public ICommand TogglePauseCommand { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is paused.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is paused; otherwise, <c>false</c>.
        /// </value>
        public bool IsPaused { get; private set; }

        /// <summary>
        /// Gets the turn automatic devices on command.
        /// </summary>
        /// <value>
        /// The turn automatic devices on command.
        /// </value>
        public ICommand TurnAutoDevicesOnCommand { get; }

        /// <summary>
        /// Gets the turn devices off command.
        /// </summary>
        /// <value>
        /// The turn devices off command.
        /// </value>
        public ICommand TurnDevicesOffCommand { get; }

        /// <summary>
        /// Gets the turn devices standby command.
        /// </summary>
        /// <value>
        /// The turn devices standby command.
        /// </value>
        public ICommand TurnDevicesStandbyCommand { get; }

        /// <summary>
        /// Gets the turn devices on command.
        /// </summary>
        /// <value>
        /// The turn devices on command.
        /// </value>
        public ICommand TurnDevicesOnCommand { get; }

        /// <summary>
        /// Gets the restart acquisition service command.
        /// </summary>
        /// <value>
        /// The restart acquisition service command.
        /// </value>
        public ICommand RestartAcquisitionServiceOnCommand { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is automatic devices on.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is automatic devices on; otherwise, <c>false</c>.
        /// </value>
        public bool IsAutomaticDevicesOn { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the Acquisition Service is Connected to the PC.
        /// </summary>
        public bool IsConnected => _acquisitionManager.IsConnected;

        /// <summary>
        /// Gets the Action run menu.
        /// </summary>
        public MenuGroupItem ActionMenu { get; }

        /// <summary>
        /// Toolbar button for restarting the acquisition service. Its visibility is set once the
        /// application has initialized.
        /// </summary>
        public ToolBarCommandItem RestartAcqSvcToolbarCommandItem { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the command buttons are disabled.
        /// </summary>
        public bool DisableAnalysisButtonCommands { get; set; }

        /// <summary>
        /// Upper bound for waiting on the reconnect after a restart.
        /// </summary>
        private TimeSpan SignalConnectedAcquisitionServiceTimeout { get; set; }

        #endregion

        /// <summary>
        /// Refreshes the restart icon and its tooltip whenever the foundation services change
        /// state.
        /// </summary>
        public void FoundationServicesStateChanged()
        {

            // The icon is enabled by the same condition that selects the restart description text:
            // monitor running, acquisition not paused, not stopped.
            var tooltip = RestartAcqSvcTooltip(out var isMonitorServiceRunning, out var isAcquisitionServicePaused, out var isAcquisitionServiceStopped);
            RefreshRestartAcqSvcToolbarIcon?.Invoke(isMonitorServiceRunning && !isAcquisitionServicePaused && !isAcquisitionServiceStopped, tooltip);
        }

        /// <summary>
        /// Builds one status line per problem, each followed by a newline, then a closing line. For
        /// example, if the monitor is stopped and acquisition is paused, the result is
        /// MonitorSvcStopped, newline, AcqSvcPaused, newline, PleaseRestartAcqSvc.
        /// </summary>
        public string RestartAcqSvcTooltip(out bool isMonitorServiceRunning, out bool isAcquisitionServicePaused, out bool isAcquisitionServiceStopped)
        {
            isMonitorServiceRunning = _acquisitionManager.IsMonitorServiceRunning();
            isAcquisitionServicePaused = _acquisitionManager.IsAcquisitionServicePaused();
            isAcquisitionServiceStopped = _acquisitionManager.IsAcquisitionServiceStopped();
            
            var monitorService = isMonitorServiceRunning ? string.Empty : AcquisitionServiceStrings.MonitorSvcStopped;
            // The newline is added only when a status text is present, so no blank lines appear.
            var monitorSvcText = monitorService + (string.IsNullOrWhiteSpace(monitorService) ? string.Empty : Environment.NewLine);
            
            var acqSvcPaused = isAcquisitionServicePaused ? AcquisitionServiceStrings.AcqSvcPaused : string.Empty;
            acqSvcPaused += (string.IsNullOrWhiteSpace(acqSvcPaused) ? string.Empty : Environment.NewLine);
            
            var acqSvcStopped = isAcquisitionServiceStopped ? AcquisitionServiceStrings.AcqSvcStopped : string.Empty;
            acqSvcStopped += (string.IsNullOrWhiteSpace(acqSvcStopped) ? string.Empty : Environment.NewLine);
            
            var restartText = isMonitorServiceRunning && !isAcquisitionServicePaused && !isAcquisitionServiceStopped
                ? CommandStrings.Toolbar_Restart_AcqSvc_Description
                : AcquisitionServiceStrings.PleaseRestartAcqSvc;

            return monitorSvcText + acqSvcPaused + acqSvcStopped + restartText;
        }

        /// <summary>
        /// Get the names of the installed devices.
        /// </summary>
        /// <returns>Array of device names.</returns>
        public string[] GetInstalledDeviceNames()
        {
            return _acquisitionManager.GetInstalledDeviceNames();
        }

        /// <summary>
        /// Releases the event subscriptions.
        /// </summary>
        public void Dispose()
        {
            // Repeated calls do nothing after the first one.
            if (!_isDisposed)
            {
                _isDisposed = true;
                _acquisitionManager.RequestConnectFinishedNotification -= AcquisitionManagerOnRequestConnectFinishedNotification;
                _acquisitionManager.RefreshRestartAcquisitionServiceStatus -= _refreshRestartAcquisitionServiceStatusHandler;
                _acquisitionManager.FoundationServicesStateChanged -= FoundationServicesStateChanged;
                _experimentClient.ExperimentAcqPauseResumeChangedEventRaised -= ExperimentClient_OnExperimentAcqPauseResumeChangedEventRaised;
            }
        }

        /// <summary>
        /// Executes the start command.
        /// </summary>
        private async Task StartCommandExecute()
        {
            // If the user does not have access to the feature, return false
            if (!_accessPermissionCheck.IdCheckForUser(StartAnalysisPermissionId, AuthorizationEventStrings.StartAnalysis))
            {
                return;
            }

            // If the EquilibrateManager is available and Equilibration is processing a LightRefresh
            // the User needs to confirm that the LightRefresh is to be stopped.

            if (_equilibrateManager != null && _equilibrateManager.IsEquilibrating)
            {
                await EquilibrateLcConfirmation();
            }
            else
            {
                await StartAcquisition();
            }
        }

        /// <summary>
        /// Asks the user whether to stop the running equilibration, then starts acquisition only on
        /// the paths shown below.
        /// </summary>
        private async Task EquilibrateLcConfirmation()
        {
            // Call the modal dialog, providing the ViewModel as the DataContext.
            _equilibrateConfirmationViewModel = _viewModelFactory.GetOrCreateViewModel<EquilibrateConfirmationViewModel>();
            var dialogResult = Convert.ToBoolean(_dialogService
                .ShowModalDialog(_equilibrateConfirmationViewModel, new WindowOptions { IsUserClosable = true, IsUserSizable = true }));

            // Convert.ToBoolean turns a null dialog result into false, so closing the dialog
            // starts nothing.
            if (dialogResult)
            {
                // Set before the cancel or the pause check, so the equilibrate manager already
                // knows a start was requested.
                _equilibrateManager.AcquisitionAction = AcquisitionStepEnum.Start;

                // If the StopRequested flag is set, then the User has opted to Stop the Equilibrate,
                // stop the Lc device and continue with the Acquisition, else do not continue.

                if (_equilibrateConfirmationViewModel.StopRequested)
                {
                    var cancellationResult = await _equilibrateManager.Cancel();

                    // Acquisition starts only when the cancel reports true. Otherwise nothing else
                    // happens here.
                    if (cancellationResult)
                    {
                        await StartAcquisition();
                    }
                }
                // If the Equilibrate has completed before the User replied, we continue with the acquisition, else
                // display an error message.
                else
                {
                    var isAcquisitionPaused = await _equilibrateManager.IsAcquisitionPaused();

                    if (!isAcquisitionPaused)
                    {
                        _messageBoxService.Show(EquilibrateLC.AcquisitionRunningError,
                            AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        _logger?.LogError(EquilibrateLC.AcquisitionRunningError);
                    }
                }
            }
        }

        /// <summary>
        /// Starts acquisition and records an audit entry for it.
        /// </summary>
        private async Task StartAcquisition()
        {
            // The audit entry is written only after Start completes. If Start throws, nothing is
            // logged.
            await _acquisitionManager.Start();
            _auditTrailManager.LogEventRecord(AuditTrailStrings.AnalysisStartEventName, "", "");
            _auditTrailManager.CommitEvent();
        }

        /// <summary>
        /// Publishes the current pause state, and signals a pending restart once connected.
        /// </summary>
        private void AcquisitionManagerOnRequestConnectFinishedNotification(object sender, string errorMessage)
        {
            // Re-reads the pause state from the manager on every connect notification and waits on
            // it synchronously.
            IsPaused = _acquisitionManager.IsPaused().Result;

            if (PauseStateChanged != null)
            {
                PauseStateChanged(this, IsPaused);
            }

            if (_acquisitionManager.IsConnected)
            {
                _semaphoreConnectedAcquisitionService?.Release();
            }
        }

        /// <summary>
        /// A command will execute if the acquisition service is connected.
        /// </summary>
        /// <returns>true if it is ok to execute the command.</returns>
        private bool StartCommandCanExecute()
        {
            // Disabled while the analysis buttons are disabled, when not connected, or when the
            // permission is forbidden.
            return !DisableAnalysisButtonCommands
                && _acquisitionManager.IsConnected
                && !_accessPermissionCheck.IsControlForbidden(StartAnalysisPermissionId);
        }

        /// <summary>
        /// Executes the stop command.
        /// </summary>
        private async Task StopCommandExecute()
        {
            // If the user does not have access to the feature, return 
            if (!_accessPermissionCheck.IdCheckForUser(StopAnalysisPermissionId, AuthorizationEventStrings.StopAnalysis))
            {
                return;
            }
            //// Stop the acquisition manager and audit trail the action.

            await Task.Run(() => { _acquisitionManager.Stop(); });
            _auditTrailManager.LogEventRecord(AuditTrailStrings.AnalysisStopEventName, "", "");
            _auditTrailManager.CommitEvent();
        }

        /// <summary>
        /// A command will execute if the acquisition service is connected.
        /// </summary>
        /// <returns>true if it is ok to execute the command.</returns>
        private bool StopCommandCanExecute()
        {
            return !DisableAnalysisButtonCommands && _acquisitionManager.IsConnected && !_accessPermissionCheck.IsControlForbidden(StopAnalysisPermissionId);
        }

        /// <summary>
        /// Executes the toggle pause command.
        /// </summary>
        /// <remarks>
        /// This method sets the property IsPaused.  It does this instead of using
        /// a binding on the menu item so that other classes can also use this command.
        /// </remarks>
        private async Task TogglePauseCommandExecute()
        {
            // If the user does not have access to the feature, return
            if (!_accessPermissionCheck.IdCheckForUser(PauseAnalysisPermissionId, AuthorizationEventStrings.PauseAnalysis))
            {
                return;
            }
            //// If the experiment is paused then resume the acquisition manager, otherwise
            //// pause the acquisition manager.

            if (_acquisitionManager.IsPaused().Result)
            {
                await Task.Run(() => { _acquisitionManager.Resume(); });
                IsPaused = false;
            }
            else
            {
                await Task.Run(() => { _acquisitionManager.Pause(); });
                IsPaused = true;
            }

            if (PauseStateChanged != null)
            {
                PauseStateChanged(this, IsPaused);
            }
            
            //// Log the audit entry
            _auditTrailManager.LogEventRecord(AuditTrailStrings.AnalysisPauseEventName, "", "");
            _auditTrailManager.CommitEvent();
        }

        /// <summary>
        /// A command will execute if the acquisition service is connected.
        /// </summary>
        /// <returns>true if it is ok to execute the command.</returns>
        private bool TogglePauseCommandCanExecute()
        {
            return !DisableAnalysisButtonCommands && _acquisitionManager.IsConnected && !_accessPermissionCheck.IsControlForbidden(PauseAnalysisPermissionId);
        }

        /// <summary>
        /// A command will execute if the acquisition service is connected.
        /// </summary>
        /// <returns>true if it is ok to execute the command.</returns>
        private bool TurnAutoDevicesOnCommandCanExecute(object menuItemDeviceAutomaticOn)
        {
            // Device commands also require at least one configured device, and they are not
            // affected by DisableAnalysisButtonCommands.
            return _acquisitionManager.IsConnected && _acquisitionManager.AnyConfiguredDevices && !_accessPermissionCheck.IsControlForbidden(AutoDeviceOnAllDevicesPermissionId);
        }

        /// <summary>
        /// Executes the turn automatic devices on command.
        /// </summary>
        private void TurnAutoDevicesOnCommandExecute(object menuItemDeviceAutomaticOn)
        {
            var menuCommandItem = menuItemDeviceAutomaticOn as MenuCommandItem;
            if (_accessPermissionCheck.IdCheckForUser(AutoDeviceOnAllDevicesPermissionId, AuthorizationEventStrings.AutoDeviceOnAllDevices))
            {
                // A checkable item has already flipped IsChecked when the command runs, so this
                // reads the new value. A parameter that is not a MenuCommandItem gives false.
                IsAutomaticDevicesOn = menuCommandItem?.IsChecked ?? false;
                // Persisted only when the permission check passes. Otherwise the in-memory value
                // is left unchanged.
                _legacyRegistryProvider.WriteDevicesAutomaticOnToRegistry(IsAutomaticDevicesOn);
                _auditTrailManager.LogEventRecord(AuditTrailStrings.AutoDeviceOnAllDevices, string.Empty, string.Empty);
                _auditTrailManager.CommitEvent();
            }
        }

        /// <summary>
        /// Executes the turn devices off command.
        /// </summary>
        private void TurnDevicesOffCommandExecute()
        {
            // If the user does not have access to the feature, return
            if (_accessPermissionCheck.IdCheckForUser(TurnAllDevicesOffPermissionId, AuthorizationEventStrings.TurnAllDevicesOff))
            {
                // Mode changes are audited only after the permission check passes.
                _acquisitionManager?.SetAllDevicesOperationMode(DeviceOperatingModeEnum.Off);
                _auditTrailManager.LogEventRecord(AuditTrailStrings.TurnAllDevicesOff, string.Empty, string.Empty);
                _auditTrailManager.CommitEvent();
            }
        }

        /// <summary>
        /// A command will execute if the acquisition service is connected.
        /// </summary>
        /// <returns></returns>
        private bool TurnDevicesOffCommandCanExecute()
        {
            return _acquisitionManager.IsConnected && _acquisitionManager.AnyConfiguredDevices && !_accessPermissionCheck.IsControlForbidden(TurnAllDevicesOffPermissionId);
        }

        /// <summary>
        /// Executes the turn devices standby command.
        /// </summary>
        private void TurnDevicesStandbyCommandExecute()
        {
            // If the user does not have access to the feature, return
            if (_accessPermissionCheck.IdCheckForUser(TurnAllDevicesStandbyPermissionId, AuthorizationEventStrings.TurnAllDevicesStandby))
            {
                //// turn all devices operation mode to "standby"

                _acquisitionManager?.SetAllDevicesOperationMode(DeviceOperatingModeEnum.StandBy);
                _auditTrailManager.LogEventRecord(AuditTrailStrings.TurnAllDevicesStandby, string.Empty, string.Empty);
                _auditTrailManager.CommitEvent();
            }
        }

        private bool TurnDevicesStandbyCommandCanExecute()
        {
            return _acquisitionManager.IsConnected && _acquisitionManager.AnyConfiguredDevices && !_accessPermissionCheck.IsControlForbidden(TurnAllDevicesStandbyPermissionId);
        }

        /// <summary>
        /// Executes the turn devices on command.
        /// </summary>
        private void TurnDevicesOnCommandExecute()
        {
            // If the user does not have access to the feature, return
            if (_accessPermissionCheck.IdCheckForUser(TurnAllDevicesOnPermissionId, AuthorizationEventStrings.TurnAllDevicesOn))
            {
                //// Turn all devices operation mode to "on"

                _acquisitionManager?.SetAllDevicesOperationMode(DeviceOperatingModeEnum.On);
                _auditTrailManager.LogEventRecord(AuditTrailStrings.TurnAllDevicesOn, string.Empty, string.Empty);
                _auditTrailManager.CommitEvent();
            }
        }

        /// <summary>
        /// A Command will execute if the acquisition service is connected.
        /// </summary>
        /// <returns></returns>
        private bool TurnDevicesOnCommandCanExecute()
        {
            return _acquisitionManager.IsConnected && _acquisitionManager.AnyConfiguredDevices && !_accessPermissionCheck.IsControlForbidden(TurnAllDevicesOnPermissionId);
        }

        private void ExperimentClient_OnExperimentAcqPauseResumeChangedEventRaised(object sender, ExperimentAcqPauseResumeChangedEventArgs args)
        {
            // Forwards the experiment client's state to listeners without updating IsPaused.
            PauseStateChanged?.Invoke(this, args.PauseResume == AcquisitionPauseResume.Pause);
        }

        /// <summary>
        /// Builds the action menu.
        /// </summary>
        /// <param name="menuService">MenuService</param>
        /// <returns>Action Menu MenuGroupItem</returns>
        private MenuGroupItem BuildActionMenu(IMenuService menuService)
        {
            // Create the top menu group for the action
            var topActionMenu = menuService.CreateMenuGroupItem();
            topActionMenu.DisplayName = CommandStrings.Action_TopMenu_MenuLabel;
            // Order values are spaced by 10: 20 for the top menu; 30, 40 and 50 for start, stop
            // and pause; 60 for a separator; 70 to 100 for the device items; 120 for a separator;
            // 140 for restart.
            topActionMenu.Order = 20;

            //// Create the menu commands for the start and stop
            var menuCommandStart = menuService.CreateMenuCommandItem();
            menuCommandStart.DisplayName = CommandStrings.Action_StartAnalysis_MenuLabel;
            menuCommandStart.Order = 30;
            menuCommandStart.Command = StartCommand;
            topActionMenu.Items.Add(menuCommandStart);
            menuCommandStart.IsVisible = _accessPermissionCheck.IsControlVisible(StartAnalysisPermissionId);

            var menuCommandStop = menuService.CreateMenuCommandItem();
            menuCommandStop.DisplayName = CommandStrings.Action_StopAnalysis_MenuLabel;
            menuCommandStop.Command = StopCommand;
            menuCommandStop.Order = 40;
            topActionMenu.Items.Add(menuCommandStop);
            menuCommandStop.IsVisible = _accessPermissionCheck.IsControlVisible(StopAnalysisPermissionId);

            //// Create the menu command for the pause and turn on.
            topActionMenu.Items.Add(CreatePauseMenuItem(menuService));

            //// Create the devices group submenu.

            var menuSeparatorForDevices = menuService.CreateMenuSeparatorItem();
            menuSeparatorForDevices.Order = 60;
            topActionMenu.Items.Add(menuSeparatorForDevices);

            topActionMenu.Items.Add(CreateDeviceOnMenuItem(menuService));
            topActionMenu.Items.Add(CreateDeviceStandbyMenuItem(menuService));
            topActionMenu.Items.Add(CreateDeviceOffMenuItem(menuService));

            var menuItemDeviceAutomaticOn = menuService.CreateMenuCommandItem();
            menuItemDeviceAutomaticOn.DisplayName = CommandStrings.Action_AutoDevicesOn_MenuLabel;
            menuItemDeviceAutomaticOn.Order = 100;
            menuItemDeviceAutomaticOn.IsCheckable = true;
            //// Do not bind to the parameter "IsChecked", but set it manually via Command outside of the GUI thread
            menuItemDeviceAutomaticOn.IsChecked = IsAutomaticDevicesOn;
            menuItemDeviceAutomaticOn.Command = TurnAutoDevicesOnCommand;
            // The item passes itself as the parameter, so the command can read its checked state.
            menuItemDeviceAutomaticOn.CommandParameter = menuItemDeviceAutomaticOn;
            topActionMenu.Items.Add(menuItemDeviceAutomaticOn);
            menuItemDeviceAutomaticOn.IsVisible = _accessPermissionCheck.IsControlVisible(AutoDeviceOnAllDevicesPermissionId);

            var menuSeparatorForRestartSvc = menuService.CreateMenuSeparatorItem();
            menuSeparatorForRestartSvc.Order = 120;
            topActionMenu.Items.Add(menuSeparatorForRestartSvc);

            var menuRestartAcqSvc = menuService.CreateMenuCommandItem();
            menuRestartAcqSvc.DisplayName = CommandStrings.Action_RestartAcqSvc_MenuLabel;
            menuRestartAcqSvc.Order = 140;
            menuRestartAcqSvc.Command = RestartAcquisitionServiceOnCommand;
            // The restart item has no permission-based visibility, unlike the other items.
            menuRestartAcqSvc.IsEnabled = true;
            topActionMenu.Items.Add(menuRestartAcqSvc);

            return topActionMenu;
        }

        /// <summary>
        /// Creates the device off menu item.
        /// </summary>
        /// <param name="menuService">The menu service.</param>
        private MenuCommandItem CreateDeviceOffMenuItem(IMenuService menuService)
        {
            var menuCommandDevicesOff = menuService.CreateMenuCommandItem();
            menuCommandDevicesOff.DisplayName = CommandStrings.Action_DevicesOff_MenuLabel;
            menuCommandDevicesOff.Order = 90;
            menuCommandDevicesOff.Command = TurnDevicesOffCommand;
            menuCommandDevicesOff.IsVisible = _accessPermissionCheck.IsControlVisible(TurnAllDevicesOffPermissionId);
            return menuCommandDevicesOff;
        }

        /// <summary>
        /// Creates the device standby menu item.
        /// </summary>
        /// <param name="menuService">The menu service.</param>
        private MenuCommandItem CreateDeviceStandbyMenuItem(IMenuService menuService)
        {
            var menuCommandDevicesStandby = menuService.CreateMenuCommandItem();
            menuCommandDevicesStandby.DisplayName = CommandStrings.Action_DevicesStandby_MenuLabel;
            menuCommandDevicesStandby.Order = 80;
            menuCommandDevicesStandby.Command = TurnDevicesStandbyCommand;
            menuCommandDevicesStandby.IsVisible = _accessPermissionCheck.IsControlVisible(TurnAllDevicesStandbyPermissionId);
            return menuCommandDevicesStandby;
        }

        /// <summary>
        /// Creates the device on menu item.
        /// </summary>
        /// <param name="menuService">The menu service.</param>
        private MenuCommandItem CreateDeviceOnMenuItem(IMenuService menuService)
        {
            var menuCommandDevicesOn = menuService.CreateMenuCommandItem();
            menuCommandDevicesOn.DisplayName = CommandStrings.Action_DevicesOn_MenuLabel;
            menuCommandDevicesOn.Order = 70;
            menuCommandDevicesOn.Command = TurnDevicesOnCommand;
            menuCommandDevicesOn.IsVisible = _accessPermissionCheck.IsControlVisible(TurnAllDevicesOnPermissionId);
            return menuCommandDevicesOn;
        }

        /// <summary>
        /// Creates the pause menu item.
        /// </summary>
        private MenuCommandItem CreatePauseMenuItem(IMenuService menuService)
        {
            var pauseMenuItem = menuService.CreateMenuCommandItem();
            pauseMenuItem.DisplayName = CommandStrings.Action_PauseAnalysis_MenuLabel;
            pauseMenuItem.Command = TogglePauseCommand;
            pauseMenuItem.Order = 50;
            pauseMenuItem.IsCheckable = true;
            //// Do not bind to the parameter "IsChecked", but set it manually via Command outside of the GUI thread
            pauseMenuItem.IsChecked = IsPaused;
            // Pause is disabled while equilibration runs. With no equilibrate manager it is always
            // enabled.
            pauseMenuItem.IsEnabled = _equilibrateManager == null || !_equilibrateManager.IsEquilibrating;
            pauseMenuItem.IsVisible = _accessPermissionCheck.IsControlVisible(PauseAnalysisPermissionId);

            //// Bind the propriety IsChecked with a lambda expression
            PauseStateChanged += (sender, paused) => WpfUtils.SafeInvoke(() =>
            {
                pauseMenuItem.IsChecked = paused;
                pauseMenuItem.IsEnabled = _equilibrateManager == null || !_equilibrateManager.IsEquilibrating;
            });

            return pauseMenuItem;
        }

        /// <summary>
        /// Called when request show error message done.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="errorMessage">The error message.</param>
        private void RequestShowErrorMessage(object sender, string errorMessage)
        {
            _messageBoxService.Show(errorMessage, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Decides whether the restart command is enabled.
        /// </summary>
        private bool RestartAcquisitionServiceOnCommandCanExecute()
        {
            // Enabled only when some instrument is in error, the monitor service runs and
            // acquisition is not paused. It ignores DisableAnalysisButtonCommands and the
            // permission ids.
            return _acquisitionManager.AreAnyInstrumentsInError && _acquisitionManager.IsMonitorServiceRunning() && !_acquisitionManager.IsAcquisitionServicePaused();
        }

        /// <summary>
        /// Unloads the drivers on a worker thread. Returns true only when no error text was
        /// collected.
        /// </summary>
        private async Task<bool> StopAcquisitionService()
        {
            return await Task.Run(() =>
            {
                var success = false;

                var devLoader = new DeviceLoader(_logger);
                //Have to use a timer because unloading the drivers requires all devices go through
                //a link state transition, which takes some time.  KillOrStartTheAcqTraySupportProgram
                //also takes some time.  It is possible that not *all* drivers will unload in the first pass, 
                //and at this point there is no way to tell them which ones unloaded and which didn't.
                var numTries = 3;
                devLoader.ProgressChanged += s => RefreshRestartAcquisitionServiceStatus?.Invoke(s);
                while (true)
                {
                    success = devLoader.UnloadDevices();
                    if (success)
                    {
                        break;
                    }

                    // Pre-decrement: the count goes 3 to 2 to 1 to 0, so the loop stops after the
                    // third failed pass.
                    if (--numTries <= 0)
                    {
                        //Can't seem to get the drivers to unload, try again next time
                        break;
                    }

                    Thread.Sleep(_oneSecond);
                }

                // On success the tray support program is stopped (false), and any text it returns
                // becomes the error. On failure the unload error text is used instead.
                var error = success
                    ? devLoader.KillOrStartTheAcqTraySupportProgram("BrimerelFisher.Foundation.AcqSupportTray", false)
                    : AcquisitionServiceStrings.AcqSvcUnloadDriversError;

                if (!success)
                {
                    // After a failed unload the tray program is started again (true), and its
                    // error text, if any, is appended to the unload error.
                    error += devLoader.KillOrStartTheAcqTraySupportProgram("BrimerelFisher.Foundation.AcqSupportTray", true);
                }

                // Log and Return
                if (string.IsNullOrWhiteSpace(error)) return true;
                _logger?.LogError(error);
                return false;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Loads the drivers and starts the tray program on a worker thread. Returns true only when
        /// no error text was collected.
        /// </summary>
        private async Task<bool> StartAcquisitionService()
        {
            var error = string.Empty;

            // The loader and its progress handler are set up before Task.Run, so progress from
            // LoadDevices is already forwarded to RefreshRestartAcquisitionServiceStatus.
            var devLoader = new DeviceLoader(_logger);
            devLoader.ProgressChanged += s => RefreshRestartAcquisitionServiceStatus?.Invoke(s);
            return await Task.Run(() =>
            {
                if (!devLoader.LoadDevices())
                {
                    // The same error string is used here as for a failed unload.
                    error = AcquisitionServiceStrings.AcqSvcUnloadDriversError;
                }

                // The tray program is started whether or not the drivers loaded. Its error text is
                // appended to any load error.
                error += devLoader.KillOrStartTheAcqTraySupportProgram("BrimerelFisher.Foundation.AcqSupportTray", true);

                // Log and Return
                if (string.IsNullOrWhiteSpace(error)) return true;
                _logger?.LogError(error);
                return false;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Asks for confirmation when the queue is not empty, then stops and starts the service
        /// with the application disabled. A warning is shown on any failure.
        /// </summary>
        private async Task RestartAcquisitionServiceOnCommandExecute()
        {
            var successfulRestart = false;
            var result = MessageBoxResult.OK;
            try
            {
                var emptyQueue = true;
                // With no subscriber the queue is treated as empty. The restart then proceeds with
                // no confirmation, and the audit entry carries no clear-queue note.
                if (IsAcqQueueEmpty != null && !IsAcqQueueEmpty())
                {
                    result = _messageBoxService.Show(AcquisitionServiceStrings.RestartAcqSvc,
                        AppStrings.ApplicationTitle, MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                    emptyQueue = false;
                }

                // This return runs inside the outer try. The outer finally then sees a result
                // other than OK and shows no error message.
                if (result != MessageBoxResult.OK) return;
                try
                {
                    // Created with a count of 0 and a maximum of 1 before the stop and start
                    // steps, so a connect notification that arrives while the drivers are
                    // reloading can release it and is not lost.
                    // AcquisitionManagerOnRequestConnectFinishedNotification releases it only
                    // while the manager reports a connection.
                    _semaphoreConnectedAcquisitionService = new SemaphoreSlim(0, 1);
                    // The application stays disabled for the whole restart. The inner finally
                    // re-enables it even when a step throws.
                    _applicationController.RaiseApplicationEnabling(false);
                    _auditTrailManager.LogEventRecordAndCommit(AuditTrailStrings.RestartAcquisitionService, string.Empty,
                        emptyQueue ? string.Empty : AuditTrailStrings.RestartAcqusitionServiceClearQueue);
                    // The queue count is cleared before the drivers are unloaded, so it is cleared
                    // even when the later steps fail.
                    _legacyRegistryProvider?.ClearAcquisitionQueueCount();
                    var stop = await StopAcquisitionService();
                    Thread.Sleep(_oneSecond);
                    var start = await StartAcquisitionService();
                    Thread.Sleep(_oneSecond);
                    // Both steps must succeed. A failed stop is not retried here, and the start
                    // still runs after it.
                    successfulRestart = stop && start;
                }
                finally
                {
                    if (successfulRestart)
                    {
                        // Waits for the reconnect only after both the stop and the start
                        // succeeded. WaitAsync returns false after the 60 second timeout and that
                        // result is not checked, so the application is re-enabled after at most
                        // about 60 seconds either way.
                        await _semaphoreConnectedAcquisitionService.WaitAsync(SignalConnectedAcquisitionServiceTimeout);
                    }

                    // Disposed and set to null so that connect notifications arriving outside a
                    // restart reach a null field and release nothing.
                    _semaphoreConnectedAcquisitionService.Dispose();
                    _semaphoreConnectedAcquisitionService = null;
                    _applicationController.RaiseApplicationEnabling(true);
                }
            }
            catch (Exception e)
            {
                _logger?.LogError(e);
            }
            finally
            {
                // Shown whenever the restart went ahead and did not fully succeed. This includes
                // an exception caught above, because successfulRestart is still false in that
                // case.
                if (result == MessageBoxResult.OK && !successfulRestart)
                {
                    _messageBoxService.Show(AcquisitionServiceStrings.RestartAcqSvcError,
                        AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private ToolBarCommandItem BuildRestartAcqSvcToolbarCommandItem(IToolBarService toolBarService)
        {
            return CommonToolbarItems.CreateRestartAcqSvcToolbarButton(toolBarService, _applicationController, this);
        }

        private void ApplicationInitialized(object sender, EventArgs e)
        {
            // Ignores the call when the sender or the arguments are null.
            if (sender == null || e == null)
            {
                return;
            }
            // Visibility comes from the client features of the system model, which are read once
            // the application has initialized.
            RestartAcqSvcToolbarCommandItem.IsVisible = _applicationController.SystemModel.ClientFeatures.ShowRestartAcqToolBar;
        }
    }
}
