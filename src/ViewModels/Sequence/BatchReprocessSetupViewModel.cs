using System;
using System.ComponentModel.Composition;
using System.Text;
using System.Windows;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.Framework.UI.Helps;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel.Auditing;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
    /// <summary>
    ///     View Model for the BatchReprocessSetupView dialog.
    /// </summary>
    [Export]
    internal class BatchReprocessSetupViewModel : ViewModelBase, IWindowViewModel
    {
        private readonly IShowHelpService _showHelp;

        private readonly IAuditTrailManager _auditTrailManager;

        private readonly IDataProcessingManager _dataProcessingManager;

        private readonly ILegacyRegistryProvider _legacyRegistryProvider;

        private readonly IMessageBoxService _messageBoxService;

        private int _endRowNumber;

        private bool _isAdvOptReplaceSampleInfoChecked;

        private bool _isCreateQuanSummarySpreadSheetChecked;

        private bool _isNoneBracketType;

        private bool _isReportsOptionAllowed;

        private bool _isPrintSampleReportsChecked;

        private bool _isPrintSummaryReportsChecked;

        private bool _isProgramsChecked;

        private bool _isQualLibrarySearchChecked;

        private bool _isQualOrQuanChecked;

        private bool _isQualPeakDetectionIntegrationChecked;

        private bool _isQualSpectrumEnhancementChecked;

        private bool _isQuanCalibrationChecked;

        private bool _isQuanCalibrationEnabled;

        private bool _isQuanPeakDetectionIntegrationChecked;

        private bool _isQuanQuantitation;

        private bool _isQuanSummaryEnabled;

        private bool _isReportsOptionVisible;

        private string _maximumRowMask;

        private int _maximumRowNumber;

        private BatchReprocessSettings _previousBatchReprocessSettings;

        private int _startRowNumber;

        private bool _useQual;

        private bool _useQuan;

        private bool _isReportsChecked;

        /// <summary>
        ///     Initializes a new instance of the <see cref="BatchReprocessSetupViewModel" /> class.
        /// </summary>
        /// <param name="accessPermissionCheck">Used to determine which menu options are permitted.</param>
        [ImportingConstructor]
        public BatchReprocessSetupViewModel(IAccessPermissionCheck accessPermissionCheck,
                                            IAcquisitionManager acquisitionManager,
                                            IAuditTrailManager auditTrailManager,
                                            IDataProcessingManager dataProcessingManager,
                                            ILegacyRegistryProvider legacyRegistryProvider,
                                            IMessageBoxService messageBoxService,
                                            IShowHelpService showHelp)
        {
            _auditTrailManager = auditTrailManager;
            _legacyRegistryProvider = legacyRegistryProvider;
            _messageBoxService = messageBoxService;
            _dataProcessingManager = dataProcessingManager;
            _showHelp = showHelp;

            // OK only closes the dialog with a true result. Validation and submission are left to
            // the caller through Validate and SubmitBatchReprocess.
            OkayCommand = new RelayCommand(delegate { RaiseCloseDialogRequested(true); }, OkayCommandCanExecute);
            CancelCommand = new RelayCommand(delegate { RaiseCloseDialogRequested(false); });
            HelpCommand = new RelayCommand(HelpCommandExecute);

            // The same control id decides both whether reports may be used and whether they are
            // shown, so a visible option can still be disabled.
            IsReportsOptionAllowed = !accessPermissionCheck.IsControlForbidden(57607u);
            IsReportsOptionVisible = accessPermissionCheck.IsControlVisible(57607u);

            // Saved settings are loaded once per instance. They also serve as the baseline for the
            // audit diff when the dialog is submitted.
            _previousBatchReprocessSettings = _legacyRegistryProvider.RetrieveBatchReprocessSettingsFromRegistry();
            // Setters run during loading, so the derived flags (calibration enabled, qual-or-quan)
            // come out consistent with the stored values. Setting UseQuan before its sub-options
            // means each later setter recomputes with quan already applied.
            InitializeDefaults(_previousBatchReprocessSettings);
        }

        /// <summary>
        ///     Event to notify the view that it may close itself.
        /// </summary>
        public event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;

        /// <summary>
        ///     Gets a value indicating whether any data processing options are checked.
        /// </summary>
        public bool AnyDataProcessingChecked
        {
            // AnyDataProcessingChecked is computed on each read and raises no change notification
            // of its own. OkayCommandCanExecute reads it directly, so nothing binds to it for
            // updates.
            get { return IsQualOrQuanChecked || IsReportsChecked || IsCreateQuanSummarySpreadSheetChecked; }
        }

        /// <summary>
        ///     Gets the CancelCommand
        /// </summary>
        public ICommand CancelCommand { get; }

        /// <summary>
        ///     Gets or sets the end row number.
        /// </summary>
        public int EndRowNumber
        {
            get { return _endRowNumber; }

            set { SetProperty(ref _endRowNumber, value); }
        }

        /// <summary>
        ///     Gets the provider for the help command..
        /// </summary>
        public ICommand HelpCommand { get; }

        /// <summary>
        ///     Gets or sets a value indicating whether the advanced option of replacing the old sample info with the current
        ///     sample information fields is enabled.
        /// </summary>
        public bool IsAdvOptReplaceSampleInfoChecked
        {
            get { return _isAdvOptReplaceSampleInfoChecked; }
            set { SetProperty(ref _isAdvOptReplaceSampleInfoChecked, value); }
        }

        /// <summary>
        ///     Gets a value indicating whether this dialog can be closed.
        /// </summary>
        public bool IsCloseAllowed => true;

        /// <summary>
        ///     Gets or sets a value indicating whether is create quan items file for import to quan browser
        /// </summary>
        public bool IsCreateQuanSummarySpreadSheetChecked
        {
            get { return _isCreateQuanSummarySpreadSheetChecked; }
            set { SetProperty(ref _isCreateQuanSummarySpreadSheetChecked, value); }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether these Print Sample Reports option is enabled.
        /// </summary>
        public bool IsPrintSampleReportsChecked
        {
            get { return _isPrintSampleReportsChecked; }
            set { SetProperty(ref _isPrintSampleReportsChecked, value); }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether these Print Summary Reports option is enabled.
        /// </summary>
        public bool IsPrintSummaryReportsChecked
        {
            get { return _isPrintSummaryReportsChecked; }
            set { SetProperty(ref _isPrintSummaryReportsChecked, value); }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether is Programs option is enabled.
        /// </summary>
        public bool IsProgramsChecked
        {
            get { return _isProgramsChecked; }
            set { SetProperty(ref _isProgramsChecked, value); }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this Qual Library Search option is enabled.
        /// </summary>
        public bool IsQualLibrarySearchChecked
        {
            get { return _isQualLibrarySearchChecked; }
            set { SetProperty(ref _isQualLibrarySearchChecked, value); }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether any of the processing needs to be done will be enabled.
        /// </summary>
        public bool IsQualOrQuanChecked
        {
            get { return _isQualOrQuanChecked; }
            set { SetProperty(ref _isQualOrQuanChecked, value); }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether Qual/Vendor Library Peak Detection and Integration option is enabled.
        /// </summary>
        public bool IsQualPeakDetectionIntegrationChecked
        {
            get { return _isQualPeakDetectionIntegrationChecked; }

            set
            {
                // Only qual peak detection feeds IsQualOrQuanChecked. The other qual options do
                // not call SetIsQualOrQuanChecked.
                if (SetProperty(ref _isQualPeakDetectionIntegrationChecked, value))
                    SetIsQualOrQuanChecked();
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this Qual Spectrum Enhancement option is enabled.
        /// </summary>
        public bool IsQualSpectrumEnhancementChecked
        {
            get { return _isQualSpectrumEnhancementChecked; }
            set { SetProperty(ref _isQualSpectrumEnhancementChecked, value); }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this Quan Calibration is enabled.
        /// </summary>
        public bool IsQuanCalibrationChecked
        {
            get { return _isQuanCalibrationChecked; }

            set
            {
                if (SetProperty(ref _isQuanCalibrationChecked, value))
                    SetIsQualOrQuanChecked();
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether any quan calibration options will be enabled.
        /// </summary>
        public bool IsQuanCalibrationEnabled
        {
            get { return _isQuanCalibrationEnabled; }
            set { SetProperty(ref _isQuanCalibrationEnabled, value); }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether QuanPeak Detection and Integration option is enabled.
        /// </summary>
        public bool IsQuanPeakDetectionIntegrationChecked
        {
            get { return _isQuanPeakDetectionIntegrationChecked; }

            set
            {
                if (!SetProperty(ref _isQuanPeakDetectionIntegrationChecked, value))
                    return;

                // The enabled state must be refreshed before IsQualOrQuanChecked, because both
                // depend on the peak detection flag just stored.
                SetIsQuanCalibrationEnabled();
                SetIsQualOrQuanChecked();
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether IsQuanQuantitation is enabled
        /// </summary>
        public bool IsQuanQuantitation
        {
            get { return _isQuanQuantitation; }

            set
            {
                // SetProperty returns false when the value is unchanged. Returning early skips the
                // dependent recalculation, so assigning the same value again has no side effects.
                if (!SetProperty(ref _isQuanQuantitation, value))
                    return;

                SetIsQuanCalibrationEnabled();
                // Turning quantitation on forces calibration on, and that setter then recomputes
                // IsQualOrQuanChecked. Turning quantitation off leaves calibration checked as it
                // was.
                if (value)
                    IsQuanCalibrationChecked = true;
            }
        }

        /// <summary>
        /// This is enabled only when the sequence is not a non-bracket type, as set by
        /// SetQuanSummaryEnabled.
        /// </summary>
        public bool IsQuanSummaryEnabled
        {
            get { return _isQuanSummaryEnabled; }
            set { SetProperty(ref _isQuanSummaryEnabled, value); }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether reports are enabled.
        /// </summary>
        public bool IsReportsChecked
        {
            get { return _isReportsChecked; }
            set { SetProperty(ref _isReportsChecked, value); }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the reports option is allowed.
        /// </summary>
        public bool IsReportsOptionAllowed
        {
            get { return _isReportsOptionAllowed; }
            set { SetProperty(ref _isReportsOptionAllowed, value); }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the reports option is visible.
        /// </summary>
        public bool IsReportsOptionVisible
        {
            get { return _isReportsOptionVisible; }
            set { SetProperty(ref _isReportsOptionVisible, value); }
        }

        /// <summary>
        ///     Gets or sets the maximum row mask for the text box.
        /// </summary>
        public string MaximumRowMask
        {
            get { return _maximumRowMask; }
            set { SetProperty(ref _maximumRowMask, value); }
        }

        /// <summary>
        ///     Gets or sets the maximum row number.
        /// </summary>
        public int MaximumRowNumber
        {
            get { return _maximumRowNumber; }

            set
            {
                if (!SetProperty(ref _maximumRowNumber, value))
                    return;

                // The mask has one 'n' per digit of the maximum. For example, a maximum of 250
                // gives "nnn", which limits row entry to three characters.
                int charCount = value.ToString()
                                     .Length;

                // The mask is rebuilt only when the maximum actually changes, since SetProperty
                // returned false otherwise.
                MaximumRowMask = new string('n', charCount);
            }
        }

        /// <summary>
        ///     Gets the OkayCommand
        /// </summary>
        public ICommand OkayCommand { get; }

        /// <summary>
        ///     Gets or sets the start row number.
        /// </summary>
        public int StartRowNumber
        {
            get { return _startRowNumber; }
            set { SetProperty(ref _startRowNumber, value); }
        }

        /// <summary>
        ///     Gets the title of the View Model.
        /// </summary>
        public string Title
        {
            get { return "Batch Reprocess Setup"; }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether qual data processing is enabled.
        /// </summary>
        public bool UseQual
        {
            get { return _useQual; }

            set
            {
                if (SetProperty(ref _useQual, value))
                    SetIsQualOrQuanChecked();
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether quan data processing is enabled.
        /// </summary>
        public bool UseQuan
        {
            get { return _useQuan; }

            set
            {
                if (!SetProperty(ref _useQuan, value))
                    return;

                // Quan on or off changes both calibration availability and the overall processing
                // flag, so both derived values are recomputed.
                SetIsQuanCalibrationEnabled();
                SetIsQualOrQuanChecked();
            }
        }

        /// <summary>
        ///     Gets a BatchReprocessSettings Object based on the current state of the UI settings
        /// </summary>
        private BatchReprocessSettings BatchReprocessSettings
        {
            get
            {
                return new BatchReprocessSettings { StartRowNumber = StartRowNumber,
                                                    EndRowNumber = EndRowNumber,
                                                    UseQuanChecked = UseQuan,
                                                    IsQuanPeakDetectionIntegrationChecked = IsQuanPeakDetectionIntegrationChecked,
                                                    IsQuanCalibrationChecked = IsQuanCalibrationChecked,
                                                    IsQuanQuantitation = IsQuanQuantitation,
                                                    UseQualChecked = UseQual,
                                                    IsQualPeakDetectionIntegrationChecked = IsQualPeakDetectionIntegrationChecked,
                                                    IsQualSpectrumEnhancementChecked = IsQualSpectrumEnhancementChecked,
                                                    IsQualLibrarySearchChecked = IsQualLibrarySearchChecked,
                                                    UseReportsChecked = IsReportsChecked,
                                                    IsPrintSampleReportsChecked = IsPrintSampleReportsChecked,
                                                    IsPrintSummaryReportsChecked = IsPrintSummaryReportsChecked,
                                                    IsProgramsChecked = IsProgramsChecked,
                                                    IsCreateQuanSummarySpreadSheetChecked = IsCreateQuanSummarySpreadSheetChecked,
                                                    IsAdvOptReplaceSampleInfoChecked = IsAdvOptReplaceSampleInfoChecked,
                                                    IsQuanSummaryEnabled = IsQuanSummaryEnabled };
            }
        }

        /// <summary>
        ///     Initialize before displaying the reprocess setup window.
        /// </summary>
        /// <param name="submitRowSettings">submitRowSettings</param>
        /// <param name="isNoneBracketType">is non-bracket limity type</param>
        public void Initialize(SubmitRowSettings submitRowSettings, bool isNoneBracketType)
        {
            StartRowNumber = submitRowSettings.StartRowNumber;
            EndRowNumber = submitRowSettings.EndRowNumber;
            MaximumRowNumber = submitRowSettings.MaximumRowNumber;

            // Row numbers come from the current sequence, not from saved settings. The baseline is
            // overwritten with them so the audit diff does not log a row range change the user
            // never made.
            _previousBatchReprocessSettings.StartRowNumber = StartRowNumber;
            _previousBatchReprocessSettings.EndRowNumber = EndRowNumber;

            _isNoneBracketType = isNoneBracketType;
            // The quan summary is enabled only for non-bracket types. It has to be set here
            // because the bracket type is known only when Initialize is called.
            SetQuanSummaryEnabled();
        }


        /// <summary>
        ///     Submit the batch reprocessing for the sequence.
        /// </summary>
        /// <param name="sequenceData">The sequence data.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when the sequence data is null</exception>
        public void SubmitBatchReprocess(ISequenceData sequenceData)
        {
            // The check comes before any audit or registry write, so a null sequence leaves no
            // partial trail or saved settings.
            if (sequenceData == null)
                throw new ArgumentNullException("sequenceData", @"Cannot be NULL");

            // A snapshot is taken once so that the audit diff, the saved settings and the
            // submitted job all use identical values.
            BatchReprocessSettings currentBatchReprocessSettings = BatchReprocessSettings;

            // The diff is taken against the previous baseline before that baseline is replaced. It
            // also has to run before saving so the history reflects the user's changes.
            LogChangesToAuditTrail(currentBatchReprocessSettings);
            _legacyRegistryProvider.WriteBatchReprocessSettingsToRegistry(currentBatchReprocessSettings);

            //commit any uncommitted historyrecords before logging new event record to prevent audit exception error
            _auditTrailManager.CommitHistoryRecords();
            // An audit logging failure only warns the user. Reprocessing is still submitted below.
            if (!_auditTrailManager.LogEventRecordAndCommit(AuditTrailStrings.BatchReprocessedEventName))
            {
                _messageBoxService.Show(AuditTrailStrings.AuditFailureWhileLoggingEvents,
                                        AppStrings.ApplicationTitle,
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Warning,
                                        null);
            }
            // Submission runs whether or not the event record was committed.
            _dataProcessingManager.SubmitBatchReprocess(sequenceData, currentBatchReprocessSettings.ToDataReprocessSettings());
        }

        /// <summary>
        ///     Method to validate settings.
        /// </summary>
        /// <returns>True if settings are valid, false otherwise.</returns>
        public bool Validate()
        {
            var errorMessage = new StringBuilder();

            // All range errors are gathered before anything is shown, so the user sees every
            // problem in one message. A start row above the end row is reported even when both are
            // within the maximum.
            if (StartRowNumber > EndRowNumber)
                errorMessage.AppendLine(ErrorStrings.BatchReprocessRowsRangeError);

            if (StartRowNumber > MaximumRowNumber)
                errorMessage.AppendLine(string.Format(ErrorStrings.BatchReprocessRowsStartMaxError, MaximumRowNumber));

            if (EndRowNumber > MaximumRowNumber)
                errorMessage.AppendLine(string.Format(ErrorStrings.BatchReprocessRowsEndMaxError, MaximumRowNumber));

            // An empty builder means no rule failed. Row numbers of zero or below are not checked
            // here.
            if (string.IsNullOrEmpty(errorMessage.ToString()))
                return true;

            var message = new StringBuilder();

            message.AppendLine(ErrorStrings.BatchReprocessSettingsErrorTitle);
            message.AppendLine();
            message.AppendLine(errorMessage.ToString());

            // The message is the heading, a blank line, then each error on its own line.
            _messageBoxService.Show(message.ToString(), AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Warning);

            return false;
        }

        /// <summary>
        ///     Executes the HelpCommand.
        /// </summary>
        private void HelpCommandExecute()
        {
            _showHelp.ShowHelpByTopic(ApplicationHelpTopics.HelpContext_BatchReprocess);
        }

        /// <summary>
        ///     Initialize to the defaults.
        /// </summary>
        /// <param name="batchReprocessSettings">The Batch Reprocess Settings</param>
        private void InitializeDefaults(BatchReprocessSettings batchReprocessSettings)
        {
            UseQuan = batchReprocessSettings.UseQuanChecked;
            IsQuanPeakDetectionIntegrationChecked = batchReprocessSettings.IsQuanPeakDetectionIntegrationChecked;
            IsQuanCalibrationChecked = batchReprocessSettings.IsQuanCalibrationChecked;
            // Restoring quantitation as true re-forces calibration on, even if the stored
            // calibration value was false.
            IsQuanQuantitation = batchReprocessSettings.IsQuanQuantitation;

            UseQual = batchReprocessSettings.UseQualChecked;
            IsQualPeakDetectionIntegrationChecked = batchReprocessSettings.IsQualPeakDetectionIntegrationChecked;
            IsQualSpectrumEnhancementChecked = batchReprocessSettings.IsQualSpectrumEnhancementChecked;
            IsQualLibrarySearchChecked = batchReprocessSettings.IsQualLibrarySearchChecked;

            IsReportsChecked = batchReprocessSettings.UseReportsChecked;
            IsPrintSampleReportsChecked = batchReprocessSettings.IsPrintSampleReportsChecked;
            IsPrintSummaryReportsChecked = batchReprocessSettings.IsPrintSummaryReportsChecked;

            IsProgramsChecked = batchReprocessSettings.IsProgramsChecked;

            IsCreateQuanSummarySpreadSheetChecked = batchReprocessSettings.IsCreateQuanSummarySpreadSheetChecked;

            IsAdvOptReplaceSampleInfoChecked = batchReprocessSettings.IsAdvOptReplaceSampleInfoChecked;
        }

        /// <summary>
        ///     Log the changesto the Audit trail
        /// </summary>
        /// <param name="currentBatchReprocessSettings">Batchr Reprocess Settings</param>
        private void LogChangesToAuditTrail(BatchReprocessSettings currentBatchReprocessSettings)
        {
            // The previous and current settings are both turned into audit items and compared.
            // Only the differences become history records.
            HistoryRecord[] historyRecords = _auditTrailManager.ProduceHistoryDiffList(Array.AsReadOnly(_previousBatchReprocessSettings.ToAuditHistoryItems()),
                                                                                       Array.AsReadOnly(currentBatchReprocessSettings.ToAuditHistoryItems()));

            _auditTrailManager.LogHistoryRecords(historyRecords);
            // After logging, the current settings become the new baseline, so a repeated submit on
            // this instance logs only later changes.
            _previousBatchReprocessSettings = currentBatchReprocessSettings;
        }

        /// <summary>
        ///     Determines if the OkayCommand can execute.
        /// </summary>
        /// <returns>True if the command can execute, false otherwise.</returns>
        private bool OkayCommandCanExecute()
        {
            // Programs alone also enable OK, even with no processing, reports or spreadsheet
            // chosen.
            return AnyDataProcessingChecked || IsProgramsChecked;
        }

        /// <summary>
        ///     Raise the close dialk requested event.
        /// </summary>
        /// <param name="dialogResult"></param>
        private void RaiseCloseDialogRequested(bool dialogResult)
        {
            CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(dialogResult));
        }

        /// <summary>
        ///     Set the IsQualOrQuanChecked.
        /// </summary>
        private void SetIsQualOrQuanChecked()
        {
            // The OK gate rests on this. Qual counts only when its peak detection is checked, and
            // quan counts when peak detection or calibration is checked. Spectrum enhancement or
            // library search alone leave this false. It reads the backing fields, so it must run
            // after SetProperty has stored the new value.
            IsQualOrQuanChecked = (_useQual && _isQualPeakDetectionIntegrationChecked) ||
                                  (_useQuan && (_isQuanPeakDetectionIntegrationChecked || _isQuanCalibrationChecked));
        }

        /// <summary>
        ///     Set the IsQuanCalibrationEnabled.
        /// </summary>
        private void SetIsQuanCalibrationEnabled()
        {
            // Calibration is editable only while quan is on and quantitation does not already
            // imply it. The expression reduces to _useQuan &&
            // !(_isQuanPeakDetectionIntegrationChecked && _isQuanQuantitation). With quan on, peak
            // detection on and quantitation on, it is false. If either of the two options is off,
            // it is true.
            IsQuanCalibrationEnabled = _useQuan && ((_isQuanPeakDetectionIntegrationChecked && !_isQuanQuantitation) || !_isQuanPeakDetectionIntegrationChecked);
        }

        private void SetQuanSummaryEnabled()
        {
            IsQuanSummaryEnabled = !_isNoneBracketType;
        }
    }
}
