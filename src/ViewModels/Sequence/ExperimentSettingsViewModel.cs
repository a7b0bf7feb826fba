/*
 * Edits the run settings for a sequence in a modal dialog: the rows to run, the startup and
 * shutdown instrument methods, the pre- and post-acquisition programs, the processing options and
 * which instruments are in use. MaxRowNumber and IsNoneBracketType are set from outside.
 * InitializeDefaults must be awaited to load stored settings through the provider and build the
 * instrument view models before ForceChangeInstruments or the instrument parts of
 * ExperimentSettingsModel can be used. OK and submit validate the row range, write a freshly built
 * ExperimentSettingsModel through the provider and raise CloseWindowRequested with true; Cancel
 * raises it with false and writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.Framework.UI.Helps;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
    /// <summary>
    /// MEF exports this view model with a NonShared policy, so each import or factory request gets
    /// its own instance and its own copy of the dialog state.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class ExperimentSettingsViewModel : ViewModelBase, IWindowViewModel
    {
        #region Fields

        private readonly IModalDialogService _dialogService;
        private readonly IExperimentSettingsProvider _experimentSettingsProvider;
        private readonly IFileSystemDialogService _fileDialogService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IShowHelpService _showHelp;
        private readonly IViewModelFactory _viewModelFactory;
        private SystemOption _systemPowerScheme;
        /// <summary>
        /// Every instrument the change-instruments dialog can offer, whether or not it is in use;
        /// this is the list sent to that dialog and written into InstrumentInUseModels.
        /// </summary>
        private ObservableCollection<InstrumentInUseViewModel> _availableInstrumentSettingsViewModels;
        /// <summary>
        /// Device details from the provider, matched by Description against instrument names to
        /// fill ConfiguredDeviceList and to detect an autosampler; it stays null until
        /// InitializeActiveDevices runs.
        /// </summary>
        private IList<Brimerel.Xcalibur.Common.Models.DeviceSystem.Models.DeviceDetailStatus> _configuredDeviceInfos;
        /// <summary>
        /// Only the instruments marked in use, re-indexed from zero; it is the bound list and the
        /// source for the device-list lookups.
        /// </summary>
        private ObservableCollection<InstrumentInUseViewModel> _currentInstrumentSettingsViewModels;
        private int _endRowNumber;
        private bool _isNoneBracketType;
        private bool _isQuanSummaryEnabled;
        private bool _isReportsEnabled;
        /// <summary>
        /// Set from the loaded instrument settings and read only by ForceChangeInstruments,
        /// together with _usedDevicesFailed.
        /// </summary>
        private bool _newDevicesAvailable;
        private string _postAcquisitionProgram;
        private bool _postAcquisitionSynchronous;
        private string _preAcquisitionProgram;
        private bool _preAcquisitionSynchronous;
        private bool _priority;
        private bool _procActCreateQuanSummaryChecked;
        private bool _procActProgramsChecked;
        private bool _procActReportsChecked;
        private bool _procActUseQualChecked;
        private bool _procActUseQuanChecked;
        private InstrumentInUseViewModel _selectedStartInstrument;
        private string _shutdownInstrumentMethod;
        private int _startRowNumber;
        private string _startupInstrumentMethod;
        private bool _startWhenReady;
        private bool _usedDevicesFailed;
        private string _userName;
        private bool _isShowAutoMsSubmissionButton;

        #endregion

        #region Constructors

        /// <summary>
        /// Stores the services, wires each command to its handler and reads the user name once; the
        /// other dialog state stays at defaults until InitializeDefaults runs.
        /// </summary>
        [ImportingConstructor]
        public ExperimentSettingsViewModel(IViewModelFactory viewModelFactory, IAuditTrailManager auditTrailManager,
            IFileSystemDialogService fileSystemDialogService, IMessageBoxService messageBoxService,
            IModalDialogService modalDialogService, IUserNameProvider userNameProvider,
            IExperimentSettingsProvider experimentSettingsProvider, IShowHelpService showHelp)
        {
            _viewModelFactory = viewModelFactory;
            _fileDialogService = fileSystemDialogService;
            _messageBoxService = messageBoxService;
            _dialogService = modalDialogService;
            _experimentSettingsProvider = experimentSettingsProvider;
            _showHelp = showHelp;

            ChangeInstrumentsCommand = new RelayCommand(ChangeInstrumentsCommandExecute);
            OkCommand = new RelayCommand(OkCommandExecute);
            // Cancel only raises the close request with false; it performs no validation and makes
            // no provider write.
            CancelCommand = new RelayCommand(() => RaiseCloseDialogRequested(false));
            HelpCommand = new RelayCommand(HelpCommandExecute);
            BrowseStartupInstrumentMethodCommand = new RelayCommand(BrowseStartupInstrumentMethodCommandExecute);
            BrowseShutdownInstrumentMethodCommand = new RelayCommand(BrowseShutdownInstrumentMethodCommandExecute);
            BrowsePreAcquisitionProgramCommand = new RelayCommand(BrowsePreAcquisitionProgramCommandExecute);
            BrowsePostAcquisitionProgramCommand = new RelayCommand(BrowsePostAcquisitionProgramCommandExecute);
            SubmitStandardWorkflowCommand = new RelayCommand(SubmitStandardWorkflowCommandExecute);

            bool isVisibilityAllowed;
            // The button shows only when this app setting parses as a boolean true, for example
            // "true" or "True"; a missing, blank or unparsable value such as "yes" leaves it
            // hidden.
            var isVisibilityValue = ConfigurationManager.AppSettings["ShowAcquireXSubmissionButton"];
            IsShowAutoMsSubmissionButton = !string.IsNullOrWhiteSpace(isVisibilityValue) &&
                                           bool.TryParse(isVisibilityValue, out isVisibilityAllowed) && isVisibilityAllowed;

            // Read once here, then copied into every model built by the ExperimentSettingsModel
            // getter.
            UserName = userNameProvider.GetUserName();
        }

        #endregion

        #region IWindowViewModel Members

        public event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;

        #endregion

        #region Properties

        public ICommand BrowsePostAcquisitionProgramCommand { get; set; }
        public ICommand BrowsePreAcquisitionProgramCommand { get; set; }
        public ICommand BrowseShutdownInstrumentMethodCommand { get; set; }
        public ICommand BrowseStartupInstrumentMethodCommand { get; set; }
        public ICommand CancelCommand { get; }
        public ICommand ChangeInstrumentsCommand { get; }
        public ICommand SubmitStandardWorkflowCommand { get; set; }

        public bool IsAcquireXSubmission { get; private set; }

        public bool CreateQuanSummaryChecked
        {
            get => _procActCreateQuanSummaryChecked;
            set => SetProperty(ref _procActCreateQuanSummaryChecked, value);
        }

        public ObservableCollection<InstrumentInUseViewModel> CurrentInstrumentSettingsViewModels
        {
            get => _currentInstrumentSettingsViewModels;
            set => SetProperty(ref _currentInstrumentSettingsViewModels, value);
        }

        public int EndRowNumber
        {
            get => _endRowNumber;
            set => SetProperty(ref _endRowNumber, value);
        }

        /// <summary>
        /// Each read builds a new model from the current property values; nothing is cached, so
        /// later edits show up on the next read.
        /// </summary>
        public ExperimentSettingsModel ExperimentSettingsModel
        {
            get
            {
                var settings = new ExperimentSettingsModel
                {
                    StartRowNumber = StartRowNumber,
                    EndRowNumber = EndRowNumber,
                    StartWhenReady = StartWhenReady,
                    Priority = Priority,
                    UserName = UserName,
                    SystemPowerScheme = (int) SystemPowerScheme,
                    AutoProcess = AutoProcess,
                    GenerateReports = GenerateReports,
                    CreateSummary = CreateQuanSummaryChecked
                };

                // The summary flag needs both the checkbox and the enabled state: with UseQuan
                // true and IsNoneBracketType true, IsQuanSummaryEnabled is false, so this is false
                // even when CreateQuanSummaryChecked is true, while CreateSummary above still
                // carries the raw checkbox.
                settings.UseQuantitativeSummaryProcess = IsQuanSummaryEnabled && CreateQuanSummaryChecked;
                settings.ReportsChecked = ReportsChecked;
                settings.StartupInstrumentMethod = StartupInstrumentMethod;
                settings.ShutdownInstrumentMethod = ShutdownInstrumentMethod;
                settings.PreAcquisitionProgram = PreAcquisitionProgram;
                settings.PreAcquisitionSynchronous = PreAcquisitionSynchronous;
                settings.PostAcquisitionProgram = PostAcquisitionProgram;
                settings.PostAcquisitionSynchronous = PostAcquisitionSynchronous;
                settings.UseQualitativeProcess = UseQual;
                settings.UseQuantitativeProcess = UseQuan;
                settings.UsePrograms = ProgramsChecked;
                // With no start instrument chosen, the name becomes an empty string and the index
                // below becomes -1.
                settings.SelectedStartInstrumentName = SelectedStartInstrument?.Name ?? string.Empty;
                settings.NamedInstConfgSelectedIndex = SelectedStartInstrument?.Index ?? -1;
                // The null-conditional keeps this from throwing before the instrument lists exist;
                // in that case the list is null.
                settings.InstrumentInUseModels = _availableInstrumentSettingsViewModels
                    ?.Select(instrument => new InstrumentInUseModel { InUse = instrument.InUse, Name = instrument.Name, Selected = instrument.Selected })
                    .ToList();
                // The dictionary is always created, so callers get an empty one even when the
                // method returns early below.
                settings.ConfiguredDeviceList = new Dictionary<string, string>();

                // Before InitializeDefaults the in-use list is null, so the model is returned
                // without device entries and with IsAutosamplerInUse left at its default.
                if (_currentInstrumentSettingsViewModels == null)
                {
                    return settings;
                }

                foreach (var instrument in _currentInstrumentSettingsViewModels)
                {
                    // An instrument is linked to a configured device when the device Description
                    // equals the instrument name exactly; the first match is used, and an
                    // instrument with no match is skipped.
                    var configuredDevice = _configuredDeviceInfos
                        .FirstOrDefault(x => x.Description.Equals(instrument.Name));

                    if (configuredDevice != null)
                    {
                        // Each entry maps the device description, which is also the instrument
                        // name, to the device Name.
                        settings.ConfiguredDeviceList.Add(configuredDevice.Description, configuredDevice.Name);
                    }
                }

                // True when at least one in-use instrument matches a configured device flagged as
                // an autosampler.
                settings.IsAutosamplerInUse = _currentInstrumentSettingsViewModels
                    .Any(instrument => _configuredDeviceInfos.Any(x => x.Description.Equals(instrument.Name) && x.IsAutosampler));

                return settings;
            }
        }

        public ICommand HelpCommand { get; }

        public bool IsCloseAllowed => true;

        /// <summary>
        /// Write-only; a changed value recomputes whether the quantitative summary option is
        /// available.
        /// </summary>
        public bool IsNoneBracketType
        {
            set
            {
                if (SetProperty(ref _isNoneBracketType, value))
                    SetQuanSummaryEnabled();
            }
        }

        public bool IsQuanSummaryEnabled
        {
            get => _isQuanSummaryEnabled;
            set => SetProperty(ref _isQuanSummaryEnabled, value);
        }

        public bool IsReportsEnabled
        {
            get => _isReportsEnabled;
            set => SetProperty(ref _isReportsEnabled, value);
        }

        /// <summary>
        /// Set from outside and read only by Validate as the upper bound for both row numbers.
        /// </summary>
        public int MaxRowNumber { private get; set; }

        public ICommand OkCommand { get; }

        public string PostAcquisitionProgram
        {
            get => _postAcquisitionProgram;
            set => SetProperty(ref _postAcquisitionProgram, value);
        }

        public bool PostAcquisitionSynchronous
        {
            get => _postAcquisitionSynchronous;
            set => SetProperty(ref _postAcquisitionSynchronous, value);
        }

        public string PreAcquisitionProgram
        {
            get => _preAcquisitionProgram;
            set => SetProperty(ref _preAcquisitionProgram, value);
        }

        public bool PreAcquisitionSynchronous
        {
            get => _preAcquisitionSynchronous;
            set => SetProperty(ref _preAcquisitionSynchronous, value);
        }

        public bool Priority
        {
            get => _priority;
            set => SetProperty(ref _priority, value);
        }

        public bool ProgramsChecked
        {
            get => _procActProgramsChecked;
            set => SetProperty(ref _procActProgramsChecked, value);
        }

        public bool ReportsChecked
        {
            get => _procActReportsChecked;
            set => SetProperty(ref _procActReportsChecked, value);
        }

        public InstrumentInUseViewModel SelectedStartInstrument
        {
            get => _selectedStartInstrument;
            private set => SetProperty(ref _selectedStartInstrument, value);
        }

        public string ShutdownInstrumentMethod
        {
            get => _shutdownInstrumentMethod;
            set => SetProperty(ref _shutdownInstrumentMethod, value);
        }

        public int StartRowNumber
        {
            get => _startRowNumber;
            set => SetProperty(ref _startRowNumber, value);
        }

        public string StartupInstrumentMethod
        {
            get => _startupInstrumentMethod;
            set => SetProperty(ref _startupInstrumentMethod, value);
        }

        public bool StartWhenReady
        {
            get => _startWhenReady;
            set => SetProperty(ref _startWhenReady, value);
        }

        public SystemOption SystemPowerScheme
        {
            get => _systemPowerScheme;
            set => SetProperty(ref _systemPowerScheme, value);
        }

        public string Title => DialogStrings.ExperimentSettingsDialogTitle;

        /// <summary>
        /// Reports are enabled while either qualitative or quantitative processing is checked; each
        /// setter recomputes this only when its value actually changes.
        /// </summary>
        public bool UseQual
        {
            get => _procActUseQualChecked;
            set
            {
                if (SetProperty(ref _procActUseQualChecked, value))
                    IsReportsEnabled = _procActUseQuanChecked || _procActUseQualChecked;
            }
        }

        /// <summary>
        /// Unlike UseQual, a change here also recomputes IsQuanSummaryEnabled, because the summary
        /// depends on quantitative processing.
        /// </summary>
        public bool UseQuan
        {
            get => _procActUseQuanChecked;
            set
            {
                if (SetProperty(ref _procActUseQuanChecked, value))
                {
                    IsReportsEnabled = _procActUseQuanChecked || _procActUseQualChecked;
                    SetQuanSummaryEnabled();
                }
            }
        }

        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        public bool IsShowAutoMsSubmissionButton
        {
            get => _isShowAutoMsSubmissionButton;
            set => SetProperty(ref _isShowAutoMsSubmissionButton, value);
        }

        /// <summary>
        /// Auto-processing is on if any one of the qualitative, quantitative or programs options is
        /// checked.
        /// </summary>
        private bool AutoProcess => _procActUseQualChecked || _procActUseQuanChecked || _procActProgramsChecked;

        /// <summary>
        /// Reports are generated only when they are both enabled and checked; for example,
        /// ReportsChecked true with neither UseQual nor UseQuan gives false.
        /// </summary>
        private bool GenerateReports => _isReportsEnabled && _procActReportsChecked;

        #endregion

        #region Methods

        /// <summary>
        /// Returns false only when no configured devices exist, after warning the user; otherwise
        /// returns true, optionally after opening the change-instruments dialog. It reads the
        /// device list built by InitializeDefaults, so it must run after that.
        /// </summary>
        public bool ForceChangeInstruments()
        {
            if (_configuredDeviceInfos.Count <= 0)
            {
                _messageBoxService.Show(ErrorStrings.RunSequenceNoUsableDevices,
                    AppStrings.ApplicationTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);

                return false;
            }

            // At most one warning is shown: if new devices are available, that message wins over
            // the failed-devices message.
            if (_newDevicesAvailable)
            {
                if (_messageBoxService.Show(ErrorStrings.RunSequenceNewDevicesError,
                        AppStrings.ApplicationTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation) == MessageBoxResult.OK)
                {
                    // The change-instruments dialog opens only when the message box returns OK;
                    // the method returns true either way.
                    ChangeInstrumentsCommandExecute();
                }

                return true;
            }

            if (_usedDevicesFailed)
            {
                if (_messageBoxService.Show(ErrorStrings.RunSequenceMissDevicesError,
                        AppStrings.ApplicationTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation) == MessageBoxResult.OK)
                {
                    ChangeInstrumentsCommandExecute();
                }

                return true;
            }

            return true;
        }

        #endregion

        #region Command Handling

        /// <summary>
        /// The four browse handlers differ only in their dialog options and target property.
        /// </summary>
        private void BrowsePostAcquisitionProgramCommandExecute()
        {
            var openFileOptions = new FileOpenDialogOptions
            {
                InitialDirectory = @"C:\Xcalibur\system\programs",
                DefaultExtension = "*.exe",
                Filter = "File to execute (*.exe,*.bat)|*.exe;*.bat",
                Title = "Select post acquisition program"
            };

            var files = _fileDialogService.ShowFileOpenDialog(null, openFileOptions);
            // If the dialog returns no file, FirstOrDefault yields null and the stored program
            // path is cleared.
            PostAcquisitionProgram = files.FirstOrDefault();
        }

        private void BrowsePreAcquisitionProgramCommandExecute()
        {
            var openFileOptions = new FileOpenDialogOptions
            {
                InitialDirectory = @"C:\Xcalibur\system\programs",
                DefaultExtension = "*.exe",
                Filter = "File to execute (*.exe,*.bat)|*.exe;*.bat",
                Title = "Select pre acquisition program"
            };

            var files = _fileDialogService.ShowFileOpenDialog(null, openFileOptions);
            PreAcquisitionProgram = files.FirstOrDefault();
        }

        private void BrowseShutdownInstrumentMethodCommandExecute()
        {
            var openFileOptions = new FileOpenDialogOptions
            {
                InitialDirectory = @"C:\Xcalibur\examples\methods",
                DefaultExtension = "*.meth",
                Filter = "Instrument method file (.meth)|*.meth",
                Title = "Select shut down instrument method"
            };

            var files = _fileDialogService.ShowFileOpenDialog(null, openFileOptions);
            // As with the program paths, an empty result sets the method path to null.
            ShutdownInstrumentMethod = files.FirstOrDefault();
        }

        private void BrowseStartupInstrumentMethodCommandExecute()
        {
            var openFileOptions = new FileOpenDialogOptions
            {
                InitialDirectory = @"C:\Xcalibur\examples\methods",
                DefaultExtension = "*.meth",
                Filter = "Instrument method file (.meth)|*.meth",
                Title = "Select start up instrument method"
            };

            var files = _fileDialogService.ShowFileOpenDialog(null, openFileOptions);
            StartupInstrumentMethod = files.FirstOrDefault();
        }

        /// <summary>
        /// The dialog is given what Clone returns for the available list. The local lists are
        /// rebuilt only when the dialog result is true; false or no result leaves them as they
        /// were.
        /// </summary>
        private void ChangeInstrumentsCommandExecute()
        {
            var viewModel = _viewModelFactory.GetOrCreateViewModel<ChangeInstrumentsViewModel>();
            viewModel.InstrumentInUseViewModels = viewModel.Clone(_availableInstrumentSettingsViewModels);

            var result = _dialogService.ShowModalDialog(viewModel, new WindowOptions
            {
                IsUserSizable = true,
                IsUserClosable = true,
                IsConstrainedToContentMinMax = true
            });
            if (result == true)
            {
                SaveToCurrentInstrumentSettings(viewModel);
            }
        }

        private void HelpCommandExecute()
        {
            _showHelp.ShowHelpByTopic(ApplicationHelpTopics.HelpContext_RunSequence);
        }

        /// <summary>
        /// Replaces both instrument collections with new view models built from the loaded models
        /// and stores the device flags for ForceChangeInstruments.
        /// </summary>
        private void InitializeActiveDevices(ExperimentSettingsModel experimentSettings)
        {
            var instrumentSettings = experimentSettings.ExperimentInstrumentSettingsModel;
            _newDevicesAvailable = instrumentSettings.NewDevicesAvailable;
            _usedDevicesFailed = instrumentSettings.UsedDevicesFailed;
            _configuredDeviceInfos = instrumentSettings.ConfiguredDeviceInfos;

            // These assignments go to the fields rather than the properties, so no change
            // notification for CurrentInstrumentSettingsViewModels is raised here.
            _currentInstrumentSettingsViewModels = new ObservableCollection<InstrumentInUseViewModel>();
            foreach (var model in instrumentSettings.CurrentInstrumentSettingsModels)
            {
                _currentInstrumentSettingsViewModels.Add(new InstrumentInUseViewModel(model.Name,
                    model.InUse,
                    model.Selected,
                    model.Index));
            }

            _availableInstrumentSettingsViewModels = new ObservableCollection<InstrumentInUseViewModel>();
            foreach (var model in instrumentSettings.AvailableInstrumentSettingsModels)
            {
                _availableInstrumentSettingsViewModels.Add(new InstrumentInUseViewModel(model.Name,
                    model.InUse,
                    model.Selected,
                    model.Index));
            }

            // When the loaded settings name no start instrument, any earlier
            // SelectedStartInstrument is kept.
            var selectedStartInstrument = instrumentSettings.SelectedStartInstrument;
            if (selectedStartInstrument != null)
            {
                SelectedStartInstrument = new InstrumentInUseViewModel(selectedStartInstrument.Name,
                    selectedStartInstrument.InUse,
                    selectedStartInstrument.Selected,
                    selectedStartInstrument.Index);
            }
        }

        /// <summary>
        /// Copies the stored settings into the bound properties and then builds the instrument
        /// lists. Row numbers and the user name are not taken from the loaded settings.
        /// </summary>
        public async Task InitializeDefaults()
        {
            var experimentSettings = await _experimentSettingsProvider.Load(true);

            StartWhenReady = experimentSettings.StartWhenReady;
            StartupInstrumentMethod = experimentSettings.StartupInstrumentMethod;
            ShutdownInstrumentMethod = experimentSettings.ShutdownInstrumentMethod;
            PreAcquisitionProgram = experimentSettings.PreAcquisitionProgram;
            PostAcquisitionProgram = experimentSettings.PostAcquisitionProgram;
            PreAcquisitionSynchronous = experimentSettings.PreAcquisitionSynchronous;
            PostAcquisitionSynchronous = experimentSettings.PostAcquisitionSynchronous;
            // The stored value is an integer and is cast to the enum; the getter casts it back
            // when the model is built.
            SystemPowerScheme = (SystemOption)experimentSettings.SystemPowerScheme;

            Priority = experimentSettings.Priority;
            // Each of these setters recomputes IsReportsEnabled, and UseQuan also recomputes
            // IsQuanSummaryEnabled using whatever IsNoneBracketType holds at that moment; a later
            // change to the bracket type recomputes it again.
            UseQuan = experimentSettings.UseQuantitativeProcess;
            UseQual = experimentSettings.UseQualitativeProcess;
            ReportsChecked = experimentSettings.ReportsChecked;
            ProgramsChecked = experimentSettings.UsePrograms;
            CreateQuanSummaryChecked = experimentSettings.CreateSummary;

            InitializeActiveDevices(experimentSettings);
        }

        /// <summary>
        /// When validation fails, the error box has already been shown, the dialog stays open and
        /// nothing is written.
        /// </summary>
        private void OkCommandExecute()
        {
            if (Validate())
            {
                _experimentSettingsProvider.Write(ExperimentSettingsModel, true);
                RaiseCloseDialogRequested(true);
            }
        }

        private void SubmitStandardWorkflowCommandExecute()
        {
            if (Validate())
            {
                // Apart from clearing this flag, submission follows the same validate, write and
                // close path as OK.
                IsAcquireXSubmission = false;

                _experimentSettingsProvider.Write(ExperimentSettingsModel, true);
                RaiseCloseDialogRequested(true);
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// True reports that the dialog was accepted after a write; false reports a cancel.
        /// </summary>
        private void RaiseCloseDialogRequested(bool dialogResult)
        {
            CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(dialogResult));
        }

        /// Given the full list of instruments and a change-instruments viewmodel,
        /// write the current instruments that are in Use to this list.
        /// @param ChangeInstrumentsViewModel
        private void SaveToCurrentInstrumentSettings(ChangeInstrumentsViewModel changeInstrumentsViewModel)
        {
            // Both collections are cleared in place and refilled, so bindings that hold these
            // instances see the new contents.
            _availableInstrumentSettingsViewModels.Clear();
            _currentInstrumentSettingsViewModels.Clear();

            // index numbers every instrument while inUseIndex numbers only in-use ones: with A in
            // use, B not and C in use, the available indexes are A=0, B=1 and C=2, and the current
            // indexes are A=0 and C=1.
            int index = 0, inUseIndex = 0;
            foreach (var viewModel in changeInstrumentsViewModel.InstrumentInUseViewModels)
            {
                _availableInstrumentSettingsViewModels.Add(new InstrumentInUseViewModel(viewModel.Name,
                    viewModel.InUse,
                    viewModel.Selected,
                    index++));

                if (viewModel.InUse)
                {
                    _currentInstrumentSettingsViewModels.Add(new InstrumentInUseViewModel(viewModel.Name,
                        viewModel.InUse,
                        viewModel.Selected,
                        inUseIndex++));
                }
            }

            CurrentInstrumentSettingsViewModels = _currentInstrumentSettingsViewModels;

            // The start instrument becomes the first in-use instrument marked Selected, or null if
            // there is none, which the model turns into an empty name and index -1.
            SelectedStartInstrument = _currentInstrumentSettingsViewModels.FirstOrDefault(x => x.InUse && x.Selected);
        }

        /// <summary>
        /// Example: UseQuan checked with IsNoneBracketType true gives false; with IsNoneBracketType
        /// false it gives true.
        /// </summary>
        private void SetQuanSummaryEnabled()
        {
            IsQuanSummaryEnabled = _procActUseQuanChecked && !_isNoneBracketType;
        }

        /// <summary>
        /// Gathers every row error before reporting them, so several can appear together: with
        /// start 5, end 3 and max 4, both the range error and the start-over-max error are listed,
        /// while end 3 passes. If MaxRowNumber is left at 0, any positive start or end row fails.
        /// </summary>
        private bool Validate()
        {
            var builder = new StringBuilder();

            if (StartRowNumber > EndRowNumber)
            {
                builder.AppendLine(ErrorStrings.RunSequenceRunRowsRangeError);
            }

            if (StartRowNumber > MaxRowNumber)
            {
                builder.AppendLine(string.Format(ErrorStrings.RunSequenceRunRowsStartMaxError, MaxRowNumber));
            }

            if (EndRowNumber > MaxRowNumber)
            {
                builder.AppendLine(string.Format(ErrorStrings.RunSequenceRunRowsEndMaxError, MaxRowNumber));
            }

            // An empty builder means no check failed, so no message is shown.
            if (string.IsNullOrEmpty(builder.ToString()))
            {
                return true;
            }

            // The message shows the error title, a blank line and then one line for each failed
            // check.
            var errorMessages = new StringBuilder();
            errorMessages.AppendLine(ErrorStrings.RunSequenceSettingsErrorTitle);
            errorMessages.AppendLine();
            errorMessages.AppendLine(builder.ToString());

            _messageBoxService.Show(errorMessages.ToString(),
                AppStrings.ApplicationTitle,
                MessageBoxButton.OK,
                MessageBoxImage.Exclamation);

            return false;
        }

        #endregion
    }

    /// <summary>
    /// Holds a start, an end and a maximum row number, with no logic of its own.
    /// </summary>
    internal class SubmitRowSettings
    {
        #region Properties

        internal int StartRowNumber { get; set; }

        internal int EndRowNumber { get; set; }

        internal int MaximumRowNumber { get; set; }

        #endregion
    }
}
