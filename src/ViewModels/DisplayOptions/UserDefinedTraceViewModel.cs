/*
 * Backs an editor for a fixed grid of ten user-defined chromatogram traces on a realtime display.
 * LoadUserDefinedTraceSettings clones the saved definitions into the rows and selects one.
 * Selecting a row copies its stored settings into the editor properties, and editing those
 * properties writes back into the selected row's ChromatogramDefinition.
 * SaveUserDefinedTraceSettings validates the selected rows and writes clones of them back to the
 * settings model. Two pieces of state steer most setters: _selectedRowTrace names the row being
 * edited, and _isInRowSelectionMode tells them a row is being loaded, so the resets that follow a
 * user edit are skipped.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.RawFileReader;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Controls;
using BrimerelFisher.Xcalibur.HomePage.Extensions;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.HomePage.Models.DisplayOptions;
using BrimerelFisher.Xcalibur.Localization;

#endregion

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.DisplayOptions
{
    /// <summary>
    /// Exported as a shared MEF part, so every importer in the container gets the same instance,
    /// and its selection and editor fields carry over between uses.
    /// </summary>
    [Export(typeof(UserDefinedTraceViewModel)), PartCreationPolicy(CreationPolicy.Shared)]
    internal class UserDefinedTraceViewModel : DisposableViewModel
    {
        #region Constants and Fields

        /// <summary>
        /// Constructor defaults for smoothing. LoadUserDefinedTraceSettings later raises the point
        /// count to 7.
        /// </summary>
        private const int MinSmoothingPoints = 2;        
        private const int MinSmoothingRepeat = 1;

        /// <summary>
        /// These bounds seed MinimumMassRange and MaximumMassRange and are printed in the
        /// empty-range validation message.
        /// </summary>
        private const double MaxMassValue = 5000;
        private const double MinMassValue = 0.0;
        /// <summary>
        /// Two decimal places, for example 100 is shown as "100.00".
        /// </summary>
        private const string DefaultMassRangeFormat = "F2";
        /// <summary>
        /// Plot type values strictly between this and MetricPlotTypeEnd are treated as metric
        /// plot types, which changes how the device name is shown.
        /// </summary>
        private const int MetricPlotTypeStart = 1001;
        private const int MetricPlotTypeEnd = 2000;
        /// <summary>
        /// Supplies detectors, automatic scan filters, run header mass ranges and the plot type
        /// tables for metric devices.
        /// </summary>
        private readonly IRealtimeDataProvider _realtimeDataProvider;
        /// <summary>
        /// Builds the plot type tables for each device. Its channel list is rebuilt on every load,
        /// before any detector is selected.
        /// </summary>
        private readonly TraceCombinationDefinitions _traceCombinationDef;
        /// <summary>
        /// After a load this holds ten rows whose RowNumber equals their index. SwapRows and the Up
        /// and Down commands rely on that.
        /// </summary>
        private BindingList<TraceDataViewModel> _listOfUserDefinedTraces;
        private bool _isUserDefinedViewEnabled;
        /// <summary>
        /// Only element 0 is ever read, and it is cast to TraceDataViewModel by
        /// ConvertSelectedRowTraceToUserDefinedTrace. Most property setters write through to that
        /// row's trace.
        /// </summary>
        private object[] _selectedRowTrace;
        private object _activeRowRecord;
        /// <summary>
        /// True only while the SelectedRowTrace setter runs. Setters check it so that loading a
        /// row's values does not trigger the resets (clearing mass range, filter and operator) that
        /// a user edit would.
        /// </summary>
        private bool _isInRowSelectionMode;
        private string _traceTitle;
        private bool _isSelectedMassSpecDetector;                
        private bool _isDetectorEnabled;
        /// <summary>
        /// Item1 is the device type, Item2 its display name and Item3 the detector number.
        /// CheckIsDetectorInList matches on Item1 and Item3.
        /// </summary>
        private Tuple<Device, string, int> _selectedDetectorItem;
        private Tuple<Device, string, int>[] _detectors;
        
        /// <summary>
        /// Item2 is the display name, which also serves as the metric name. Item3 holds the allowed
        /// operators, Item4 the second plot types and Item5 the range box options, all read by
        /// SetTraceOperatorByPlotType.
        /// </summary>
        private Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>[] _chroPlotTypeSettings;
        private Tuple<TraceOperator, string>[] _chroTraceOperator;
        private Tuple<ChromTraceType, string>[] _chroSecondPlotType;
        
        /// <summary>
        /// EndAllTraces serves as the "nothing chosen" marker here, and UpdateChroPlotTypeSelection
        /// ignores it.
        /// </summary>
        private ChromTraceType _selectedChroPlotType;
        private TraceOperator _selectedChroTraceOperator;
        private ChromTraceType _selectedSecondChroPlotType;       
        
        private bool _isChroPlotTypeEnabled;
        private bool _isChroTraceOperatorEnabled;
        private bool _isSecondChroPlotTypeVisible;
        
        // mass range  
        private Range _defaultMassRange;      
        /// <summary>
        /// The typed text, kept in step with _massRangeValues (the parsed form) by the MassRange
        /// setter.
        /// </summary>
        private string _massRange;
        private Range _massRangeValues;
        private double _singleMassRange;

        private double _minMassRange;
        private double _maxMassRange;

        /// <summary>
        /// Backs IsDoubleMassRangeVisible. It also decides whether new and loaded rows use the
        /// range text rather than a single fragment mass.
        /// </summary>
        private bool _useDoubleRangeInput;
        private bool _isSingleMassRangeVisible;

        // second mass range
        private string _secondMassRange;
        private Range _secondMassRangeValues;
        private double _secondMinMassRange;
        private double _secondMaxMassRange;
        private bool _isSecondMassRangeVisible;

        /// <summary>
        /// Copied from the RangeBoxOptions of the chosen plot type in SetTraceOperatorByPlotType.
        /// </summary>
        private bool _useFirstMassRange;
        private bool _useSecondMassRange;

        private string _massRangeToolTip;
        private string _secondMassRangeToolTip;

        //smoothing
        private Tuple<SmoothMethodType, string>[] _smoothMethods;
        private SmoothMethodType _selectedSmoothMethod;
        private int _smoothingPoints;
        private int _smoothingRepeat;
        private bool _isSmoothingEnabled;

        /// <summary>
        /// Automatic scan filters offered to the user, fetched on each load.
        /// </summary>
        private string[] _filters;
        private string _scanFilterString;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// No row is selected yet, so each setter called here only stores its field and updates
        /// dependent flags. Nothing is written to a trace.
        /// </summary>
        [ImportingConstructor]
        public UserDefinedTraceViewModel(IRealtimeDataProvider realtimeDataProvider)
        {
            _realtimeDataProvider = realtimeDataProvider;            
            _traceCombinationDef = new TraceCombinationDefinitions();

            SmoothMethods = GetSmoothMethods();
            // Besides storing the value, this leaves IsSmoothingEnabled false through the setter.
            SelectedSmoothMethod = SmoothMethodType.None;

            SmoothingPoints = MinSmoothingPoints;
            SmoothingRepeat = MinSmoothingRepeat;

            MinimumMassRange = MinMassValue;
            MaximumMassRange = MaxMassValue;

            // Up and Down move the selected row one place in the ten-row grid through SwapRows.
            UpCommand = new RelayCommand<string>(UpCommandExecute);
            DownCommand = new RelayCommand<string>(DownCommandExecute);
        }
        #endregion

        public ICommand UpCommand { get; private set; }
        public ICommand DownCommand { get; private set; }

        /// <summary>
        /// Set during load from the run header of the first detector, and only when that detector
        /// is MS or PDA.
        /// </summary>
        public Range DefaultMassRange
        {
            get
            {
                return _defaultMassRange;
            }

            set
            {
                _defaultMassRange = value;                
            }
        }        

        #region Properties
        public bool IsUserDefinedViewEnabled
        {
            get
            {
                return _isUserDefinedViewEnabled;
            }

            set
            {
                SetProperty(ref _isUserDefinedViewEnabled, value);
            }
        }

        public BindingList<TraceDataViewModel> ListOfUserDefinedTraces
        {
            get
            {
                return _listOfUserDefinedTraces;
            }

            set
            {
                SetProperty(ref _listOfUserDefinedTraces, value);
            }
        }

        /// <summary>
        /// The grid's selection. Assigning it is how a row becomes the one being edited.
        /// </summary>
        public object[] SelectedRowTrace
        {
            get
            {
                return _selectedRowTrace;
            }

            set
            {
                // The flag is raised before SetProperty so every setter run inside this block sees
                // it. It is lowered afterwards even when the value did not change.
                _isInRowSelectionMode = true;
                if (SetProperty(ref _selectedRowTrace, value))
                {
                    // A row that is already selected has its stored settings pulled into the
                    // editor. An unselected row is only marked selected, and what follows depends
                    // on the TraceDataViewModel events wired in UserDefinedTracesInitializer.
                    TraceDataViewModel traceDataViewModel = ConvertSelectedRowTraceToUserDefinedTrace();
                    if (traceDataViewModel != null)
                    {
                        if (traceDataViewModel.IsSelected)
                        {
                            TraceOnSelectedUsedUserDefinedTrace(traceDataViewModel, null);
                        }
                        else
                        {
                            traceDataViewModel.IsSelected = true;
                        }                                              
                    }
                }

                _isInRowSelectionMode = false;
            }
        }

        /// <summary>
        /// Cleared by SelectUserDefinedTrace before each selection change.
        /// </summary>
        public object ActiveRowRecord
        {
            get
            {
                return _activeRowRecord;
            }

            set
            {
                SetProperty(ref _activeRowRecord, value);
            }
        }

        /// <summary>
        /// Recomputed at the end of every SelectedDetectorItem assignment.
        /// </summary>
        public bool IsSelectedMassSpecDetector
        {
            get
            {
                return _isSelectedMassSpecDetector;
            }

            set
            {
                SetProperty(ref _isSelectedMassSpecDetector, value);
            }
        }
        
        public Tuple<Device, string, int>[] Detectors
        {
            get
            {
                return _detectors;
            }
            set
            {                
                SetProperty(ref _detectors, value);                                
            }
        }

        public bool IsDetectorEnabled
        {
            get
            {
                return _isDetectorEnabled;
            }

            set
            {
                SetProperty(ref _isDetectorEnabled, value);
            }
        }

        /// <summary>
        /// The value must not be null, because Item1 and Item3 are read at once.
        /// </summary>
        public Tuple<Device, string, int> SelectedDetectorItem
        {
            get
            {
                return _selectedDetectorItem;
            }

            set
            {
                var selectedDevice = value.Item1;
                var selectedDeviceNumber = value.Item3;

                // The row is read first, so the trace updated below is the one that was being
                // edited when the detector changed.
                var traceDataViewModel = ConvertSelectedRowTraceToUserDefinedTrace();

                var notify = SetProperty(ref _selectedDetectorItem, value);
                // The plot type table is replaced even when the detector is the same.
                // UpdateChroPlotTypeSelection then falls back to the first entry if the current
                // plot type is not in the new table.
                SetFirstPlotTypeByDevice(value);

                UpdateChroPlotTypeSelection();
                
                // Only MS and Other keep the scan filter. For any other device it is cleared, and
                // because an empty filter is always valid, the ScanFilterString setter also clears
                // the selected row's filter.
                switch (selectedDevice)
                {
                    case Device.MS:
                    case Device.Other:
                        break;
                    default:
                        ScanFilterString = string.Empty;
                        break;
                }

                // The row is written only when the detector actually changed and a row is being
                // edited.
                if (notify && (traceDataViewModel != null))
                {
                    PeakChromatogramSettings chroTrace = GetPeakChromatogramSettings(traceDataViewModel.Trace);
                    traceDataViewModel.DeviceNameDisplay = SelectedDetectorItem?.Item2;

                    chroTrace.Instrument = selectedDevice;
                    traceDataViewModel.Trace.TraceDetectorNumber = selectedDeviceNumber;

                    // Outside row selection, moving to a device other than MS or PDA drops the
                    // filter, the operator and both mass ranges. The first trace type is kept
                    // (skipClearTrace true), and the second trace is ended.
                    if (!IsMassSpecOrPdaDevice(selectedDevice) && !_isInRowSelectionMode)
                    {                        
                        MassRange = null;
                        ScanFilterString = string.Empty;                        
                        chroTrace.TraceOperator = TraceOperator.None;

                        ClearChroSettings(GetChroSettings1(traceDataViewModel.Trace), true);
                        ClearChroSettings(GetChroSettings2(traceDataViewModel.Trace), false);
                    }

                    // Refreshes the grid so the new device name is shown.
                    ListOfUserDefinedTraces.ResetBindings();
                }

                // Runs on every assignment, whether or not the value changed.
                IsSelectedMassSpecDetector = (selectedDevice == Device.MS);
            }
        }

        /// <summary>
        /// Replaced by SetFirstPlotTypeByDevice whenever the detector changes.
        /// </summary>
        public Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>[] ChroPlotTypeSettings
        {
            get
            {
                return _chroPlotTypeSettings;
            }

            set
            {
                SetProperty(ref _chroPlotTypeSettings, value);
            }
        }

        public Tuple<TraceOperator, string>[] ChroTraceOperator
        {
            get
            {
                return _chroTraceOperator;
            }

            set
            {
                SetProperty(ref _chroTraceOperator, value);
            }
        }
        public Tuple<ChromTraceType, string>[] ChroSecondPlotType
        {
            get
            {
                return _chroSecondPlotType;
            }

            set
            {                
                SetProperty(ref _chroSecondPlotType, value);
            }
        }

        public bool IsChroPlotTypeEnabled
        {
            get
            {
                return _isChroPlotTypeEnabled;
            }

            set
            {
                SetProperty(ref _isChroPlotTypeEnabled, value);
            }
        }
        
        /// <summary>
        /// Changing the plot type first rebuilds the operator list, the second plot types and the
        /// range box visibility. It then updates the selected row's display and first trace type.
        /// </summary>
        public ChromTraceType SelectedChroPlotType
        {
            get
            {
                return _selectedChroPlotType;
            }

            set
            {
                if (SetProperty(ref _selectedChroPlotType, value))
                {                    
                    // The field already holds the new value at this point, so
                    // SetTraceOperatorByPlotType reads the new type through SelectedChroPlotType.
                    SetTraceOperatorByPlotType(value);

                    var userDefinedTrace = ConvertSelectedRowTraceToUserDefinedTrace();
                    if (userDefinedTrace != null)
                    {
                        var detector = SelectedDetectorItem.Item1;                        

                        bool isMassSpecOrPdaDevice = IsMassSpecOrPdaDevice(detector);
                        
                        string metricName = userDefinedTrace.Trace.MetricType;
                        // For an Other device with no stored metric name, the first plot type's
                        // display name is used instead. For example, the first entry's Item2
                        // becomes the text shown for the trace type.
                        if (detector == Device.Other && string.IsNullOrEmpty(userDefinedTrace.Trace.MetricType) && ChroPlotTypeSettings.Length >= 1)
                        {
                            metricName = ChroPlotTypeSettings[0].Item2;
                        }

                        userDefinedTrace.TraceTypeDisplay = value.ToDisplayString(metricName);

                        ChromatogramTraceSettings chroSettings1 = GetChroSettings1(userDefinedTrace.Trace);
                        // ChromTraceType and TraceType share numeric values, so a plain cast
                        // converts between them.
                        chroSettings1.Trace = (TraceType)value;


                        // Devices other than MS or PDA return early, so they skip the mass range
                        // handling and the grid refresh at the end. During row selection nothing
                        // at all is cleared.
                        if (!isMassSpecOrPdaDevice)
                        {
                            if (!_isInRowSelectionMode)
                            {
                                PeakChromatogramSettings peakTrace = userDefinedTrace.Trace.ComponentChroSettings;
                                
                                // if non mass spec or pda, reset selection operator to None
                                MassRange = null;
                                ScanFilterString = string.Empty;                                
                                peakTrace.TraceOperator = TraceOperator.None;

                                ClearChroSettings(chroSettings1, true);
                                ClearChroSettings(GetChroSettings2(userDefinedTrace.Trace), false);

                                ResetChroTraceOperatorToNone();
                            }

                            return;
                        }

                        // During row selection the stored mass ranges are left alone, because
                        // TraceOnSelectedUsedUserDefinedTrace loads them itself after this setter
                        // returns.
                        if (!_isInRowSelectionMode)
                        {
                            // TIC and total absorbance take no mass range. Fragment stores the
                            // single mass as FragmentMass. Base peak and mass range store the
                            // parsed double range.
                            if (value == ChromTraceType.TIC || value == ChromTraceType.TotalAbsorbance)
                            {
                                userDefinedTrace.MassRangeDisplay = MassRange = null;
                                UpdateChroSettingsMassRange(chroSettings1, null, 0.0);
                            }                            
                            else if (value == ChromTraceType.Fragment)
                            {
                                UpdateChroSettingsMassRange(chroSettings1, null, SingleMassRange);
                                userDefinedTrace.MassRangeDisplay = SingleMassRange.ToString(DefaultMassRangeFormat);
                            }
                            else if (value == ChromTraceType.BasePeak || value == ChromTraceType.MassRange)
                            {
                                UpdateChroSettingsMassRange(chroSettings1, _massRangeValues, 0.0);
                                userDefinedTrace.MassRangeDisplay = MassRange;
                            }

                            // Any change of plot type by the user resets the operator, so the
                            // second trace is ended as well.
                            ResetChroTraceOperatorToNone();

                            ListOfUserDefinedTraces.ResetBindings();
                        }
                    }
                    else
                    {
                        // With no row selected, the operator is still reset to None.
                        ResetChroTraceOperatorToNone();
                    }
                }
            }
        }

        /// <summary>
        /// Resets a trace's ranges, fragment mass and filter. Passing skipClearTrace true keeps the
        /// trace type, which is how the first settings are cleared. The second settings are cleared
        /// with false, which ends their trace.
        /// </summary>
        private void ClearChroSettings(ChromatogramTraceSettings settings, bool skipClearTrace)
        {
            if (!skipClearTrace)
            {
                settings.Trace = TraceType.EndAllChromatogramTraces;
            }
            settings.FragmentMass = 0.0;
            settings.MassRanges = null;
            settings.Filter = string.Empty;
        }

        /// <summary>
        /// The guard matters because the SelectedChroTraceOperator setter writes to the row even
        /// when the value is unchanged.
        /// </summary>
        private void ResetChroTraceOperatorToNone()
        {
            if (SelectedChroTraceOperator != TraceOperator.None)
            {
                SelectedChroTraceOperator = TraceOperator.None;
            }
        }

        /// <summary>
        /// Besides the choice itself, this controls whether a second trace exists and whether the
        /// second plot type and range boxes are shown.
        /// </summary>
        public TraceOperator SelectedChroTraceOperator
        {
            get
            {
                return _selectedChroTraceOperator;
            }

            set
            {
                if (SetProperty(ref _selectedChroTraceOperator, value))
                {
                    // Visibility is recomputed only when the value changes. For example, enabling
                    // an operator on a plot type whose range options lack a second box shows the
                    // second plot type but not the second range.
                    IsSecondChroPlotTypeVisible = IsChroTraceOperatorEnabled && (value != TraceOperator.None);
                    IsSecondMassRangeVisible = IsSecondChroPlotTypeVisible && _useSecondMassRange;
                }

                // Unlike the visibility update, this write-back runs on every assignment.
                var userDefinedTrace = ConvertSelectedRowTraceToUserDefinedTrace();
                if (userDefinedTrace != null)
                {
                    PeakChromatogramSettings chroTrace = GetPeakChromatogramSettings(userDefinedTrace.Trace);
                    chroTrace.TraceOperator = _selectedChroTraceOperator;

                    ChromatogramTraceSettings chroSettings2 = GetChroSettings2(userDefinedTrace.Trace);

                    if (_selectedChroTraceOperator == TraceOperator.None)
                    {
                        // None ends the second trace and clears its mass ranges.
                        SelectedSecondChroPlotType = ChromTraceType.EndAllTraces;
                        chroSettings2.Trace = TraceType.EndAllChromatogramTraces;
                        UpdateChroSettingsMassRange(chroSettings2, null, 0.0);
                    }
                    else if (SelectedSecondChroPlotType == ChromTraceType.EndAllTraces)
                    {
                        // The first second-plot-type option is taken when an operator is chosen
                        // while the second type is unset. This reads ChroSecondPlotType[0], so the
                        // list must not be empty.
                        SelectedSecondChroPlotType = ChroSecondPlotType[0].Item1;
                        chroSettings2.Trace = (TraceType)ChroSecondPlotType[0].Item1;
                    }
                }
                else
                {
                    if (SelectedSecondChroPlotType == ChromTraceType.EndAllTraces || _selectedChroTraceOperator == TraceOperator.None)
                    {
                        // With no row selected, the second type falls back to the first option, or
                        // to TIC when there are no options.
                        SelectedSecondChroPlotType = ChroSecondPlotType?[0].Item1 ?? ChromTraceType.TIC;
                    }
                }
            }
        }

        /// <summary>
        /// Always written through. While the operator is None, the row's second trace stays
        /// EndAllChromatogramTraces whatever value is assigned.
        /// </summary>
        public ChromTraceType SelectedSecondChroPlotType
        {
            get
            {
                return _selectedSecondChroPlotType;
            }

            set
            {
                SetProperty(ref _selectedSecondChroPlotType, value);

                var userDefinedTrace = ConvertSelectedRowTraceToUserDefinedTrace();
                if (userDefinedTrace != null)
                {
                    ChromatogramTraceSettings chroSettings2 = GetChroSettings2(userDefinedTrace.Trace);
                    chroSettings2.Trace = SelectedChroTraceOperator == TraceOperator.None ? TraceType.EndAllChromatogramTraces : (TraceType)value;
                }
            }
        }

        public bool IsSecondChroPlotTypeVisible
        {
            get
            {
                return _isSecondChroPlotTypeVisible;
            }

            set
            {                
                SetProperty(ref _isSecondChroPlotTypeVisible, value);
            }
        }

        public bool IsSecondMassRangeVisible
        {
            get
            {
                return _isSecondMassRangeVisible;
            }

            set
            {                
                SetProperty(ref _isSecondMassRangeVisible, value);
            }
        }

        public bool IsDoubleMassRangeVisible
        {
            get
            {
                return _useDoubleRangeInput;
            }

            set
            {
                SetProperty(ref _useDoubleRangeInput, value);
            }
        }

        public bool IsChroTraceOperatorEnabled
        {
            get
            {
                return _isChroTraceOperatorEnabled;
            }

            set
            {
                SetProperty(ref _isChroTraceOperatorEnabled, value);
            }
        }

        /// <summary>
        /// Text of the first mass range. A change is parsed into _massRangeValues and written to
        /// the row's first settings. Unparsable or null text gives a null range, which clears the
        /// row's ranges, and the fragment mass is set to 0.0 in every case.
        /// </summary>
        public string MassRange
        {
            get
            {
                return _massRange;
            }

            set
            {
                if (SetProperty(ref _massRange, value))
                {
                    // Parsed before the row update so UpdateChroSettingsMassRange receives the
                    // current range.
                    _massRangeValues = GetRange(value);

                    TraceDataViewModel traceData = ConvertSelectedRowTraceToUserDefinedTrace();
                    if (traceData != null)
                    {
                        traceData.MassRangeDisplay = _massRange;

                        ChromatogramTraceSettings chroSettings = GetChroSettings1(traceData.Trace);
                        UpdateChroSettingsMassRange(chroSettings, _massRangeValues, 0.0);
                    }
                }
            }
        }

        /// <summary>
        /// The display text is always updated. The settings are updated only for the Fragment plot
        /// type, where the value becomes FragmentMass with no mass ranges. For example, 250.5 is
        /// shown as "250.50".
        /// </summary>
        public double SingleMassRange
        {
            get
            {
                return _singleMassRange;
            }
            set
            {
                if (SetProperty(ref _singleMassRange, value))
                {
                    TraceDataViewModel traceData = ConvertSelectedRowTraceToUserDefinedTrace();
                    if (traceData != null)
                    {
                        traceData.MassRangeDisplay = value.ToString(DefaultMassRangeFormat);

                        if (SelectedChroPlotType == ChromTraceType.Fragment)
                        {
                            ChromatogramTraceSettings chroSettings = GetChroSettings1(traceData.Trace);
                            UpdateChroSettingsMassRange(chroSettings, null, value);
                        }
                    }
                }
            }
        }

        public bool IsSingleMassRangeVisible
        {
            get
            {
                return _isSingleMassRangeVisible;
            }

            set
            {               
                SetProperty(ref _isSingleMassRangeVisible, value);
            }
        }

        /// <summary>
        /// Set to 0 and 5000 in the constructor. Both tooltips are built from these values on each
        /// load.
        /// </summary>
        public double MinimumMassRange
        {
            get
            {
                return _minMassRange;
            }

            set
            {
                SetProperty(ref _minMassRange, value);
            }
        }

        public double MaximumMassRange
        {
            get
            {
                return _maxMassRange;
            }

            set
            {
                SetProperty(ref _maxMassRange, value);
            }
        }

        /// <summary>
        /// Written only to the second settings. Unlike MassRange, it leaves the row's display text
        /// unchanged.
        /// </summary>
        public string SecondMassRange
        {
            get
            {
                return _secondMassRange;
            }

            set
            {
                if (SetProperty(ref _secondMassRange, value))
                {
                    _secondMassRangeValues = GetRange(value);

                    TraceDataViewModel traceData =
                        ConvertSelectedRowTraceToUserDefinedTrace();
                    if (traceData != null)
                    {
                        ChromatogramTraceSettings chroSettings = GetChroSettings2(traceData.Trace);
                        UpdateChroSettingsMassRange(chroSettings, _secondMassRangeValues, 0.0);
                    }
                }
            }
        }

        public double SecondMinimumMassRange
        {
            get
            {
                return _secondMinMassRange;
            }

            set
            {
                SetProperty(ref _secondMinMassRange, value);
            }
        }

        public double SecondMaximumMassRange
        {
            get
            {
                return _secondMaxMassRange;
            }

            set
            {
                SetProperty(ref _secondMaxMassRange, value);
            }
        }

        public Tuple<SmoothMethodType, string>[] SmoothMethods
        {
            get
            {
                return _smoothMethods;
            }

            set
            {
                SetProperty(ref _smoothMethods, value);
            }
        }

        /// <summary>
        /// The row is read before the field changes. None removes the row's SmoothSettings. Any
        /// other method creates the settings if missing, and fills points and repeat from the
        /// editor only when the settings were just created, which GetSmoothingSettings marks with
        /// zero points.
        /// </summary>
        public SmoothMethodType SelectedSmoothMethod
        {
            get
            {
                return _selectedSmoothMethod;
            }

            set
            {
                TraceDataViewModel traceData = ConvertSelectedRowTraceToUserDefinedTrace();

                if (SetProperty(ref _selectedSmoothMethod, value) && traceData != null)
                {
                    ChromatogramDefinition chroDef = traceData.Trace;                    
                    traceData.SmoothingMethodDisplay = value != SmoothMethodType.None ? value.ToDisplayName() : null;

                    if (value == SmoothMethodType.None)
                    {
                        chroDef.SmoothSettings = null; // reset smooth setting
                    }
                    else
                    {                                               
                        SmoothingSettings smoothingSettings = GetSmoothingSettings(traceData.Trace);
                        // SmoothMethodType and SmoothMethod share numeric values, so a cast
                        // converts between them.
                        smoothingSettings.SmoothMethod = (SmoothMethod)value;

                        if (smoothingSettings.SmoothingPoints == 0)
                        {
                            smoothingSettings.SmoothingPoints = SmoothingPoints;
                            smoothingSettings.SmoothRepeat = SmoothingRepeat;
                        }
                    }

                    ListOfUserDefinedTraces.ResetBindings();
                }

                // Recomputed on every assignment, so the enabled flag follows the field even when
                // the value did not change.
                IsSmoothingEnabled = !(_selectedSmoothMethod == SmoothMethodType.None);
            }
        }

        /// <summary>
        /// A change is written to the selected row. GetSmoothingSettings creates the row's
        /// SmoothSettings if they are absent, whatever the current method.
        /// </summary>
        public int SmoothingPoints
        {
            get
            {
                return _smoothingPoints;
            }

            set
            {
                TraceDataViewModel traceData = ConvertSelectedRowTraceToUserDefinedTrace();

                if (SetProperty(ref _smoothingPoints, value) && traceData != null)
                {
                    SmoothingSettings smoothingSettings = GetSmoothingSettings(traceData.Trace);
                    smoothingSettings.SmoothingPoints = value;
                }
            }
        }

        /// <summary>
        /// Same write-through as SmoothingPoints, applied to the repeat count.
        /// </summary>
        public int SmoothingRepeat
        {
            get
            {
                return _smoothingRepeat;
            }

            set
            {
                TraceDataViewModel traceData = ConvertSelectedRowTraceToUserDefinedTrace();

                if (SetProperty(ref _smoothingRepeat, value) && traceData != null)
                {
                    SmoothingSettings smoothingSettings = GetSmoothingSettings(traceData.Trace);
                    smoothingSettings.SmoothRepeat = SmoothingRepeat;
                }
            }
        }

        public bool IsSmoothingEnabled
        {
            get
            {
                return _isSmoothingEnabled;
            }

            set
            {
                SetProperty(ref _isSmoothingEnabled, value);
            }
        }

        public string[] Filters
        {
            get
            {
                return _filters;
            }

            set
            {
                SetProperty(ref _filters, value);
            }
        }

        /// <summary>
        /// The text is always stored. It reaches the selected row only when it parses as a scan
        /// filter, so invalid text remains visible without altering the trace.
        /// </summary>
        public string ScanFilterString
        {
            get
            {
                return _scanFilterString;
            }

            set
            {
                var traceDataViewModel = ConvertSelectedRowTraceToUserDefinedTrace();

                SetProperty(ref _scanFilterString, value);

                if (IsScanFilterStringValid && traceDataViewModel != null)
                {
                    PeakChromatogramSettings chroTrace = GetPeakChromatogramSettings(traceDataViewModel.Trace);
                    chroTrace.Filter = _scanFilterString;

                    ListOfUserDefinedTraces.ResetBindings();
                }
            }
        }

        /// <summary>
        /// Re-parsed on every read, and an empty or whitespace string counts as valid.
        /// </summary>
        public bool IsScanFilterStringValid
        {
            get
            {
                return ScanFilterValidator(ScanFilterString);
            }
        }

        /// <summary>
        /// A change is copied into the selected row's definition and the grid is refreshed.
        /// </summary>
        public string TraceTitle
        {
            get
            {
                return _traceTitle;
            }

            set
            {
                TraceDataViewModel traceDataViewModel = ConvertSelectedRowTraceToUserDefinedTrace();

                if (SetProperty(ref _traceTitle, value) && traceDataViewModel != null)
                {
                    traceDataViewModel.Trace.Title = value;
                    ListOfUserDefinedTraces.ResetBindings();
                }
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Resets the editor, fetches the detectors and filters, fills ten fresh rows from the
        /// saved definitions, and then selects either the first saved row or a default detector and
        /// plot type. It must run before any editing, because most setters use
        /// ListOfUserDefinedTraces.
        /// </summary>
        public void LoadUserDefinedTraceSettings(RealTimeDisplaySettingsModel realTimeDisplaySettings)
        {   
            // reset 

            MassRangeToolTip = string.Format("The valid range is {0} to {1}", MinimumMassRange, MaximumMassRange);
            SecondMassRangeToolTip = string.Format("The valid range is {0} to {1}", MinimumMassRange, MaximumMassRange);

            // The selection is cleared first, so the assignments below do not write into a row
            // left over from an earlier load.
            SelectUserDefinedTrace(null);
            // Backing fields are set directly to avoid setter side effects, which also makes the
            // later SelectedChroPlotType assignment count as a change.
            _selectedChroPlotType = ChromTraceType.EndAllTraces;
            _selectedSecondChroPlotType = ChromTraceType.EndAllTraces;
            TraceTitle = ScanFilterString = string.Empty;            
            Filters = _realtimeDataProvider.GetAutoFilters();
            
            Detectors = _realtimeDataProvider.GetDetectorNames();
            // The channel list must be built before a detector is selected, because
            // SetFirstPlotTypeByDevice reads it.
            _traceCombinationDef.BuildChannelNumList(Detectors, _realtimeDataProvider);

            Range defaultMassRange = null;
            if (Detectors != null && Detectors.Length != 0)
            {
                Tuple<Device, string, int> selectedDetector = Detectors[0];
                // A default mass range exists only when the first detector is MS or PDA.
                if (IsMassSpecOrPdaDevice(selectedDetector.Item1))
                {
                    defaultMassRange = _realtimeDataProvider.GetRunHeaderMassRangeByDevice(selectedDetector.Item1, selectedDetector.Item3);
                }
            }            
            DefaultMassRange = defaultMassRange;
            // For example, Low 100 and High 1500 give "100.00-1500.00" in both range boxes. A
            // negative Low or a non-positive High gives null.
            SecondMassRange = MassRange = (defaultMassRange != (Range)null && defaultMassRange.Low >= 0.0 && defaultMassRange.High > 0.0) ?
                                            (defaultMassRange.Low.ToString(DefaultMassRangeFormat) + "-" + defaultMassRange.High.ToString(DefaultMassRangeFormat)) : null;
            
            // Assigned while no row is selected, so it changes only the editor value.
            SmoothingPoints = 7;

            var userDefinedTraces = realTimeDisplaySettings?.TraceData?.ChromatogramDefinitions;
            var traceCount = userDefinedTraces?.Count ?? 0;
            // Saved definition i is loaded into row i, so the number of saved definitions must not
            // exceed the ten rows.
            var listOfUserDefinedTraces = UserDefinedTracesInitializer();            

            var runSelected = true;
            if (userDefinedTraces != null && traceCount > 0)
            {
                for (var iTrace = 0; iTrace < traceCount; iTrace++)
                {
                    if (userDefinedTraces[iTrace] != null)
                    {
                        // Each row works on a clone, so edits leave the settings model untouched
                        // until save.
                        var traceClone = (ChromatogramDefinition)userDefinedTraces[iTrace].Clone();
                        listOfUserDefinedTraces[iTrace].LoadTrace(traceClone, DefaultMassRangeFormat, GetMassRangeString);                        
                    }
                }

                ListOfUserDefinedTraces = listOfUserDefinedTraces;

                // The first row is selected only if its device and detector number are still among
                // the current detectors. Otherwise the default path below runs.
                var firstChroDef = listOfUserDefinedTraces[0].Trace;                
                if (firstChroDef?.ComponentChroSettings != null &&
                    CheckIsDetectorInList(Detectors, firstChroDef.ComponentChroSettings.Instrument, firstChroDef.TraceDetectorNumber) != null
                    )
                {
                    SelectUserDefinedTrace(listOfUserDefinedTraces[0]);
                    // SelectedDetectorItem was set by the row-selection path that
                    // SelectUserDefinedTrace started.
                    IsChroPlotTypeEnabled = IsDetectorEnabled = (SelectedDetectorItem.Item1 != Device.None);
                    runSelected = false;
                }
            }

            if (runSelected)
            {
                // Without detectors, a placeholder with Device.None is used, and the detector and
                // plot type controls are disabled.
                SelectedDetectorItem = Detectors != null && Detectors.Length != 0 
                                        ? Detectors[0] : new Tuple<Device, string, int>(Device.None, string.Empty, 0);
                IsChroPlotTypeEnabled = IsDetectorEnabled = (SelectedDetectorItem.Item1 != Device.None);

                // Falls back to TIC when no plot type table has been assigned.
                SelectedChroPlotType = ChroPlotTypeSettings?[0].Item1 ?? ChromTraceType.TIC;
                
                // The list is assigned last on this path, so the setters above run with no
                // selected row.
                ListOfUserDefinedTraces = listOfUserDefinedTraces;
            }            
        }

        
        /// <summary>
        /// Rows are checked in grid order, and only selected rows are kept. The first one that
        /// fails validation is returned with its message, and nothing is written. A null result
        /// means every selected row passed and was saved.
        /// </summary>
        public Tuple<TraceDataViewModel, string> SaveUserDefinedTraceSettings(RealTimeDisplaySettingsModel realTimeDisplaySettings)
        {
            List<ChromatogramDefinition> chroDefinitions = new List<ChromatogramDefinition>();
            foreach (TraceDataViewModel traceData in _listOfUserDefinedTraces)
            {
                if (traceData.IsSelected)
                {
                    var errMsg = ValidateUserDefinedTrace(traceData.Trace);
                    if (!string.IsNullOrWhiteSpace(errMsg))
                    {
                        return new Tuple<TraceDataViewModel, string>(traceData, errMsg);
                    }

                    // The display text of the trace type is stored as the metric name before
                    // cloning.
                    traceData.Trace.MetricType = traceData.TraceTypeDisplay;
                    chroDefinitions.Add((ChromatogramDefinition)traceData.Trace.Clone());
                }
            }

            // The collection is replaced wholesale. Both the settings model and its TraceData must
            // be non-null.
            realTimeDisplaySettings.TraceData.ChromatogramDefinitions = new Collection<ChromatogramDefinition>(chroDefinitions);

            return null;
        }

        /// <summary>
        /// Passing null clears the selection. A row is wrapped in a one-element array and goes
        /// through the SelectedRowTrace setter.
        /// </summary>
        public void SelectUserDefinedTrace(TraceDataViewModel destRow)
        {            
            ActiveRowRecord = null;
            SelectedRowTrace = destRow == null ? null : new object[] { destRow };            
        }

        /// <summary>
        /// Returns the first detector whose type and number both match, or null for a null or empty
        /// list.
        /// </summary>
        private Tuple<Device, string, int> CheckIsDetectorInList(Tuple<Device,string,int>[] detectors, Device deviceType, int detectorNumber)
        {
            if (detectors != null && detectors.Length != 0)
            {
                foreach (var item in detectors)
                {
                    if (item.Item1 == deviceType && item.Item3 == detectorNumber)
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        private bool IsMassSpecOrPdaDevice(Device device)
        {
            return (device == Device.MS || device == Device.Pda);
        }

        /// <summary>
        /// The second settings are checked only when an operator combines two traces.
        /// </summary>
        private string ValidateUserDefinedTrace(ChromatogramDefinition chroDef)
        {
            var validateError = ValidateMassRangeIsRequired(GetChroSettings1(chroDef));

            if (string.IsNullOrWhiteSpace(validateError) && chroDef.ComponentChroSettings.TraceOperator != TraceOperator.None)
            {
                validateError = ValidateMassRangeIsRequired(GetChroSettings2(chroDef));                
            }

            return validateError;
        }

        /// <summary>
        /// TIC with any mass range, and MassRange with none, are the only failures. The message for
        /// a missing range quotes the bounds 0.00 and 5000.00. Every other trace type passes.
        /// </summary>
        private string ValidateMassRangeIsRequired(ChromatogramTraceSettings settings)
        {
            var trace = settings.Trace;

            if (trace == TraceType.TIC && settings.MassRangeCount > 0)
            {
                return ErrorStrings.DisplayOptionsTICEmptyError;
            }
            else if (trace == TraceType.MassRange && settings.MassRangeCount == 0)
            {
                return string.Format(ErrorStrings.DisplayOptionsEmptyRangeError, MinMassValue.ToString(DefaultMassRangeFormat), MaxMassValue.ToString(DefaultMassRangeFormat));
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Keeps the current plot type if the new table still contains it. Otherwise, outside row
        /// selection, it switches to the table's first entry. A null table or an EndAllTraces
        /// selection leaves everything as it is.
        /// </summary>
        private void UpdateChroPlotTypeSelection()
        {
            if (ChroPlotTypeSettings == null || SelectedChroPlotType == ChromTraceType.EndAllTraces)
            {
                return;
            }                        

            var chroPlotType = SelectedChroPlotType;
            foreach (var tuple in ChroPlotTypeSettings)
            {
                if (tuple.Item1 == chroPlotType)
                {
                    return;
                }
            }
            
            if (!_isInRowSelectionMode)
            {                
                SelectedChroPlotType = ChroPlotTypeSettings[0].Item1;
            }
        }

        /// <summary>
        /// A trace holds either exactly one range or none, and the fragment mass is always
        /// overwritten. For example, (null, 250.5) gives count 0, null ranges and FragmentMass
        /// 250.5.
        /// </summary>
        private void UpdateChroSettingsMassRange(ChromatogramTraceSettings chroSettings, Range massRange, double fragMass)
        {   
            if (massRange == null)
            {
                chroSettings.MassRangeCount = 0;
                chroSettings.MassRanges = null;
            }
            else
            {
                chroSettings.MassRangeCount = 1;
                chroSettings.MassRanges = new[] { massRange };
            }

            chroSettings.FragmentMass = fragMass;
        }

        /// <summary>
        /// Only the first range parsed from the text is used. Text that yields no ranges gives
        /// null.
        /// </summary>
        private Range GetRange(string massRange)
        {
            Range resultRange = null;

            DataRangeController<double> massRangesController = new DataRangeController<double>(massRange);
            DataRange<double>[] dataRanges = massRangesController.DataRanges();

            if (dataRanges != null && dataRanges.Length != 0)
            {
                resultRange = new Range(dataRanges[0].MinValue, dataRanges[0].MaxValue);
            }

            return resultRange;
        }

        /// <summary>
        /// The array order is the order in which the choices are listed.
        /// </summary>
        private Tuple<SmoothMethodType, string>[] GetSmoothMethods()
        {
            return new[]
            {
                new Tuple<SmoothMethodType, string>(SmoothMethodType.None, DisplayOptionsStrings.SmoothMethodNone),
                new Tuple<SmoothMethodType, string>(SmoothMethodType.Gaussian, DisplayOptionsStrings.SmoothMethodGaussian),
                new Tuple<SmoothMethodType, string>(SmoothMethodType.MovingMean, DisplayOptionsStrings.SmoothMethodMovingMean)
            };
        }
        
        /// <summary>
        /// RowNumber 0 to 9 matches the list index. Each row's reset and selection events are
        /// routed back to this view model.
        /// </summary>
        private BindingList<TraceDataViewModel> UserDefinedTracesInitializer()
        {
            var userDefinedTraces = new BindingList<TraceDataViewModel>();
            const int numberOfUserDefinedTraces = 10;
            for (int traceNum = 0; traceNum < numberOfUserDefinedTraces; traceNum++)
            {
                var trace = new TraceDataViewModel(traceNum);
                trace.ResetUserDefinedTrace += ResetUserDefinedTracesBinding;
                trace.SelectedNewUserDefinedTrace += TraceOnSelectedNewUserDefinedTrace;
                trace.SelectedUsedUserDefinedTrace += TraceOnSelectedUsedUserDefinedTrace;
                userDefinedTraces.Add(trace);
            }

            return userDefinedTraces;
        }

        /// <summary>
        /// A row asked for a reset, so the selection is cleared and the grid redrawn.
        /// </summary>
        private void ResetUserDefinedTracesBinding(object sender, EventArgs e)
        {
            SelectUserDefinedTrace(null);
            ListOfUserDefinedTraces.ResetBindings();
        }

        /// <summary>
        /// A row taken into use copies every current editor value into its definition: title,
        /// smoothing, device, plot type, operator, filter and mass ranges.
        /// </summary>
        private void TraceOnSelectedNewUserDefinedTrace(object sender, EventArgs eventArgs)
        {
            TraceDataViewModel traceDataViewModel = sender as TraceDataViewModel;
            if (traceDataViewModel != null)
            {
                ChromatogramDefinition chroDef = traceDataViewModel.Trace;
                PeakChromatogramSettings chroSettings = GetPeakChromatogramSettings(chroDef);
                ChromatogramTraceSettings chroSettings1 = GetChroSettings1(chroDef);

                Device detectorType = SelectedDetectorItem.Item1;                                
                int detectorNumber = SelectedDetectorItem.Item3;

                chroDef.DrawChromatogram = true;
                chroDef.Title = TraceTitle;
                // None removes the smoothing settings. Otherwise all three smoothing values are
                // copied from the editor.
                if (SelectedSmoothMethod == SmoothMethodType.None)
                {
                    chroDef.SmoothSettings = null;
                }
                else
                {
                    SmoothingSettings smoothingSettings = GetSmoothingSettings(chroDef);
                    smoothingSettings.SmoothMethod = (SmoothMethod)SelectedSmoothMethod;
                    smoothingSettings.SmoothingPoints = SmoothingPoints;
                    smoothingSettings.SmoothRepeat = SmoothingRepeat;
                }

                traceDataViewModel.SmoothingMethodDisplay = SelectedSmoothMethod == SmoothMethodType.None ? null : SelectedSmoothMethod.ToDisplayName();
                

                chroSettings.Instrument = detectorType;
                chroDef.TraceDetectorNumber = detectorNumber;

                // For a metric plot type the detector's own name is shown. Otherwise the name is
                // built from the instrument and detector number.
                traceDataViewModel.DeviceNameDisplay = (int)SelectedChroPlotType > MetricPlotTypeStart && (int)SelectedChroPlotType < MetricPlotTypeEnd ?
                    SelectedDetectorItem.Item2 : chroDef.ComponentChroSettings.Instrument.ToDisplayName(chroDef.TraceDetectorNumber, false);

                chroSettings1.Trace = (TraceType)SelectedChroPlotType;
                // An empty metric name is passed here, unlike the SelectedChroPlotType setter,
                // which may supply one.
                traceDataViewModel.TraceTypeDisplay = SelectedChroPlotType.ToDisplayString("");

                chroSettings.TraceOperator = SelectedChroTraceOperator;
                // The filter is stored only for MS devices.
                chroSettings.Filter = detectorType == Device.MS ? ScanFilterString : string.Empty;

                if (!IsMassSpecOrPdaDevice(detectorType))
                {
                    MassRange = null;
                    UpdateChroSettingsMassRange(chroSettings1, null, 0.0);

                    ChromatogramTraceSettings chroSettings2 = GetChroSettings2(chroDef);

                    if (SelectedChroTraceOperator == TraceOperator.None)
                    {
                        chroSettings2.Trace = TraceType.EndAllChromatogramTraces;
                    }
                    else
                    {
                        chroSettings2.Trace = (TraceType)SelectedSecondChroPlotType;
                    }
                    UpdateChroSettingsMassRange(chroSettings2, null, 0.0);

                    SecondMassRange = null;
                }
                else
                {                    
                    // The range text wins over the fragment mass. If neither applies, the first
                    // settings keep whatever ranges they already hold.
                    if (_useDoubleRangeInput)
                    {                        
                        UpdateChroSettingsMassRange(chroSettings1, _massRangeValues, 0.0);
                        traceDataViewModel.MassRangeDisplay = _massRange;
                    }
                    else if(SelectedChroPlotType == ChromTraceType.Fragment)
                    {
                        UpdateChroSettingsMassRange(chroSettings1, null, _singleMassRange);
                        traceDataViewModel.MassRangeDisplay = _singleMassRange.ToString(DefaultMassRangeFormat);
                    }

                    ChromatogramTraceSettings chroSettings2 = GetChroSettings2(chroDef);

                    if (SelectedChroTraceOperator == TraceOperator.None)
                    {
                        chroSettings2.Trace = TraceType.EndAllChromatogramTraces;
                        UpdateChroSettingsMassRange(chroSettings2, null, 0.0);
                        SecondMassRange = null;
                    }
                    else
                    {
                        chroSettings2.Trace = (TraceType)SelectedSecondChroPlotType;

                        // The second range is copied only when the plot type's range options allow
                        // a second box. Otherwise it is cleared in both the trace and the editor.
                        if (_useSecondMassRange)
                        {
                            UpdateChroSettingsMassRange(chroSettings2, _secondMassRangeValues, 0.0);
                        }
                        else
                        {
                            UpdateChroSettingsMassRange(chroSettings2, null, 0.0);
                            SecondMassRange = null;
                        }
                    }
                }

                // The field is set directly, bypassing the SelectedRowTrace setter, so the
                // load-from-row path does not run on this row.
                _selectedRowTrace = new object[] { sender };                
                ListOfUserDefinedTraces.ResetBindings();                
            }
        }

        /// <summary>
        /// The reverse of the new-row path: it loads the editor from a row's stored definition. The
        /// detector is set before the plot type and operator so that their option tables match the
        /// row's device. Called from SelectedRowTrace, it runs in row-selection mode, so setters
        /// skip their resets but still write the same values back.
        /// </summary>
        private void TraceOnSelectedUsedUserDefinedTrace(object sender, EventArgs eventArgs)
        {
            TraceDataViewModel traceDataViewModel = sender as TraceDataViewModel;
            if (traceDataViewModel != null)
            {
                ChromatogramDefinition chroDef = traceDataViewModel.Trace;
                PeakChromatogramSettings chroTrace = GetPeakChromatogramSettings(chroDef);       
                ChromatogramTraceSettings chroSettings1 = chroTrace.ChroSettings;

                // For metric plot types, the flag passed to ToDisplayName is true.
                traceDataViewModel.DeviceNameDisplay = chroTrace.Instrument.ToDisplayName(
                    chroDef.TraceDetectorNumber, (int)chroSettings1.Trace > MetricPlotTypeStart && (int)chroSettings1.Trace < MetricPlotTypeEnd
                );

                TraceTitle = chroDef.Title;
                
                if (chroDef.SmoothSettings == null)
                {
                    SelectedSmoothMethod = SmoothMethodType.None;
                }
                else
                {
                    SmoothingSettings smoothingSettings = GetSmoothingSettings(chroDef);                    
                    SelectedSmoothMethod = (SmoothMethodType)smoothingSettings.SmoothMethod;
                    // These assignments also write the same values back into the row.
                    SmoothingPoints = smoothingSettings.SmoothingPoints;
                    SmoothingRepeat = smoothingSettings.SmoothRepeat;
                }

                traceDataViewModel.SmoothingMethodDisplay = SelectedSmoothMethod == SmoothMethodType.None ? null : SelectedSmoothMethod.ToDisplayName();

                var selectedDevice = chroTrace.Instrument;
                var selectedDeviceNumber = traceDataViewModel.Trace.TraceDetectorNumber;
                // Null when the saved detector is no longer available. The current
                // detector is then kept, because the setter dereferences its value.
                var detectorItem = CheckIsDetectorInList(Detectors, selectedDevice, selectedDeviceNumber);
                if (detectorItem != null)
                {
                    SelectedDetectorItem = detectorItem;
                }

                ScanFilterString = (SelectedDetectorItem?.Item1 == Device.MS) ? chroTrace.Filter : string.Empty;

                // Both values are cast back from the stored types, and the operator is restored
                // after the plot type because the plot type setter can reset it.
                SelectedChroPlotType = (ChromTraceType)chroSettings1.Trace;
                SelectedChroTraceOperator = chroTrace.TraceOperator;                

                if (!IsMassSpecOrPdaDevice(selectedDevice))
                {
                    MassRange = null;
                    SingleMassRange = 0.0;
                    traceDataViewModel.MassRangeDisplay = null;

                    ChromatogramTraceSettings chroSettings2 = GetChroSettings2(chroDef);
                    if (SelectedChroTraceOperator != TraceOperator.None)
                    {
                        SelectedSecondChroPlotType = (ChromTraceType)chroSettings2.Trace;
                        SecondMassRange = GetMassRangeString(chroSettings2.MassRangeCount, chroSettings2.MassRanges);                        
                    }
                    else
                    {
                        SecondMassRange = null;
                    }
                }
                else
                {                    
                    if (_useDoubleRangeInput)
                    {
                        MassRange = GetMassRangeString(chroSettings1.MassRangeCount, chroSettings1.MassRanges);
                    }
                    else if (_useFirstMassRange)
                    {
                        // The single box shows the fragment mass only for the Fragment plot type.
                        // Any other type shows 0.00.
                        SingleMassRange = (SelectedChroPlotType == ChromTraceType.Fragment) ? chroSettings1.FragmentMass : 0.0;
                        traceDataViewModel.MassRangeDisplay = SingleMassRange.ToString(DefaultMassRangeFormat);
                    }
                    else
                    {
                        // Fields are set directly, so the row's stored ranges are not rewritten.
                        _singleMassRange = 0.0;
                        _massRange = string.Empty;
                        traceDataViewModel.MassRangeDisplay = string.Empty;
                    }

                    ChromatogramTraceSettings chroSettings2 = GetChroSettings2(chroDef);
                    
                    if (SelectedChroTraceOperator != TraceOperator.None)
                    {
                        SelectedSecondChroPlotType = (ChromTraceType)chroSettings2.Trace;
                        SecondMassRange = GetMassRangeString(chroSettings2.MassRangeCount, chroSettings2.MassRanges);
                    }
                    else
                    {
                        SecondMassRange = null;
                    }
                }

                ListOfUserDefinedTraces.ResetBindings();
            }
        }

        /// <summary>
        /// Each getter creates the missing settings object on the definition, so callers never
        /// receive null.
        /// </summary>
        private PeakChromatogramSettings GetPeakChromatogramSettings(ChromatogramDefinition chroDef)
        {
            return chroDef.ComponentChroSettings ?? (chroDef.ComponentChroSettings = new PeakChromatogramSettings());
        }

        private ChromatogramTraceSettings GetChroSettings1(ChromatogramDefinition chroDef)
        {
            PeakChromatogramSettings chroTrace = GetPeakChromatogramSettings(chroDef);
            return chroTrace.ChroSettings ?? (chroTrace.ChroSettings = new ChromatogramTraceSettings());
        }

        private ChromatogramTraceSettings GetChroSettings2(ChromatogramDefinition chroDef)
        {
            PeakChromatogramSettings chroTrace = GetPeakChromatogramSettings(chroDef);
            return chroTrace.ChroSettings2 ?? (chroTrace.ChroSettings2 = new ChromatogramTraceSettings());
        }

        /// <summary>
        /// New settings start with zero points, which the SelectedSmoothMethod setter reads as
        /// "just created, fill from editor".
        /// </summary>
        private SmoothingSettings GetSmoothingSettings(ChromatogramDefinition chroDef)
        {
            SmoothingSettings smoothingSettings = chroDef.SmoothSettings;
            return smoothingSettings ??
                   (chroDef.SmoothSettings =
                       new SmoothingSettings {SmoothingPoints = 0});
        }

        /// <summary>
        /// Picks the plot type table for the device. A device not listed here, such as Device.None,
        /// keeps the previous table.
        /// </summary>
        private void SetFirstPlotTypeByDevice(Tuple<Device, string, int> selectedDetector)
        {
            switch (selectedDetector.Item1)
            {
                case Device.MS:
                    ChroPlotTypeSettings = _traceCombinationDef.MassSpecPlotTypeSettings;
                    break;
                case Device.MSAnalog:
                case Device.Analog:
                case Device.UV:
                    ChroPlotTypeSettings = _traceCombinationDef.CalculateNumChannelsToUseInFirstPlotType(selectedDetector);
                    break;
                case Device.Pda:
                    ChroPlotTypeSettings = _traceCombinationDef.PdaPlotTypeSettings;
                    break;
                case Device.Other:
                    ChroPlotTypeSettings = _traceCombinationDef.GenerateMetricsPlotTypes(selectedDetector, _realtimeDataProvider);
                    break;
            }
        }

        /// <summary>
        /// Finds the table entry for the plot type and loads its operators, second plot types and
        /// range box options. If no entry matches, nothing changes. For example, an entry offering
        /// only None disables the operator control.
        /// </summary>
        private void SetTraceOperatorByPlotType(ChromTraceType traceType)
        {
            foreach (var colData in ChroPlotTypeSettings)
            {
                if (colData.Item1 == traceType)
                {
                    ChroTraceOperator = colData.Item3.Operators;
                    IsChroTraceOperatorEnabled = ChroTraceOperator.Length > 1;

                    var selectedDetector = SelectedDetectorItem.Item1;
                    if (IsMassSpecOrPdaDevice(selectedDetector))
                    {
                        // MS and PDA take their second plot types from the table entry. Other
                        // devices take them from the channel list, which depends on how many plot
                        // types the table has.
                        ChroSecondPlotType = colData.Item4.TraceTypes;
                    }
                    else
                    {
                        var totalNumOfChannelPlotTypes = ChroPlotTypeSettings?.Length ?? 0;
                        ChroSecondPlotType = _traceCombinationDef.GetChannelListForSecondPlotType(selectedDetector, totalNumOfChannelPlotTypes, SelectedChroPlotType);
                    }

                    var rangeOption = colData.Item5;
                    _useFirstMassRange = rangeOption.UseFirstRangeBox;
                    _useSecondMassRange = rangeOption.UseSecondRangeBox;

                    // The single-mass box appears only for MS when the first box is not a range.
                    // The range box appears when the first box is a range and in use.
                    IsSingleMassRangeVisible = (!rangeOption.UseDoubleForFirstRangeBox && selectedDetector == Device.MS);
                    IsDoubleMassRangeVisible = (rangeOption.UseDoubleForFirstRangeBox && _useFirstMassRange);
                    break;
                }
            }
        }

        /// <summary>
        /// Empty or whitespace text is accepted. Otherwise the text is valid when the raw file
        /// filter parser returns a filter for it.
        /// </summary>
        private bool ScanFilterValidator(string scanFilter)
        {
            if (string.IsNullOrWhiteSpace(ScanFilterString))
            {
                return true;
            }

            var scanfilterParser = BrimerelFisher.CommonCore.RawFileReader.FilterParserFactory.CreateFilterParser();
            var scanFilterResult = scanfilterParser.GetFilterFromString(scanFilter);
            return scanFilterResult != null;
        }

        /// <summary>
        /// Returns null for a null or empty selection or a null first element. Any other object is
        /// cast directly to TraceDataViewModel.
        /// </summary>
        private TraceDataViewModel ConvertSelectedRowTraceToUserDefinedTrace()
        {
            if (_selectedRowTrace == null || _selectedRowTrace.Length == 0 || _selectedRowTrace[0] == null)
            {
                return null;
            }
            else
            {
                return (TraceDataViewModel)_selectedRowTrace?[0];
            }
        }

        private void DownCommandExecute(string obj)
        {
            var traceDataViewModel = ConvertSelectedRowTraceToUserDefinedTrace();
            // Rows 0 to 8 can move down, and the last row, 9, stays put.
            if (traceDataViewModel != null && traceDataViewModel.RowNumber < 9)
            {
                int curRowNum = traceDataViewModel.RowNumber;
                int destRowNum = curRowNum + 1;
                SwapRows(curRowNum, destRowNum);
            }
        }

        private void UpCommandExecute(string obj)
        {
            TraceDataViewModel traceDataViewModel = ConvertSelectedRowTraceToUserDefinedTrace();
            // Row 0 cannot move up.
            if (traceDataViewModel != null && traceDataViewModel.RowNumber > 0)
            {
                int curRowNum = traceDataViewModel.RowNumber;
                int destRowNum = curRowNum - 1;
                SwapRows(curRowNum, destRowNum);
            }
        }

        /// <summary>
        /// Swaps the contents of two rows (trace, new flag and display strings) rather than the row
        /// objects, so RowNumber and event wiring stay with each position. The destination becomes
        /// selected. The source stays selected only if what it received was not a new row. The
        /// selection then follows the moved trace.
        /// </summary>
        private void SwapRows(int curRowNum, int destRowNum)
        {
            var srcTrace = _listOfUserDefinedTraces[curRowNum];
            var destTrace = _listOfUserDefinedTraces[destRowNum];
            string tmpMassRange = destTrace.MassRangeDisplay;
            string tmpDeviceName = destTrace.DeviceNameDisplay;
            string tmpSmoothing = destTrace.SmoothingMethodDisplay;
            string tmpTraceType = destTrace.TraceTypeDisplay;
            ChromatogramDefinition tmpChromatogramData = destTrace.Trace;
            bool tmpIsNewState = destTrace.IsNew;

            destTrace.Trace = srcTrace.Trace;
            destTrace.IsNew = srcTrace.IsNew;
            destTrace.MassRangeDisplay = srcTrace.MassRangeDisplay;
            destTrace.DeviceNameDisplay = srcTrace.DeviceNameDisplay;
            destTrace.SmoothingMethodDisplay = srcTrace.SmoothingMethodDisplay;
            destTrace.TraceTypeDisplay = srcTrace.TraceTypeDisplay;
            destTrace.IsSelected = true;

            srcTrace.Trace = tmpChromatogramData;
            srcTrace.IsNew = tmpIsNewState;
            srcTrace.MassRangeDisplay = tmpMassRange;
            srcTrace.DeviceNameDisplay = tmpDeviceName;
            srcTrace.SmoothingMethodDisplay = tmpSmoothing;
            srcTrace.TraceTypeDisplay = tmpTraceType;
            srcTrace.IsSelected = (!tmpIsNewState);
            ListOfUserDefinedTraces.ResetBindings();
            SelectUserDefinedTrace(destTrace);
        }

        #endregion


        /// <summary>
        /// Rebuilt on each load from MinimumMassRange and MaximumMassRange.
        /// </summary>
        public string MassRangeToolTip
        {
            get
            {
                return _massRangeToolTip;
            }

            set
            {
                SetProperty(ref _massRangeToolTip, value);
            }
        }

        public string SecondMassRangeToolTip
        {
            get
            {
                return _secondMassRangeToolTip;
            }

            set
            {
                SetProperty(ref _secondMassRangeToolTip, value);
            }
        }

        #region helper
        /// <summary>
        /// Formats only the first range. For example, 100 and 200 give "100.00-200.00", and equal
        /// ends give "100.00". A missing range, a negative low or a non-positive high gives an empty
        /// string.
        /// </summary>
        private string GetMassRangeString(int numOfMassRanges, Range[] ranges)
        {
            // A count above zero with a null array, or a zero count, both give an empty string.
            if (numOfMassRanges > 0 && ranges != null)
            {
                Range range = ranges[0];
                if (range.Low >= 0.0 && range.High > 0.0)
                {
                    // No positive difference is smaller than double.Epsilon, so only exactly equal
                    // ends are shown as a single mass.
                    if (Math.Abs(range.Low - range.High) < double.Epsilon)
                    {
                        return range.Low.ToString(DefaultMassRangeFormat) ?? "";
                    }

                    return range.Low.ToString(DefaultMassRangeFormat) + "-" + range.High.ToString(DefaultMassRangeFormat);
                }
            }

            return string.Empty;
        }
        #endregion
    }
}
