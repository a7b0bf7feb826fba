/*
 * Runs a live plot view of acquisition data: controller and acquisition-manager events report run
 * state, sample completion, settings changes, zoom requests and scan navigation. When a sample
 * starts acquiring, its raw file is opened, chromatogram settings are applied and a Heartbeat
 * periodically reads chromatogram data and pushes chromatogram, MS and PDA models into bound
 * properties. A three-valued pause field, the lock toolbar item and the provider's
 * AutoUpdateSpectrum flag are shared by the lock, unlock and spectrum-selection paths and must
 * stay in step. The menus and toolbar built here mostly bind to commands exposed by the real-time
 * display and acquisition controllers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.Framework.UI.Helps;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.ToolBar;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.HomePage.Controls;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Client;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.HomePage.Utilities;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.DisplayOptions;
using BrimerelFisher.Xcalibur.Localization;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Constants;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.MethodManagement.Contracts.Controllers;
using BrimerelFisher.Xcalibur.Framework.Extensions;
using BrimerelFisher.Xcalibur.Service.Contract;
using Brimerel.Xcalibur.Common.Models.SequenceData;
using BrimerelFisher.CommonCore.Data.Business;
using Brimerel.Xcalibur.Common.Models.SequenceData.Models;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.RealtimeDisplay
{
    /// <summary>
    /// Exported under its own type and as ViewModelBase, so MEF can satisfy imports of either
    /// contract with this class.
    /// </summary>
    [Export]
    //Export it so the client can find it when wiring up the command
    [Export(typeof(ViewModelBase))]
    internal class RealtimeDisplayViewModel : ProvideCommandsViewModelBase
    {
        #region Fields
        /// <summary>
        /// Permission id passed to the access check that decides whether the Start Analysis toolbar
        /// button is visible.
        /// </summary>
        private const uint StartAcquisitionPermission = 32859u;

        private double _lowerPanelGridHeight = -1;    //If the user never changes the splitter height, then allow center panel to be maximized to take all available vertical space.
        /// <summary>
        /// Created once in the constructor and started or stopped by the lock, acquisition,
        /// settings and close paths; it pairs a chromatogram read with
        /// TimedRefreshChromatogramPlot.
        /// </summary>
        private readonly Heartbeat _heartbeat;
        private readonly IAcquisitionManager _acquisitionManager;
        private readonly IRealtimeDataProvider _realtimeDataProvider;
        private readonly IAcquisitionController _acquisitionController;
        private readonly IAcquisitionProxyController _acquisitionProxyController;
        private readonly IAccessPermissionCheck _accessPermissionCheck;
        private readonly IRealTimeDisplayController _realTimeDisplayController;
        private readonly IModalDialogService _dialogService;
        private readonly IViewModelFactory _viewModelFactory;
        private readonly IShowHelpService _showHelpService;
        private readonly ILogger _logger;
        private readonly IMethodManagementGhController _methodManagementGhController;
        private readonly ILegacyRegistryProvider _legacyRegistryProvider;
        private readonly IEquilibrateManager _equilibrateManager;
        private readonly IApplicationController _applicationController;
        private readonly IRunStatusController _runStatusController;
        /// <summary>
        /// Set by Initialize when a sample starts and passed back to GetChromatogramSettings
        /// whenever display settings change during the run.
        /// </summary>
        private string _processingMethodFileName;

        private bool _showChroPlotView;
        private bool _showSpecPlotView;
        private bool _showPdaPlotView;
        private bool _showSpectrumSplitView;

        /// <summary>
        /// Lock mode, written only through Interlocked.Exchange: 0 means fully unlocked, 1 means
        /// only spectrum updating is released (LockToOffset), and 2 means locked to acquisition.
        /// The toolbar toggle handler reads it to choose the next mode.
        /// </summary>
        private int _pauseRealtimeDisplay;

        /// <summary>
        /// Captured from the constructing thread; Dispatcher.CurrentDispatcher belongs to whichever
        /// thread builds this object, so toolbar updates are marshalled to that thread.
        /// </summary>
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        private ChroDisplayModel _chroDisplayModel;
        private SpectrumDisplayModel _specDisplayModel;
        private SpectrumDisplayModel _pdaDisplayModel;
        private ZoomAction _chroZoomAction;
        private ZoomAction _spectrumZoomAction;

        private bool _interactiveModeForPlots;
        private bool _interactiveModeForSpectrumPlot;
        private double _selectedRetentionTime;
        private RetentionTimeMarkerSettings _retentionTimeMarker;
        /// <summary>
        /// Current and previous trace selections; both start at -1, and SelectedRetentionTime
        /// compares them to tell a trace change apart from a repeated click.
        /// </summary>
        private int _curSelectedTraceId;
        private int _preSelectedTraceId;

        /// <summary>
        /// Lock toolbar item, kept once CreateToolbar has run; until then it is null and
        /// PartialUnlockFromAcquisition returns without doing anything.
        /// </summary>
        private ToolBarTriStateCommandItem _lockItem;
        private RealTimeDisplaySettingsModel _previousRealTimeDisplaySettingsModel;
        #endregion //Fields


        #region Constructor
        /// <summary>
        /// Subscribes to controller and acquisition-manager events, builds the commands, hides the
        /// plots and creates the heartbeat; the heartbeat is not started here, only by the
        /// acquisition and lock paths.
        /// </summary>
        [ImportingConstructor]
        public RealtimeDisplayViewModel(IViewDefaultServices viewServices,
            IAcquisitionManager acquisitionManager,
            IRunStatusController runStatusController,
            IAcquisitionController acquisitionController,
            IAcquisitionProxyController acquisitionProxyController,  
            IRealTimeDisplayController realTimeDisplayController,
            IRealtimeDataProvider realtimeDataProvider,
            IApplicationController applicationController,
            IShowHelpService showHelpService,
            IMethodManagementGhController methodManagementGhController,
            ILegacyRegistryProvider legacyRegistryProvider,
            ILogger logger,
            [Import(AllowDefault = true)] IEquilibrateManager equilibrateManager) : base(viewServices.MenuService, viewServices.ToolBarService, viewServices.StatusBarService)
        {
            _accessPermissionCheck = viewServices.AccessPermissionCheck;
            _realTimeDisplayController = realTimeDisplayController;
            // Acquiring starts a new sample through RunSample; SampleCompleted closes the raw file
            // and clears the plots.
            _realTimeDisplayController.Acquiring += ControllerAcquiring;
            _realTimeDisplayController.SampleCompleted += ControllerSampleCompleted;

            _acquisitionManager = acquisitionManager;
            // Raised when a connect request finishes; the handler re-reads run state and replays
            // it through RunSample.
            _acquisitionManager.RequestConnectFinishedNotification += AcquisitionManagerOnRequestConnectFinishedNotification;
            _acquisitionController = acquisitionController;
            _acquisitionProxyController = acquisitionProxyController;
            _dialogService = viewServices.DialogService;
            _viewModelFactory = viewServices.ViewModelFactory;
            _realtimeDataProvider = realtimeDataProvider;
            _showHelpService = showHelpService;
            _runStatusController = runStatusController;
            _applicationController = applicationController;
            // -1 marks no trace selected yet, for both the current and the previous selection.
            _preSelectedTraceId = _curSelectedTraceId = -1;
            _logger = logger;
            _methodManagementGhController = methodManagementGhController;
            _legacyRegistryProvider = legacyRegistryProvider;
            _equilibrateManager = equilibrateManager;

            RealTimePlotViewHelpCommand = new RelayCommand(RealTimePlotViewHelpCommandExecute);
            DisplaySettingsCommand = new RelayCommand(DisplaySettingsCommandExecute, DisplaySettingsCommandCanExecute);
            StopAutomaticUpdateCommand = new RelayCommand(StopAutomaticUpdateCommandExecute, StopAutomaticUpdateCommandCanExecute);
            StopAutomaticSpectrumUpdateCommand = new RelayCommand(StopAutomaticSpectrumUpdateCommandExecute, StopAutomaticSpectrumUpdateCommandCanExecute);

            _realTimeDisplayController.RealTimeDisplaySettingsChanged += RealTimeDisplaySettingsChanged;
            _realTimeDisplayController.ZoomActionOccurred += ZoomActionOccurred;
            _realTimeDisplayController.ShowScanOccurred += ShowScanOccurred;
            _realTimeDisplayController.ShowSpectrumOccurred += ShowSpectrumOccurred;

            // Spectrum split view starts shown, matching the checked Show Spectrum toolbar and
            // menu items, while the plots stay hidden until a sample's raw file opens.
            ShowSpecPlotSplitView = true;
            ShowChromatogramAndSpectrumPlots(false);

            // The heartbeat gets a delegate that reads chromatogram data from the provider, the
            // refresh callback that publishes it, and spans of 200 ms and 3 s whose roles are
            // defined by Heartbeat.
            _heartbeat = new Heartbeat(() => _realtimeDataProvider.ReadChromatogramData(null, false), TimedRefreshChromatogramPlot,
                                   new TimeSpan(0, 0, 0, 0, 200),
                                   new TimeSpan(0, 0, 0, 3));

        }
        #endregion //Constructor

        /// <summary>
        /// On custom eluent request, restart Realtime Display
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="errorMessage"></param>
        private void AcquisitionManagerOnRequestConnectFinishedNotification(object sender, string errorMessage)
        {
            // Waits synchronously for the run-state query; a null result is passed on to
            // RunSample, which then only reports the run status.
            var state = _acquisitionManager.GetRunStateInfo(true).GetAwaiter().GetResult();
            if (state != null && state.AcqRunState == AcqusitionRunState.AcquiringData)
            {
                // The controller is told it is acquiring before RunSample, so CanExecute checks
                // that ask IsInAcquisitionState see the new state.
                _realTimeDisplayController.SetIsInAcquisitionState(true);
            }

            RunSample(state);
        }

        private void ControllerSampleCompleted(object sender, EventArgs e)
        {
            // Stops the heartbeat, closes the file and resets the plots to an empty chromatogram
            // with no spectra.
            StopAndCloseRawFile();
        }

        private void ControllerAcquiring(object sender, RunStateModelInfo e)
        {
            RunSample(e);
            // Toolbar and menu are refreshed after RunSample so command availability reflects the
            // new run state.
            _applicationController.RefreshToolbarAndMenu();
        }

        private void RealTimePlotViewHelpCommandExecute()
        {
            _showHelpService.ShowHelpByTopic(ApplicationHelpTopics.HelpContext_RealTimePlotViewHelp);
        }
        private bool StopAutomaticSpectrumUpdateCommandCanExecute()
        {
            // Spectrum auto-update can only be stopped while the controller reports an acquisition
            // in progress.
            return _realTimeDisplayController.IsInAcquisitionState();
        }
        private void StopAutomaticSpectrumUpdateCommandExecute()
        {
            StopUpdatingSpectrum();
        }
        private void StopAutomaticUpdateCommandExecute()
        {
            // Both plots become interactive and the controller stops auto display. If the lock
            // button was in the partial LockToOffset mode, it is set to Disabled and its image and
            // label are refreshed.
            InteractiveModeForPlots = true;
            InteractiveModeForSpectrumPlot = true;
            _realTimeDisplayController.StopAutoDisplay();

            if (_lockItem?.State == TriStateButtonState.LockToOffset)
            {
                _lockItem.State = TriStateButtonState.Disabled;
                UpdateRealtimeLockToolbarItem(_lockItem);
            }
        }
        private bool StopAutomaticUpdateCommandCanExecute()
        {
            return _realTimeDisplayController.IsInAcquisitionState();
        }
        private void ShowSpectrumOccurred(object sender, bool show)
        {
            ShowSpecPlotSplitView = show;
        }
        private void ZoomActionOccurred(object sender, ZoomActionData e)
        {
            // Each zoom is written to both plots and then reset to None, so the properties sit at
            // None between events and the next action, even the same one, arrives as a new value.
            InteractiveModeForPlots = true;
            ChroZoomAction = e.Action;
            SpectrumZoomAction = e.Action;
            ChroZoomAction = ZoomAction.None;
            SpectrumZoomAction = ZoomAction.None;
        }
        private void RealTimeDisplaySettingsChanged(object sender, RealTimeDisplaySettingsModel settings)
        {
            // Settings are applied with showDefault false and then kept as the previous model.
            UpdateRealtimeMetricsDisplay(false, settings);
            _previousRealTimeDisplaySettingsModel = settings;
        }
        private void UpdateRealtimeMetricsDisplay(bool showDefault, RealTimeDisplaySettingsModel settings)
        {
            try
            {
                // Lock and acquisition state are read once here; the same two values decide both
                // stopping and restarting the heartbeat, so it only pauses while settings are
                // swapped during a locked acquisition.
                var isRealtimeLocked = _realTimeDisplayController.IsRealTimeDisplayLocked;
                var isInAcquisition = _realTimeDisplayController.IsInAcquisitionState();

                var plotOptionsData = settings.PlotOptionsData;

                if (isInAcquisition && isRealtimeLocked)
                {
                    _heartbeat.StopHeartbeats();
                }

                // The provider gets the new settings before the display is cleared and
                // chromatogram settings are rebuilt from them.
                _realtimeDataProvider.RealTimeDisplaySettings = settings;

                if (showDefault)
                {
                    // Collects each distinct detector number of traces on Device.Other whose trace
                    // value is 1002 to 1999, then asks for status log header info once per
                    // detector; for example detectors 1, 1 and 2 give two requests.
                    var devices = new List<int>();

                    foreach (var chro in settings.TraceData.ChromatogramDefinitions)
                    {
                        if (chro.ComponentChroSettings.Instrument == Device.Other
                            && (int)chro.ComponentChroSettings.ChroSettings2.Trace > 1001
                            && (int)chro.ComponentChroSettings.ChroSettings2.Trace < 2000 
                            && !devices.Contains(chro.TraceDetectorNumber))
                        {
                            devices.Add(chro.TraceDetectorNumber);
                        }
                    }

                    foreach (int device in devices)
                    {
                        _realtimeDataProvider.GetStatusLogHeaderInfo(device);
                    }
                }

                // The display is cleared first, then chromatogram settings are rebuilt with the
                // current settings and the processing method file stored by Initialize.
                _realtimeDataProvider.ClearDisplay();
                _realtimeDataProvider.GetChromatogramSettings(settings, _processingMethodFileName, true);
                _realtimeDataProvider.AutoUpdateSpectrum = plotOptionsData.AutoUpdateSpectrum;
                // With the display locked and auto spectrum update requested, the spectrum plot
                // stops being interactive and the retention time marker is hidden, since spectra
                // now follow acquisition.
                if (isRealtimeLocked && plotOptionsData.AutoUpdateSpectrum)
                {
                    InteractiveModeForSpectrumPlot = false;
                    RetentionTimeMarker = new RetentionTimeMarkerSettings(false, 0);
                }
                if (isInAcquisition && isRealtimeLocked)
                {
                    _heartbeat.StartHeartbeats();
                }
            }
            catch (Exception exception)
            {
                _logger?.LogError(exception);
            }
        }

        #region - Required ViewModel Properties -
        /// <summary>
        /// Update state of Chromatogram Plot visibility.
        /// </summary>
        public bool ShowChroPlotView
        {
            get { return _showChroPlotView; }
            private set { SetProperty(ref _showChroPlotView, value); }
        }
        /// <summary>
        /// Update state of Spectrum Plot visibility.
        /// </summary>
        public bool ShowSpecPlotView
        {
            get => _showSpecPlotView;
            private set => SetProperty(ref _showSpecPlotView, value);
        }
        /// <summary>
        /// Update state of PDA Plot visibility.
        /// </summary>
        public bool ShowPdaPlotView
        {
            get => _showPdaPlotView;
            set => SetProperty(ref _showPdaPlotView, value);
        }

        /// <summary>
        /// Update state of Spectrum Plot side-by-side or underneath Chromatogram Plot visibility.
        /// </summary>
        public bool ShowSpecPlotSplitView
        {
            get => _showSpectrumSplitView;
            private set => SetProperty(ref _showSpectrumSplitView, value);
        }

        /// <summary>
        /// Return the height of bottom panel grid.
        /// </summary>
        public double LowerPanelGridHeight
        {
            get => _lowerPanelGridHeight;
            set => SetProperty(ref _lowerPanelGridHeight, value);
        }

        /// <summary>
        /// Update the chromatogram plot control with new data model.
        /// </summary>
        public ChroDisplayModel ChroDisplayData
        {
            get => _chroDisplayModel;
            set => SetProperty(ref _chroDisplayModel, value);
        }
        public ZoomAction ChroZoomAction
        {
            get => _chroZoomAction;
            set => SetProperty(ref _chroZoomAction, value);
        }
        public bool InteractiveModeForPlots
        {
            get => _interactiveModeForPlots;
            set => SetProperty(ref _interactiveModeForPlots, value);
        }
        public ZoomAction SpectrumZoomAction
        {
            get => _spectrumZoomAction;
            set => SetProperty(ref _spectrumZoomAction, value);
        }

        /// <summary>
        /// Update the spectrum plot control with new data model.
        /// </summary>
        public SpectrumDisplayModel SpectrumDisplayData
        {
            get => _specDisplayModel;
            set => SetProperty(ref _specDisplayModel, value);
        }
        public SpectrumDisplayModel PdaDisplayData
        {
            get => _pdaDisplayModel;
            set => SetProperty(ref _pdaDisplayModel, value);
        }
        public ICommand DisplaySettingsCommand { get; }
        public ICommand StopAutomaticUpdateCommand { get; }
        public ICommand StopAutomaticSpectrumUpdateCommand { get; }
        public ICommand RealTimePlotViewHelpCommand { get; }
        public int SelectedTraceId
        {
            get => _curSelectedTraceId;
            set
            {
                // The old selection is saved before the new one is stored, so a retention-time
                // click can spot that the trace changed even if the time did not.
                _preSelectedTraceId = _curSelectedTraceId;
                _curSelectedTraceId = value;
            }
        }
        private void ShowScanOccurred(object sender, int scanOffset)
        {
            // Auto spectrum update is switched off before the scan is looked up, so a timed
            // refresh does not replace the chosen scan.
            _realtimeDataProvider.AutoUpdateSpectrum = false;
            // Returns success plus a retention time; on success spectrum following is released,
            // the spectrum plots are refreshed as a user update, and the marker is moved only when
            // the chromatogram plot is the selected one.
            var result = _realtimeDataProvider.CreateSpectrumAtOffset(SelectedPlot, _curSelectedTraceId, scanOffset);
            if (result.Item1)
            {
                StopUpdatingSpectrum();
                RefreshSpecPlots(false);
                if (SelectedPlot == LastSelectedPlot.ChromatogramSelected)
                {
                    RetentionTimeMarker = new RetentionTimeMarkerSettings(true, result.Item2);
                }
            }
        }
        public double SelectedRetentionTime
        {
            get => _selectedRetentionTime;
            set
            {
                if (value > 0)    //Only act when time is positive, not when it's 0 or less.
                {
                    // Acts on a new time or on a trace change; for example trace 3 at 2.5 then
                    // trace 4 at 2.5 rebuilds the spectrum, while clicking trace 3 at 2.5 twice
                    // does not.
                    if (Math.Abs(_selectedRetentionTime - value) > Double.Epsilon || _curSelectedTraceId != _preSelectedTraceId)
                    {
                        // The stored time is updated before the lookup, so a failed lookup still
                        // counts as the last selected time.
                        _selectedRetentionTime = value;
                        try
                        {
                            var spectrumFound = _realtimeDataProvider.CreateSpectrumAtTime(_curSelectedTraceId, _selectedRetentionTime);
                            if (spectrumFound)
                            {
                                // When a spectrum exists at that time, auto-update is released,
                                // the spectrum plots are redrawn as a user update, and the
                                // spectrum plot becomes interactive.
                                StopUpdatingSpectrum();
                                RefreshSpecPlots(false);
                                //Update the RT marker (it may be off if zoomed in)
                                RetentionTimeMarker = new RetentionTimeMarkerSettings(true, _selectedRetentionTime);
                                InteractiveModeForSpectrumPlot = true;
                            }
                        }
                        catch (Exception exception)
                        {
                            _logger?.LogError("SelectedRetentionTime: " + Environment.NewLine + exception.ToMessageAndCompleteStacktrace());
                        }
                    }
                }
            }
        }

        public RetentionTimeMarkerSettings RetentionTimeMarker
        {
            get => _retentionTimeMarker;
            set => SetProperty(ref _retentionTimeMarker, value);
        }
        public bool InteractiveModeForSpectrumPlot
        {
            get => _interactiveModeForSpectrumPlot;
            set => SetProperty(ref _interactiveModeForSpectrumPlot, value);
        }
        public LastSelectedPlot SelectedPlot { get; set; }

        #endregion //- Required ViewModel Properties -

        #region - Timed Chromatogram Refresh Methods -

        /// <summary>
        /// Stop updating spectrum (possibly just temporarily), like when a user clicks on the plot to look at the spectrum at that scan.
        /// </summary>
        private void StopUpdatingSpectrum()
        {
            //Since spectrum updating is locked, then let user unlock (if they want) and do it again.
            PartialUnlockFromAcquisition(_lockItem);

            // Auto-update is turned off in both the provider and the stored plot options, so both
            // stay consistent when the display is later relocked.
            var plotOptionsData = _realtimeDataProvider.GetRealtimeDisplaySettings().PlotOptionsData;
            if (plotOptionsData.AutoUpdateSpectrum)
            {
                _realtimeDataProvider.AutoUpdateSpectrum =
                    plotOptionsData.AutoUpdateSpectrum = false;
            }
        }

        /// <summary>
        /// Update Chromatogram Data
        /// </summary>
        private bool TimedRefreshChromatogramPlot()
        {
            try
            {
                // The chromatogram model is flagged as a timed update before it is published, and
                // the spectrum plots are refreshed the same way.
                var result = _realtimeDataProvider.AccessChromatogramData();

                result.TimedDataUpdate = true;

                ChroDisplayData = result;

                RefreshSpecPlots(true);
            }
            catch (Exception exception)
            {
                _logger?.LogError("TimedRefreshChromatogramPlot: " + Environment.NewLine + exception.ToMessageAndCompleteStacktrace());
            }

            // Returns true even after a logged exception, so the heartbeat callback never reports
            // failure from here.
            return true;
        }
        private void RefreshSpecPlots(bool isTimedDataUpdate)
        {
            var showScans = false;
            var showPda = false;

            // A null or empty result hides both spectrum views. Otherwise each spectrum goes to
            // the MS or PDA property by device type, other devices are skipped, and with several
            // of one type the last one wins.
            var specData = _realtimeDataProvider.AccessSpectrumData();

            //If there are one or more scans in the most recent retrieval, load them into their respective Spectrum Plot Views (may be ms only, ms & pda, or pda only).
            if (specData is { Length: >0 })
            {
                foreach (var spec in specData)
                {
                    switch (spec.DeviceType)
                    {
                        case Device.MS:
                            {
                                spec.TimedDataUpdate = isTimedDataUpdate;
                                SpectrumDisplayData = spec;
                                showScans = true;
                            }
                            break;
                        case Device.Pda:
                            {
                                spec.TimedDataUpdate = isTimedDataUpdate;
                                PdaDisplayData = spec;
                                showPda = true;
                            }
                            break;
                    }
                }
            }

            // Views are shown only for device types present in this fetch; for example MS plus PDA
            // shows both, while PDA alone hides the MS view.
            ShowSpecPlotView = showScans;
            ShowPdaPlotView = showPda;
        }
        #endregion //- Timed Chromatogram Refresh Methods -



        #region - RawFile Access Methods -

        private void StopAndCloseRawFile()
        {
            // The heartbeat is stopped before the file is closed, then the chromatogram is reset
            // to an empty model and both spectrum models to null.
            CloseRawFile();

            //Clear out the plot.
            ChroDisplayData = new ChroDisplayModel();
            SpectrumDisplayData = null;
            PdaDisplayData = null;

            ShowChromatogramAndSpectrumPlots(false);
        }
        #endregion //- RawFile Access Methods -



        #region - Realtime "lock" button toggle -
        private void LockRtdStateChangedCommandExecute(object sender, ToolBarTriStateCommandItem toolBarToggleItem)
        {
            // Runs under the provider's data access lock, so the mode switch does not interleave
            // with other holders of that lock. Modes 0 and 1 move to a full lock; mode 2 unlocks.
            lock (_realtimeDataProvider.DataAccessLock)
            {
                //Allow things to continue to stop or unlock button from showing lock mode
                if (_pauseRealtimeDisplay is 0 or 1)
                {
                    LockToAcquisition(toolBarToggleItem);
                }
                else
                {
                    UnlockFromAcquisition(toolBarToggleItem);
                }
            }
        }
        /// <summary>
        /// Unlock the realtime display acquisition pipe from the acquisition point.
        /// </summary>
        /// <param name="toolBarToggleItem">Command reference from toolbar button.</param>
        private void UnlockFromAcquisition(ToolBarTriStateCommandItem toolBarToggleItem)
        {
            // The mode is cleared first; the heartbeat is stopped on a pool thread without
            // waiting, then the button is unchecked and both plots become interactive.
            Interlocked.Exchange(ref _pauseRealtimeDisplay, 0);  //Unlock from Acquisition, when needed.
            Task.Run(() => { _heartbeat.StopHeartbeats(); });
            toolBarToggleItem.IsChecked = false;
            UpdateRealtimeLockToolbarItem(toolBarToggleItem);
            InteractiveModeForPlots = true;
            InteractiveModeForSpectrumPlot = true;
        }
        /// <summary>
        /// Partially unlock the realtime display acquisition pipe from the acquisition point.  This only unlocks
        /// the spectrum updating but does not unlock the chromatogram updating.
        /// </summary>
        /// <param name="toolBarToggleItem"></param>
        private void PartialUnlockFromAcquisition(ToolBarTriStateCommandItem toolBarToggleItem)
        {
            // Nothing happens before the lock item exists or when it is Disabled; otherwise the
            // mode becomes 1 and the button shows the spectrum-only look while the chromatogram
            // keeps updating.
            if (toolBarToggleItem == null)
                return;
            //-don't bother updating the data if it wasn't even locked before
            if (toolBarToggleItem.State == TriStateButtonState.Disabled)
                return;
            Interlocked.Exchange(ref _pauseRealtimeDisplay, 1);  //Partially unlock from acquisition, when needed

            toolBarToggleItem.State = TriStateButtonState.LockToOffset;
            UpdateRealtimeLockToolbarItem(toolBarToggleItem);
            InteractiveModeForSpectrumPlot = true;

        }
        /// <summary>
        /// Lock the realtime display acquisition pipe into acquisition
        /// </summary>
        /// <param name="toolBarToggleItem">Command reference from toolbar button</param>
        private void LockToAcquisition(ToolBarTriStateCommandItem toolBarToggleItem)
        {
            // The button is checked and redrawn and the heartbeat is started on a pool thread that
            // is not awaited, so it may begin after this method returns.
            toolBarToggleItem.IsChecked = true;
            UpdateRealtimeLockToolbarItem(toolBarToggleItem);

            Task.Run(() => { _heartbeat.StartHeartbeats(); });

            InteractiveModeForPlots = false;
            InteractiveModeForSpectrumPlot = false;

            // Auto spectrum update is re-enabled in both the provider and the stored plot options,
            // undoing StopUpdatingSpectrum.
            var plotOptionsData = _realtimeDataProvider.GetRealtimeDisplaySettings().PlotOptionsData;
            _realtimeDataProvider.AutoUpdateSpectrum =
                plotOptionsData.AutoUpdateSpectrum = true;

            // The mode is set to 2 only after plots and spectrum flags are updated, then the
            // retention time marker is cleared.
            Interlocked.Exchange(ref _pauseRealtimeDisplay, 2);  //Lock To Acquisition
            RetentionTimeMarker = new RetentionTimeMarkerSettings(false, 0); //Clear the retention time marker upon lockToAcquisition
        }
        private void UpdateRealtimeLockToolbarItem(ToolBarTriStateCommandItem toolBarToggleItem)
        {
            // Runs synchronously on the captured dispatcher, so callers on other threads wait
            // until the button is updated. IsChecked takes priority over State: checked shows the
            // lock label, unchecked LockToOffset the spectrum label, anything else the unlock
            // label.
            _dispatcher.Invoke(new Action(() =>
            {
                if (toolBarToggleItem.IsChecked)
                { 
                    toolBarToggleItem.RegularImageSource = "/Resources/Images/Toolbar_Lock_Realtime_Display.png";
                    toolBarToggleItem.LargeImageSource = "/Resources/Images/Toolbar_Lock_Realtime_Display_Large.png";
                    toolBarToggleItem.DisplayName = CommandStrings.RTD_LockDisplay_ToolBarLabel;
                }
                else if (toolBarToggleItem.State == TriStateButtonState.LockToOffset)
                {
                    toolBarToggleItem.RegularImageSource = "/Resources/Images/Toolbar_Lock_Realtime_Display_Spectrum.png";
                    toolBarToggleItem.LargeImageSource = "/Resources/Images/Toolbar_Lock_Realtime_Display_Spectrum_Large.png";
                    toolBarToggleItem.DisplayName = CommandStrings.RTD_LockDisplaySpectrum_ToolBarLabel;
                }
                else
                {
                    toolBarToggleItem.RegularImageSource = "/Resources/Images/Toolbar_Lock_Realtime_Display.png";
                    toolBarToggleItem.LargeImageSource = "/Resources/Images/Toolbar_Lock_Realtime_Display_Large.png";
                    toolBarToggleItem.DisplayName = CommandStrings.RTD_UnLockDisplay_ToolBarLabel;
                }
                // The image swap follows the user's large-icon setting, applied after both image
                // paths are set.
                toolBarToggleItem.ChangeImage(_applicationController.UserSettings.ShowLargeIcons);
            }));
        }
        #endregion

        private void StartRealtimeDisplay()
        {
            // Starts the periodic chromatogram reads and refreshes.
            _heartbeat?.StartHeartbeats();
        }

        private bool StartNewSample(IAcquisitionSampleStatusInfo sampleStatusInfo)
        {
            // The raw file is opened by its full name; acquisition display starts only if it
            // opened, and the result tells RunSample whether to show the plots.
            var isFileOpen = _realtimeDataProvider.OpenAcquisitionFile(sampleStatusInfo.RawFileNameFull);

            if (isFileOpen)
            {

                StartAcquisition(sampleStatusInfo.ProcessingMethodFile);
                return true;
            }
            return false;
        }

        private void StartAcquisition(string processingMethodFileName)
        {
            // Plots are made non-interactive and the marker cleared before the checks, so this
            // happens even when the file is not open or the provider reports an error.
            InteractiveModeForPlots = false;
            InteractiveModeForSpectrumPlot = false;
            RetentionTimeMarker = new RetentionTimeMarkerSettings(false, 0); //Clear the retention time marker upon lockToAcquisition
            if (!_realtimeDataProvider.IsOpen)
            {
                return;
            }

            if (_realtimeDataProvider.IsError)
            {
                return;
            }

            try
            {
                // Failures here are logged and not rethrown, leaving the plots visible but without
                // timed updates.
                Initialize(processingMethodFileName);
            }
            catch (Exception e)
            {
                _logger?.LogError("Unexpected error initializing Real Time Display:" + Environment.NewLine +
                                          e.ToMessageAndCompleteStacktrace());
            }

        }
        private void Initialize(string processingMethodFileName)
        {
            // Settings are read from the provider and the processing method file is stored for
            // later settings changes before chromatogram settings are built.
            var modelFromRegistry = _realtimeDataProvider.GetRealtimeDisplaySettings();

            _processingMethodFileName = processingMethodFileName;

            _realtimeDataProvider.GetChromatogramSettings(modelFromRegistry, processingMethodFileName, true);

            // Auto display starts and spectrum auto-update is set in the provider and settings,
            // then the heartbeat is started last, after everything it reads from is in place.
            _realTimeDisplayController.StartAutoDisplay();

            _realtimeDataProvider.AutoUpdateSpectrum = true;

            modelFromRegistry.PlotOptionsData.AutoUpdateSpectrum = true;

            StartRealtimeDisplay();
        }

        private void RunSample(RunStateModelInfo runStateInfo)
        {
            var errors = new Errors();

           
            
            try
            {
                // Run status is reported on a pool thread without waiting, even when the state
                // matches neither branch or is null.
                Task.Run(() => { _runStatusController.UpdateRunStateChanged(this, errors); });

                // For an acquiring state the sample is fetched with a blocking wait, the previous
                // file is closed and plots reset, then the plots are shown only if the new file
                // opens.
                if (runStateInfo is { AcqRunState: AcqusitionRunState.AcquiringData })
                {
                    var sampleInfo =
                        _acquisitionManager.GetSampleInformation(runStateInfo.SequenceId, runStateInfo.SampleId).Result;
                    if (sampleInfo != null)
                    {
                        StopAndCloseRawFile();
                        ShowChromatogramAndSpectrumPlots(StartNewSample(sampleInfo));
                    }
                }
                //after acquisition has completed hide the chromatogram and spectrum views.
                else if (runStateInfo is { AcqRunState: AcqusitionRunState.Completed })
                {
                    // A completed run hides both plots; any other state leaves the view as it is.
                    ShowChromatogramAndSpectrumPlots(false);
                }
            }
            catch (Exception e)
            {
                _logger?.LogError("RunSample failed " + e.ToMessageAndCompleteStacktrace());
            }
        }

        #region - RawFile Access Methods -

        private void CloseRawFile()
        {
            // Stopping the heartbeat first means no new timed read starts against the file being
            // closed.
            _heartbeat.StopHeartbeats();

            _realtimeDataProvider.CloseAcquisitionFile();
        }
        private void ShowChromatogramAndSpectrumPlots(bool enable)
        {
            // The PDA view is not changed here; RefreshSpecPlots sets it from the spectra it
            // finds.
            ShowChroPlotView = enable;
            ShowSpecPlotView = enable;
        }

        #endregion //- RawFile Access Methods -


        #region - Commands -
        private void DisplaySettingsCommandExecute()
        {
            // The options view model may be reused; its settings are reloaded on each open before
            // the modal dialog is shown.
            var displayOptions = _viewModelFactory.GetOrCreateViewModel<RealtimeDisplayOptionsViewModel>();
            displayOptions.LoadRealTimeDisplaySettings();

            _dialogService.ShowModalDialog(displayOptions);
        }
        private bool DisplaySettingsCommandCanExecute()
        {
            // Display options are only available while the controller reports an acquisition in
            // progress.
            return _realTimeDisplayController.IsInAcquisitionState();
        }
        #endregion


        #region CreateMenu

        protected override void CreateMenu()
        {
            // Menus are added after the base menu in the order File, View, Help, then any items
            // supplied by the method management controller.
            base.CreateMenu();

            BuildFileMenu();
            BuildViewMenu();
            BuildHelpMenu();
            BuildGatesHeadMenu();
        }

        private void BuildGatesHeadMenu()
        {
            // A null item list from that controller adds nothing.
            if (_methodManagementGhController.MenuItems is not null)
            {
                foreach (var item in _methodManagementGhController.MenuItems)
                {
                    MenuItems.Add(item);
                }
            }
        }


        private void BuildFileMenu()
        {
            // The File group is created with only its label and no items.
            var topLevelMenu = MenuService.CreateMenuGroupItem();
            topLevelMenu.DisplayName = CommandStrings.File_TopMenu_MenuLabel;
            MenuItems.Add(topLevelMenu);

        }

        #endregion //CreateMenu

        
        #region CreateToolbar
        protected override void CreateToolbar()
        {
            base.CreateToolbar();

            // Items appear in the order added. The Show Spectrum and Lock items are also stored on
            // the controller so it can update them, and controller-supplied items are appended
            // last when present.
            var group = ToolbarService.CreateToolBarGroupItem();



            var items = group.Items;

            items.Add(CreateRestartAcquisitionServiceButton()); 
            items.Add(CreateStartAnalysisButton());
            items.Add(CreateStopAnalysisButton());
            items.Add(CreatePauseAnalysisButton());
            items.Add(CreateZoomInYButton());
            items.Add(CreateZoomOutYButton());
            items.Add(CreateNormalizeButton());
            items.Add(CreateZoomInXButton());
            items.Add(CreateZoomOutXButton());
            items.Add(CreateDisplayAllButton());
            items.Add(_realTimeDisplayController.ToolBarShowSpectrumTraceCommandItem = CreateShowSpectrumButton());
            items.Add(CreateShowPreviousButton());
            items.Add(CreateShowNextButton());
            items.Add(_realTimeDisplayController.ToolBarLockedRealtimeCommandItem = CreateLockDisplayButton());
            items.Add(CreateHelpButton());
            if (_methodManagementGhController.ToolBarItems is not null)
            {
                foreach (var item in _methodManagementGhController.ToolBarItems)
                {
                    items.Add(item);
                }
            }

            ToolBars.Add(group);
        }

        private ToolBarCommandItem CreateHelpButton()
        {
            var toolBarItem = ToolbarService.CreateToolBarCommandItem();

            toolBarItem.DisplayName = CommandStrings.RTD_Help_ToolBarLabel;
            toolBarItem.RegularImageSource = "/Resources/Images/Toolbar_Help.png";
            toolBarItem.LargeImageSource = "/Resources/Images/Toolbar_Help_Large.png";
            toolBarItem.Command = RealTimePlotViewHelpCommand;

            return toolBarItem;

        }
        private ToolBarTriStateCommandItem CreateLockDisplayButton()
        {
            // Builds the three-state lock button and records it in _lockItem; its command and
            // CommandParameter route clicks through the controller, whose
            // LockRealTimeDisplayStateChanged event comes back to
            // LockRtdStateChangedCommandExecute.
            var toolBarToggleItem = ToolbarService.CreateToolBarTriStateCommandItem();
            // The button starts checked, and the display locked with it. Its label is set by
            // UpdateRealtimeLockToolbarItem.
            toolBarToggleItem.IsChecked = true;
            // Mode 2 matches the checked button, so the first toggle unlocks.
            Interlocked.Exchange(ref _pauseRealtimeDisplay, 2);  //Lock To Acquisition
            toolBarToggleItem.RegularImageSource = "/Resources/Images/Toolbar_Lock_Realtime_Display.png";
            toolBarToggleItem.LargeImageSource = "/Resources/Images/Toolbar_Lock_Realtime_Display_Large.png";
            UpdateRealtimeLockToolbarItem(toolBarToggleItem);
            _lockItem = toolBarToggleItem;
            toolBarToggleItem.Command = _realTimeDisplayController.ToggleLockRtdCommand;
            toolBarToggleItem.CommandParameter = toolBarToggleItem;
            _realTimeDisplayController.LockRealTimeDisplayStateChanged += LockRtdStateChangedCommandExecute;

            return toolBarToggleItem;
        }

        private ToolBarCommandItem CreateShowNextButton()
        {
            var toolBarItem = ToolbarService.CreateToolBarCommandItem();

            toolBarItem.DisplayName = CommandStrings.RTD_ShowNext_ToolBarLabel;
            toolBarItem.RegularImageSource = "/Resources/Images/Toolbar_Pan_Above.png";
            toolBarItem.LargeImageSource = "/Resources/Images/Toolbar_Pan_Above_Large.png";
            toolBarItem.Command = _realTimeDisplayController.ShowNextScanCommand;

            return toolBarItem;

        }
        private ToolBarCommandItem CreateShowPreviousButton()
        {
            var toolBarItem = ToolbarService.CreateToolBarCommandItem();

            toolBarItem.DisplayName = CommandStrings.RTD_ShowPrevious_ToolBarLabel;
            toolBarItem.RegularImageSource = "/Resources/Images/Toolbar_Pan_Below.png";
            toolBarItem.LargeImageSource = "/Resources/Images/Toolbar_Pan_Below_Large.png";
            toolBarItem.Command = _realTimeDisplayController.ShowPreviousScanCommand;

            return toolBarItem;
        }
        private BrimerelFisher.Xcalibur.Framework.UI.ToolBar.ToolBarToggleCommandItem CreateShowSpectrumButton()
        {
            var toolBarItem = ToolbarService.CreateToolBarToggleCommandItem();

            toolBarItem.DisplayName = CommandStrings.RTD_ShowSpectrum_ToolBarLabel;
            toolBarItem.RegularImageSource = "/Resources/Images/Toolbar_Spectrum_Small.png";
            toolBarItem.LargeImageSource = "/Resources/Images/Toolbar_Spectrum_Large.png";
            toolBarItem.IsChecked = true;
            toolBarItem.Command = _realTimeDisplayController.ToggleShowSpectrumCommand;
            toolBarItem.CommandParameter = toolBarItem;

            return toolBarItem;
        }

        private ToolBarCommandItem CreateDisplayAllButton()
        {
            var toolBarItem = ToolbarService.CreateToolBarCommandItem();

            toolBarItem.DisplayName = CommandStrings.RTD_DisplayAll_ToolBarLabel;
            toolBarItem.RegularImageSource = "/Resources/Images/Toolbar_Range_DisplayAll_X_Axis.png";
            toolBarItem.LargeImageSource = "/Resources/Images/Toolbar_Range_DisplayAll_X_Axis_Large.png";
            toolBarItem.Command = _realTimeDisplayController.ResetXCommand;

            return toolBarItem;

        }
        private ToolBarCommandItem CreateZoomOutXButton()
        {
            var toolBarItem = ToolbarService.CreateToolBarCommandItem();

            toolBarItem.DisplayName = CommandStrings.RTD_ZoomOutX_ToolBarLabel;
            toolBarItem.RegularImageSource = "/Resources/Images/Toolbar_Range_ZoomOut_X_Axis.png";
            toolBarItem.LargeImageSource = "/Resources/Images/Toolbar_Range_ZoomOut_X_Axis_Large.png";
            toolBarItem.Command = _realTimeDisplayController.ZoomOutXCommand;

            return toolBarItem;
        }

        private ToolBarCommandItem CreateZoomInXButton()
        {
            var toolBarItem = ToolbarService.CreateToolBarCommandItem();

            toolBarItem.DisplayName = CommandStrings.RTD_ZoomInX_ToolBarLabel;
            toolBarItem.RegularImageSource = "/Resources/Images/Toolbar_Range_ZoomIn_X_Axis.png";
            toolBarItem.LargeImageSource = "/Resources/Images/Toolbar_Range_ZoomIn_X_Axis_Large.png";
            toolBarItem.Command = _realTimeDisplayController.ZoomInXCommand;

            return toolBarItem;
        }
        private ToolBarCommandItem CreateNormalizeButton()
        {
            var toolBarItem = ToolbarService.CreateToolBarCommandItem();

            toolBarItem.DisplayName = CommandStrings.RTD_Normalize_ToolBarLabel;
            toolBarItem.RegularImageSource = "/Resources/Images/Toolbar_Range_Normalize_Y_Axis.png";
            toolBarItem.LargeImageSource = "/Resources/Images/Toolbar_Range_Normalize_Y_Axis_Large.png";
            toolBarItem.Command = _realTimeDisplayController.NormalizeYCommand;

            return toolBarItem;
        }

        private ToolBarCommandItem CreateZoomOutYButton()
        {
            var toolBarItem = ToolbarService.CreateToolBarCommandItem();

            toolBarItem.DisplayName = CommandStrings.RTD_ZoomOutY_ToolBarLabel;
            toolBarItem.RegularImageSource = "/Resources/Images/Toolbar_Range_Contract_Y_Axis.png";
            toolBarItem.LargeImageSource = "/Resources/Images/Toolbar_Range_Contract_Y_Axis_Large.png";
            toolBarItem.Command = _realTimeDisplayController.ZoomOutYCommand;

            return toolBarItem;
        }

        private ToolBarCommandItem CreateZoomInYButton()
        {
            var toolBarItem = ToolbarService.CreateToolBarCommandItem();

            toolBarItem.DisplayName = CommandStrings.RTD_ZoomInY_ToolBarLabel;
            toolBarItem.RegularImageSource = "/Resources/Images/Toolbar_Range_Expand_Y_Axis.png";
            toolBarItem.LargeImageSource = "/Resources/Images/Toolbar_Range_Expand_Y_Axis_Large.png";
            toolBarItem.Command = _realTimeDisplayController.ZoomInYCommand;

            return toolBarItem;
        }

        private ToolBarToggleCommandItem CreatePauseAnalysisButton()
        {
            var toolBarToggleItem = ToolbarService.CreateToolBarToggleCommandItem();

            toolBarToggleItem.DisplayName = CommandStrings.RTD_PauseAnalysis_ToolBarLabel;
            toolBarToggleItem.RegularImageSource = "/Resources/Images/Toolbar_Sample_Pause_Analysis.png";
            toolBarToggleItem.LargeImageSource = "/Resources/Images/Toolbar_Sample_Pause_Analysis_Large.png";
            // Initial check state comes from the acquisition controller and later changes arrive
            // through PauseStateChanged on the dispatcher. The button is enabled unless
            // equilibration is running; with no equilibrate manager imported it is always enabled.
            toolBarToggleItem.IsChecked = _acquisitionController.IsPaused;
            toolBarToggleItem.Command = _acquisitionProxyController.TogglePauseCommand;
            toolBarToggleItem.IsEnabled = _equilibrateManager == null || !_equilibrateManager.IsEquilibrating;

            _acquisitionController.PauseStateChanged +=
                (sender, paused) =>
                {
                    _dispatcher?.Invoke(new Action(() =>
                    {
                        toolBarToggleItem.IsChecked = paused;
                        toolBarToggleItem.IsEnabled = _equilibrateManager == null ||
                                                      !_equilibrateManager.IsEquilibrating;
                    }));
                };


            return toolBarToggleItem;

        }

        private ToolBarCommandItem CreateStopAnalysisButton()
        {
            var toolBarItem = ToolbarService.CreateToolBarCommandItem();

            toolBarItem.DisplayName = CommandStrings.RTD_StopAnalysis_ToolBarLabel;
            toolBarItem.RegularImageSource = "/Resources/Images/Toolbar_Sample_Stop_Analysis.png";
            toolBarItem.LargeImageSource = "/Resources/Images/Toolbar_Sample_Stop_Analysis_Large.png";
            toolBarItem.Command = _acquisitionProxyController.StopCommand;

            return toolBarItem;
        }

        private ToolBarCommandItem CreateRestartAcquisitionServiceButton()
        {
           // Reuses the item the acquisition controller already owns instead of creating a new
           // one.
           return _acquisitionController.RestartAcqSvcToolbarCommandItem;

        }
        private ToolBarCommandItem CreateStartAnalysisButton()
        {
            ToolBarCommandItem toolBarItem = ToolbarService.CreateToolBarCommandItem();

            toolBarItem.DisplayName = CommandStrings.RTD_StartAnalysis_ToolBarLabel;
            toolBarItem.RegularImageSource = "/Resources/Images/Toolbar_Sample_Start_Analysis.png";
            toolBarItem.LargeImageSource = "/Resources/Images/Toolbar_Sample_Start_Analysis_Large.png";
            toolBarItem.Command = _acquisitionProxyController.StartCommand;
            // Visibility is checked once, when the toolbar is built.
            toolBarItem.IsVisible = _accessPermissionCheck.IsControlVisible(StartAcquisitionPermission);

            return toolBarItem;
        }
        
        #endregion //CreateToolbar

        #region CreateMenu
        private MenuCommandItem CreateShowSpectrumTraceMenuItem(int menuItemOrderNum)
        {
            var menuItem = MenuService.CreateMenuCommandItem();
            menuItem.DisplayName = CommandStrings.RTD_View_ShowSpectrumTrace_MenuLabel;
            menuItem.Order = menuItemOrderNum;
            // Starts checked and checkable, matching the checked Show Spectrum toolbar button; the
            // item is its own command parameter.
            menuItem.IsChecked = true;
            menuItem.IsCheckable = true;
            menuItem.Command = _realTimeDisplayController.MenuShowSpectrumCommand;
            menuItem.CommandParameter = menuItem;

            return menuItem;
        }

        private MenuCommandItem CreateLockRealtimeDisplayMenuItem(int menuItemOrderNum)
        {
            var menuItem = MenuService.CreateMenuCommandItem();
            menuItem.DisplayName = CommandStrings.RTD_View_LockDisplay_MenuLabel;
            menuItem.Order = menuItemOrderNum;
            // Starts checked to match the initially locked display; the item is passed as its own
            // command parameter.
            menuItem.IsChecked = true;
            menuItem.IsCheckable = true;
            menuItem.Command = _realTimeDisplayController.MenuLockRealtimeCommand;            
            menuItem.CommandParameter = menuItem;

            return menuItem;
        }

        private MenuCommandItem CreateDisplayOptionsMenuItem(int menuItemOrderNum)
        {
            var menuItem = MenuService.CreateMenuCommandItem();
            menuItem.DisplayName = CommandStrings.RTD_View_DisplayOptions_MenuLabel;
            menuItem.Order = menuItemOrderNum;

            menuItem.IsCheckable = false;
            menuItem.Command = DisplaySettingsCommand;

            return menuItem;
        }

        private MenuSeparatorItem CreateMenuSeparator(int menuItemOrderNum)
        {
            var menuItem = MenuService.CreateMenuSeparatorItem();
            menuItem.Order = menuItemOrderNum;
            return menuItem;
        }

        private void BuildViewMenu()
        {
            var viewMenu = MenuService.CreateMenuGroupItem();
            viewMenu.DisplayName = CommandStrings.View_TopMenu_MenuLabel;
            // Items are added with rising Order values; the lock and spectrum items are also
            // stored on the controller so it can keep their check state in sync.
            viewMenu.Items.Add(_realTimeDisplayController.MenuLockedRealtimeCommandItem = CreateLockRealtimeDisplayMenuItem(16));
            viewMenu.Items.Add(_realTimeDisplayController.MenuShowSpectrumTraceCommandItem = CreateShowSpectrumTraceMenuItem(19));
            viewMenu.Items.Add(CreateMenuSeparator(22));
            viewMenu.Items.Add(CreateDisplayOptionsMenuItem(25));
            viewMenu.Items.Add(CreateMenuSeparator(28));

            MenuItems.Add(viewMenu);

        }


        private void BuildHelpMenu()
        {
            var helpMenu = MenuService.CreateMenuGroupItem();
            helpMenu.DisplayName = CommandStrings.Help_TopMenu_MenuLabel;

            var helpItem = MenuService.CreateMenuCommandItem();
            helpItem.DisplayName = CommandStrings.Help_RealtimePlotView_MenuLabel;
            // F1 and the menu item run the same help command.
            helpItem.KeyBinding = new KeyBinding { Command = RealTimePlotViewHelpCommand, Key = Key.F1 };
            helpItem.Command = RealTimePlotViewHelpCommand;
            helpItem.Order = 12;
            helpMenu.Items.Add(helpItem);

            MenuItems.Add(helpMenu);

        }
        #endregion //CreateMenu

    }
}
