/*
 * Tracks the experiment job running on the experiment service and the injection running within it,
 * and offers resume, stop and toggle-pause commands for that job. The constructor subscribes to
 * the experiment client's events, and Init loads the current job and run status from the
 * experiment manager. Experiment start and end events set or clear CurrentExperimentJobId and
 * CurrentExperiment and are re-raised as this controller's events. Run status events update three
 * flags that, with DisableAnalysisButtonCommands, a loaded experiment and permission checks,
 * decide whether each command can run. Injection events update the current index, injection id,
 * last error and the statuses or file names in CurrentExperiment.Injections before being
 * forwarded.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using BrimerelFisher.Xcalibur.Framework.UI.Dialog;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Experiment;
using BrimerelFisher.Xcalibur.Service.Contract.Services;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.UXLibrary.Common.Services;
using Brimerel.Xcalibur.Common.Models;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Events;
using Brimerel.Xcalibur.Service.Contracts.Common.Client;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

namespace BrimerelFisher.Xcalibur.HomePage.Controller {
    [Export( typeof( ICurrentExperimentController ) )]
    class CurrentExperimentController : ICurrentExperimentController, IAcquisitionCommandButtons {
        private readonly IExperimentManager _experimentManager;
        private readonly IAccessPermissionCheck _accessPermissionCheck;
        private readonly IAuditTrailManager _auditTrailManager;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IExperimentClient _experimentClient;
        private readonly ILogger _logger;
        /// <summary>
        /// Backing field for CurrentExperimentJobId; null or empty means no job is tracked.
        /// </summary>
        private string _currentExperimentJobId;

        /// <summary>
        /// All three flags start true. Init and run status events overwrite them, and
        /// NotifyExperimentEnded sets them to false.
        /// </summary>
        private bool _canStop = true;
        private bool _canResume = true;
        private bool _canPause = true;

        [ImportingConstructor]
        public CurrentExperimentController( IExperimentManager experimentManager, IAccessPermissionCheck accessPermissionCheck, IAuditTrailManager auditTrailManager,  IMessageBoxService messageBoxService, IServiceClientFactory serviceClientFactory, ILogger logger ) {
            // Starts as empty, which the IsNullOrWhiteSpace checks here and in the proxy
            // controller treat as no job.
            CurrentExperimentJobId = string.Empty;
            _experimentManager = experimentManager;
            _logger = logger;
            StartCommand = new AsyncCommand( StartCommandExecute, StartCommandCanExecute );
            StopCommand = new AsyncCommand( StopCommandExecute, StopCommandCanExecute );
            TogglePauseCommand = new AsyncCommand( TogglePauseCommandExecute, TogglePauseCommandCanExecute );
            _accessPermissionCheck = accessPermissionCheck;
            _auditTrailManager = auditTrailManager;
            _messageBoxService = messageBoxService;
            // Handlers are attached once here, so events can arrive at any time after
            // construction, including before Init.
            _experimentClient = serviceClientFactory.GetExperimentClient();
            _experimentClient.ExperimentStartEventRaised += ExperimentStartEventRaised;
            _experimentClient.ExperimentEndEventRaised += ExperimentEndEventRaised;
            _experimentClient.ExperimentAbortedEventRaised += ExperimentAbortedEventRaised;
            _experimentClient.ExperimentInjectionSkippedEventRaised += ExperimentInjectionSkippedEventRaised;
            _experimentClient.ExperimentRunStatusEventRaised += ExperimentRunStatusEventRaised;

            _experimentClient.InjectionStartEventRaised += InjectionStartEventRaised;
            _experimentClient.InjectionEndEventRaised += InjectionEndEventRaised;
            _experimentClient.InjectionStatusChangedEventRaised += InjectionStatusChangedEventRaised;
            _experimentClient.InjectionFileNameChangedEventRaised += InjectionFileNameChangedEventRaised;
            _experimentClient.InjectionErrorEventRaised += InjectionErrorEventRaised;
        }

        /// <summary>
        /// Always returns true. If there is no current job, it only clears the job id. If there is
        /// a job but no run status, CurrentExperiment is loaded but the job id stays null and all
        /// flags become true. If there is a run status, the job id and flags are taken from the
        /// service.
        /// </summary>
        public async Task<bool> Init() {
            string jobId = await _experimentManager.GetCurrentJob();
            // Cleared before the lookup, so CurrentExperimentChanged fires with null even when a
            // job is then found.
            CurrentExperimentJobId = null;
            if (!string.IsNullOrWhiteSpace( jobId )) {
                CurrentExperiment = await _experimentManager.GetCurrentExperiment();
                CurrentRunStatus = await _experimentManager.GetCurrentRunStatus();
                // Here CurrentExperiment is set while the job id stays null, so CanExecute can
                // still pass; it checks CurrentExperiment, not the job id.
                if (CurrentRunStatus == null) {
                    _canStop = true;
                    _canResume = true;
                    _canPause = true;
                } else {
                    CurrentExperimentJobId = jobId;
                    _canStop = CurrentRunStatus.CanStop;
                    _canResume = CurrentRunStatus.CanResume;
                    _canPause = CurrentRunStatus.CanPause;
                }
            }
            return true;
        }

        /// <summary>
        /// If a job is still tracked, it is ended first, so listeners get Ended for the old id
        /// before Started for the new one.
        /// </summary>
        private void ExperimentStartEventRaised( object sender, ExperimentStartEventArgs e ) {
            if (CurrentExperimentJobId != null) {
                NotifyExperimentEnded( CurrentExperimentJobId );
            }
            NotifyExperimentStarted( e.JobId );
        }

        private void ExperimentEndEventRaised( object sender, ExperimentEndEventArgs e ) {
            // End events for any other job id are ignored.
            if (CurrentExperimentJobId == e.JobId) {
                NotifyExperimentEnded( e.JobId );
            }
        }

        private void NotifyExperimentStarted( string jobId ) {
            CurrentExperimentJobId = jobId;
            // Blocks the event thread on .Result until the manager returns the experiment.
            CurrentExperiment = _experimentManager.GetCurrentExperiment().Result;
            CurrentExperimentStarted?.Invoke( this, CurrentExperimentJobId );
            // The null-conditional calls skip the re-query when no WPF application or dispatcher
            // exists.
            Application.Current?.Dispatcher?.Invoke( CommandManager.InvalidateRequerySuggested );
        }

        private void NotifyExperimentEnded( string jobId ) {
            CurrentExperimentJobId = null;
            CurrentExperiment = null;
            // With all flags false, all three commands stay disabled until the next run status
            // event or Init.
            _canStop = false;
            _canResume = false;
            _canPause = false;
            // Raised after the state is cleared, so handlers already see no current experiment.
            CurrentExperimentEnded?.Invoke( this, jobId );
            Application.Current?.Dispatcher?.Invoke( CommandManager.InvalidateRequerySuggested );
        }

        private void ExperimentAbortedEventRaised( object sender, ExperimentAbortedEventArgs e ) {
            CurrentExperimentAborted?.Invoke( this, e.JobId );
        }

        private void ExperimentInjectionSkippedEventRaised( object sender, ExperimentInjectionSkippedEventArgs e ) {
            // Statuses are marked before forwarding, so handlers see the skipped injections
            // already updated.
            MarkSkippedInjections( e.SkippedTo );
            CurrentExperimentInjectionSkipped?.Invoke( this, e );
        }

        private void ExperimentRunStatusEventRaised( object sender, ExperimentRunStatusEventArgs e ) {
            _canStop = e.CanStop;
            _canResume = e.CanResume;
            _canPause = e.CanPause;
            Application.Current?.Dispatcher?.Invoke( CommandManager.InvalidateRequerySuggested );
        }

        private void InjectionStartEventRaised( object sender, InjectionStartEventArgs e ) {
            // A new injection clears the error left by the previous one.
            LastError = null;
            CurrentIndex = e.Index;
            CurrentInjectionId = e.InjectionId;
            CurrentInjectionChanged?.Invoke( this, e );
        }

        private void InjectionEndEventRaised( object sender, InjectionEndEventArgs e ) {
            CurrentInjectionId = Guid.Empty;
            // -1 marks that no injection is running; MarkSkippedInjections then starts marking from index
            // 0.
            CurrentIndex = -1;
            CurrentInjectionChanged?.Invoke( this, e );
        }

        private void InjectionStatusChangedEventRaised( object sender, InjectionStatusChangedEventArgs e ) {
            // Events with no loaded experiment or an index out of range are dropped without being
            // forwarded.
            if (CurrentExperiment != null && e.Index >= 0 && e.Index < CurrentExperiment.Injections.Count) {
                CurrentExperiment.Injections[e.Index].Status = e.Status;
                CurrentInjectionStatusChanged?.Invoke( this, e );
            }
        }

        private void InjectionFileNameChangedEventRaised( object sender, InjectionFileNameChangedEventArgs e ) {
            if (CurrentExperiment != null && e.Index >= 0 && e.Index < CurrentExperiment.Injections.Count) {
                CurrentExperiment.Injections[e.Index].RawFileNameWithExtension = e.FileName;
                // For example, "run1.raw" gives "run1".
                CurrentExperiment.Injections[e.Index].RawFileNameWithoutExtension = Path.GetFileNameWithoutExtension( e.FileName );
                CurrentInjectionFileNameChanged?.Invoke( this, e );
            }
        }

        /// <summary>
        /// Stores the error, raises CurrentInjectionError, then builds a localized message, writes
        /// it to the audit trail and shows it as a warning. The index is shown 1-based, so index 0
        /// appears as 1.
        /// </summary>
        private async void InjectionErrorEventRaised( object sender, InjectionErrorEventArgs e ) {
            try {
                LastError = e;
                CurrentInjectionError?.Invoke( this, e );
                string message;
                string errorSource = GetErrorSource( e.ErrorSource );
                // A blank group id, or one equal to the Ungrouped constant, uses the format
                // without a group.
                if (string.IsNullOrWhiteSpace( e.GroupId ) || e.GroupId.Equals( ConstantStrings.Ungrouped.ToString())) {
                    message = string.Format( ErrorStrings.InjectionError,
                                         e.ExperimentName,
                                         e.Index + 1,
                                         e.InjectionName,
                                         errorSource,
                                         e.DetailMessage );
                } else {
                    message = string.Format( ErrorStrings.InjectionErrorWithGroup,
                        e.ExperimentName,
                        e.Index + 1,
                        e.InjectionName,
                        e.GroupId,
                        errorSource,
                        e.DetailMessage );
                }
                // The audit record is committed before the message box, so it does not wait for
                // the user.
                AuditEntryForInjectionError( message );
                // The injected message box service must also implement IMessageBoxServiceAsync,
                // because the as-cast otherwise yields null.
                await (_messageBoxService as IMessageBoxServiceAsync).ShowAsync( message, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Warning );
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Maps each known WorkflowTiming to its localized name. Any other value falls back to the
        /// enum's ToString and is logged as an error.
        /// </summary>
        private string GetErrorSource(WorkflowTiming errorSource) {
            string errorSourceName;
            switch (errorSource) {
                case WorkflowTiming.PreAcquisition:
                    errorSourceName = AcquisitionStatusStrings.PreAcquisition;
                    break;

                case WorkflowTiming.PostAcquisition:
                    errorSourceName = AcquisitionStatusStrings.PostAcquisition;
                    break;

                case WorkflowTiming.Initial:
                    errorSourceName = AcquisitionStatusStrings.Initial;
                    break;

                case WorkflowTiming.Acquiring:
                    errorSourceName = AcquisitionStatusStrings.Acquiring;
                    break;

                case WorkflowTiming.StartingUp:
                    errorSourceName = AcquisitionStatusStrings.StartingUp;
                    break;

                case WorkflowTiming.ShuttingDown:
                    errorSourceName = AcquisitionStatusStrings.ShuttingDown;
                    break;

                case WorkflowTiming.Other:
                    errorSourceName = AcquisitionStatusStrings.Other;
                    break;

                default:
                    errorSourceName = errorSource.ToString();
                    _logger.LogError("Current experiment controller injection error event work flow timing error source is : " + errorSourceName);
                    break;
            }
            return errorSourceName;
        }

        private void AuditEntryForInjectionError( string message ) {
            // Writes and commits one record in a single call, with both extra fields empty.
            _auditTrailManager.LogEventRecordAndCommit( message, string.Empty, string.Empty );
        }

        /// <summary>
        /// Marks the injections strictly between the current index and skippedTo as Skipped. For
        /// example, with CurrentIndex 2 and skippedTo 5, indexes 3 and 4 are marked. With
        /// CurrentIndex -1, marking starts at 0. Assumes CurrentExperiment is set and skippedTo
        /// does not exceed the injection count.
        /// </summary>
        private void MarkSkippedInjections( int skippedTo) {
            for (int i = CurrentIndex + 1; i < skippedTo; i++) {
                CurrentExperiment.Injections[i].Status = InjectionStatus.Skipped;
            }
        }

        public AcqXExperiment CurrentExperiment { get; private set; }

        /// <summary>
        /// When true, all three commands report that they cannot execute.
        /// </summary>
        public bool DisableAnalysisButtonCommands { get; set; }

        public string CurrentExperimentJobId {
            get => _currentExperimentJobId;
            // Raises CurrentExperimentChanged on every set, including a repeat of the same value
            // or null.
            set {
                _currentExperimentJobId = value;
                CurrentExperimentChanged?.Invoke( this, value );
            }
        }

        public InjectionErrorEventArgs LastError {
            get;
            private set;
        }

        private async Task TogglePauseCommandExecute() {
            // Toggling calls Pause with the current job id; a failure is only logged.
            if (!await _experimentManager.Pause( CurrentExperimentJobId )) {
                _logger.LogWarning("Unable to toggle pause");
            }
        }

        private async Task StopCommandExecute() {
            // If the user fails the ID check, it returns before any audit call.
            if (!_accessPermissionCheck.IdCheckForUser( (uint)BrowserCommandTypeEnum.StopAcquisition, AuthorizationEventStrings.StopAnalysis, "", false )) {
                return ;
            }
            // CommitEvent below runs whether or not the user confirms. A stop record is added only
            // after Yes, even if the stop fails.
            if (_messageBoxService.Show( CommandStrings.Stop_Experiment_Command, AppStrings.ApplicationTitle, MessageBoxButton.YesNo, MessageBoxImage.Question ) == MessageBoxResult.Yes) {
                if (!await _experimentManager.Stop( CurrentExperimentJobId )) {
                    _logger.LogWarning( "Unable to stop" );
                }
                _auditTrailManager.LogEventRecord( AuditTrailStrings.AnalysisStopEventName, "", "" );
            }
            _auditTrailManager.CommitEvent();
        }

        private async Task StartCommandExecute() {
            if (!_accessPermissionCheck.IdCheckForUser( (uint)BrowserCommandTypeEnum.StartAcquisition, AuthorizationEventStrings.StartAnalysis, "", false )) {
                return ;
            }
            // The start command resumes the current job, and the start audit record is written
            // even if the resume fails.
            if (!await _experimentManager.Resume( CurrentExperimentJobId )) {
                _logger.LogWarning( "Unable to resume" );
            }
            _auditTrailManager.LogEventRecord( AuditTrailStrings.AnalysisStartEventName, "", "" );
            _auditTrailManager.CommitEvent();
        }

        /// <summary>
        /// All three checks follow one pattern: commands are not disabled, the matching run-status
        /// flag is set, an experiment is loaded, and the control is not forbidden for the user.
        /// </summary>
        private bool StartCommandCanExecute() => !DisableAnalysisButtonCommands && _canResume && CurrentExperiment != null && !_accessPermissionCheck.IsControlForbidden( (uint)BrowserCommandTypeEnum.StartAcquisition );
        private bool StopCommandCanExecute() => !DisableAnalysisButtonCommands && _canStop && CurrentExperiment != null && !_accessPermissionCheck.IsControlForbidden( (uint)BrowserCommandTypeEnum.StopAcquisition );
        private bool TogglePauseCommandCanExecute() => !DisableAnalysisButtonCommands && _canPause && CurrentExperiment != null && !_accessPermissionCheck.IsControlForbidden( (uint)BrowserCommandTypeEnum.PauseAcquisition );

        public ICommand StartCommand { get; }
        public ICommand StopCommand { get; }
        public ICommand TogglePauseCommand { get; }

        public event EventHandler<string> CurrentExperimentStarted;
        public event EventHandler<string> CurrentExperimentEnded;
        public event EventHandler<string> CurrentExperimentAborted;

        public event EventHandler<ExperimentInjectionSkippedEventArgs> CurrentExperimentInjectionSkipped;

        public event EventHandler<InjectionEventArgsBase> CurrentInjectionChanged;
        public event EventHandler<InjectionStatusChangedEventArgs> CurrentInjectionStatusChanged;
        public event EventHandler<InjectionFileNameChangedEventArgs> CurrentInjectionFileNameChanged;
        public event EventHandler<InjectionErrorEventArgs> CurrentInjectionError;

        /// <summary>
        /// Set only by Init; run status events update the flags but not this property.
        /// </summary>
        public ExperimentRunStatusEventArgs CurrentRunStatus {
            get;
            private set;
        }

        /// <summary>
        /// Starts at 0 as the int default, takes the index from injection start events, and becomes
        /// -1 on injection end.
        /// </summary>
        public int CurrentIndex {
            get;
            private set;
        }

        public Guid CurrentInjectionId {
            get;
            private set;
        }

        public event EventHandler<string> CurrentExperimentChanged;
    }
}
