/*
 * Keeps a WPF tree of run-queue nodes in step with the acquisition service: one root node in
 * RunSequenceList, a child node for each queued sequence and a grandchild for each sample. Service
 * events first update the model shared with IAcquisitionQueueModelUpdater. UpdateRunSamplesStatus
 * then routes to a full list rebuild or to a patch of one sequence or one sample, and collection
 * edits go through the application dispatcher. Deleting walks the checked nodes, asks the
 * acquisition or experiment manager to remove samples, sequences or experiments, commits audit
 * records and polls the service until the queue shrinks. Finished samples of the program's own
 * sequences go to the sequence view for processing, and Dispose detaches the six event handlers
 * the constructor attaches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.Framework.Common;
using BrimerelFisher.Xcalibur.Framework.Extensions;
using BrimerelFisher.Xcalibur.Framework.UI;
using BrimerelFisher.Xcalibur.Framework.UI.Utilities;
using BrimerelFisher.Xcalibur.HomePage.Extensions;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Client;
using BrimerelFisher.Xcalibur.HomePage.Models.AcquisitionInformation;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Constants;
using BrimerelFisher.Xcalibur.Service.Contract.Experiment;
using BrimerelFisher.Xcalibur.Service.Contract.Services;
using Brimerel.Xcalibur.Common.Models;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Constants;
using Brimerel.Xcalibur.Common.Models.Experiment.Events;
using Brimerel.Xcalibur.Common.Models.SequenceData;
using Brimerel.Xcalibur.Common.Models.SequenceData.Events;
using Brimerel.Xcalibur.Common.Models.SequenceData.Models;
using Brimerel.Xcalibur.Service.Contracts.Common.Client;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.AcquisitionQueue
{
    /// <summary>
    /// Exported through MEF as IAcquisitionQueueController, so instances come from the composition
    /// container, which fills the importing constructor.
    /// </summary>
    [Export(typeof(IAcquisitionQueueController))]
    internal class AcquisitionQueueController : IAcquisitionQueueController, IDisposable
    {
        #region Fields

        /// <summary>
        /// Taken from Application.Current when the object is built. It is null when no WPF
        /// application is running, and DispatcherInvoker then either runs actions inline (unit
        /// tests) or only logs an error.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        private readonly IAcquisitionManager _acquisitionManager;
        private readonly IAuditTrailManager _auditTrailManager;
        /// <summary>
        /// Created in the constructor and handed to the model updater, so both work on one
        /// instance. The refresh methods read SequenceQueueGuids and SequenceQueueStatus from it,
        /// and the sample-changed handler writes into SequenceQueueStatus.
        /// </summary>
        private readonly AcquisitionQueueModel _model;
        private readonly IAcquisitionQueueModelUpdater _modelUpdater;
        private readonly IAcquisitionController _acquisitionController;
        private readonly IMessageBoxService _messageBoxService;
        private readonly ILogger _logger;
        private readonly IExperimentManager _experimentManager;
        private readonly ICurrentExperimentController _currentExperimentController;
        private readonly ISequenceDataClient _sequenceDataClient;
        private readonly IExperimentClient _experimentClient;
        private readonly ISequenceViewController _sequenceViewController;
        private readonly ILegacyRegistryProvider _legacyRegistryProvider;
        /// <summary>
        /// Starts true and is recomputed by SetPriorityEnable after each full list refresh;
        /// ValidatePriorityAcceptable reports on it.
        /// </summary>
        private bool _enablePriority;
        /// <summary>
        /// Root node label, used only when GetRunSequencesList has to recreate the root; null until
        /// SetAcqQueueNodeName is called.
        /// </summary>
        private string _name;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Builds the root node, subscribes to connection, queue-empty, sample, sequence-list and
        /// run events, and creates the shared model last. Each event subscription made here is
        /// removed again in Dispose.
        /// </summary>
        [ImportingConstructor]
        public AcquisitionQueueController(IAcquisitionController acquisitionController, IMessageBoxService messageBoxService,
            IAcquisitionQueueModelUpdater modelUpdater, IAcquisitionManager acquisitionManager, IAuditTrailManager auditTrailManager,
            ICurrentExperimentController currentExperimentController,
            IExperimentManager experimentManager,
            ILogger logger,
            IServiceClientFactory serviceClientFactory,
            ISequenceViewController sequenceViewController,
            ILegacyRegistryProvider legacyRegistryProvider)
        {
            _dispatcher = System.Windows.Application.Current?.Dispatcher;
            _acquisitionManager = acquisitionManager;
            _acquisitionController = acquisitionController;
            _auditTrailManager = auditTrailManager;
            _messageBoxService = messageBoxService;
            _logger = logger;
            _experimentManager = experimentManager;
            _currentExperimentController = currentExperimentController;
            _sequenceViewController = sequenceViewController;
            _legacyRegistryProvider = legacyRegistryProvider;
            // The collection holds a single root node; every other method works on
            // RunSequenceList[0].RunSamples, whose items are the per-sequence nodes.
            RunSequenceList = new ObservableBindingList<RunSequenceItemsViewModel>()
            {
                new RunSequenceItemsViewModel(AppStrings.AcquisitionQueueRootNodeName)
                {
                    IsInitiallySelected = true
                }
            };

            _acquisitionManager.RequestConnectFinishedNotification += AcquisitionManagerOnRequestConnectFinishedNotification;
            // The acquisition controller asks whether the queue is empty through this
            // subscription, whose handler returns a bool.
            _acquisitionController.IsAcqQueueEmpty += IsAcquisitionQueueEmpty;
            // The two service clients come from the factory and are kept in fields so Dispose can
            // unsubscribe from the same instances.
            _sequenceDataClient = serviceClientFactory.GetSequenceDataClient();
            _sequenceDataClient.SampleChangedEventRaised += SequenceDataClientOnSampleChanged;
            _sequenceDataClient.SequenceListChangedEventRaised += SequenceDataClientOnSequenceListChanged;
            _experimentClient = serviceClientFactory.GetExperimentClient();
            _experimentClient.ExperimentAcqRunStateChangedEventRaised += ExperimentClient_OnExperimentAcqRunStateChangedEventRaised;
            _experimentClient.ExperimentAcqRunEventNotifyEventRaised += ExperimentClient_OnExperimentAcqRunEventNotifyEventRaised;
            // Gives the experiment manager a callback that clears
            // HasShownInstrumentStandbyOffWarning, so the standby question can be asked again.
            _experimentManager.ClearHasShownInstrumentStandbyOffWarning = ClearHasShownInstrumentStandbyOffWarning;

            _model = new AcquisitionQueueModel();
            _modelUpdater = modelUpdater;
            // The updater receives the same model instance this class reads, which is how its
            // updates become visible to the refresh methods.
            modelUpdater.SetAcquisitionQueueModel(_model);
            _enablePriority = true;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// When true, DispatcherInvoker runs actions inline if there is no dispatcher, and
        /// WaitForSeqExpDeletionCompleted returns without polling.
        /// </summary>
        internal bool IsRunningInUnitTest { get; set; }

        /// <summary>
        /// Set the first time the standby question is shown so that later sequence additions skip
        /// it; cleared only through the callback given to the experiment manager.
        /// </summary>
        internal bool HasShownInstrumentStandbyOffWarning { get; private set; }

        public ObservableBindingList<RunSequenceItemsViewModel> RunSequenceList { get; }

        #endregion Properties

        #region Public Methods

        public void SetAcqQueueNodeName(string name)
        {
            _name = name;
        }

        /// <summary>
        /// An empty string means priority is allowed; otherwise the priority error text is returned
        /// for display.
        /// </summary>
        public string ValidatePriorityAcceptable()
        {
            if (_enablePriority) return string.Empty;
            return ErrorStrings.RunSequencePriorityError;
        }

        /// <summary>
        /// Disposes the updater if it implements IDisposable, then removes every handler the
        /// constructor attached, so the service clients no longer call into this object.
        /// </summary>
        public void Dispose()
        {
            (_modelUpdater as IDisposable)?.Dispose();

            _acquisitionManager.RequestConnectFinishedNotification -= AcquisitionManagerOnRequestConnectFinishedNotification;
            _acquisitionController.IsAcqQueueEmpty -= IsAcquisitionQueueEmpty;
            _sequenceDataClient.SampleChangedEventRaised -= SequenceDataClientOnSampleChanged;
            _sequenceDataClient.SequenceListChangedEventRaised -= SequenceDataClientOnSequenceListChanged;
            _experimentClient.ExperimentAcqRunStateChangedEventRaised -= ExperimentClient_OnExperimentAcqRunStateChangedEventRaised;
            _experimentClient.ExperimentAcqRunEventNotifyEventRaised -= ExperimentClient_OnExperimentAcqRunEventNotifyEventRaised;
        }

        /// <summary>
        /// Thin async wrapper; errors inside the implementation are logged there and do not surface
        /// through this task.
        /// </summary>
        public async Task DeleteSamplesOrSequences()
        {
            await DeleteSamplesOrSequencesImpl();
        }

        #endregion Public Methods

        /// <summary>
        /// Dispatcher.Invoke runs the action synchronously on the UI thread and blocks the caller
        /// until it finishes. Without a dispatcher the action runs inline only in unit tests;
        /// otherwise an error is logged and the action is dropped, so the collection edit it
        /// carried does not happen.
        /// </summary>
        private static void DispatcherInvoker(Dispatcher dispatcher, System.Action act, bool isRunningInUnitTest, ILogger logger)
        {
            if (dispatcher == null)
            {
                if (isRunningInUnitTest)
                {
                    act();
                }
                else
                {
                    logger?.LogError("AcquisitionQueueController.DispatcherInvoker: The Application.Current.Dispatcher is null");
                }
                return;
            }

            dispatcher.Invoke(act);
        }

        /// <summary>
        /// Walks backwards from the last node that existed before the call, so RemoveAt does not
        /// shift indexes not yet visited, and drops any node whose SequenceId is not in the service
        /// queue. Example: nodes A, B, C with queue A, C: index 2 keeps C, index 1 removes B, index
        /// 0 keeps A. A node whose SequenceId is Guid.Empty is removed either way, because a match
        /// and a miss both yield Guid.Empty.
        /// </summary>
        private static void RemoveSequenceFromList(IReadOnlyList<Guid> seqQueueGuids, int initialNumRunSequences,
            ObservableBindingList<RunSequenceItemsViewModel> runningSequences)
        {
            for (int i = initialNumRunSequences - 1; i >= 0; i--)
            {
                var runSeqItem = runningSequences[i];
                var runSeqItemId = runSeqItem.SequenceId;
                if (seqQueueGuids.FirstOrDefault(id => id == runSeqItemId) == Guid.Empty)
                {
                    runningSequences.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Classifies each displayed sample node against the latest service samples by Id. A node
        /// with no match is marked deleted once but counted in the returned deleted total on every
        /// call. A matched sample adds to the active, completed or pending counter by status; other
        /// statuses add to none. If latestSamples is null every node counts as deleted. Nodes are
        /// marked, not removed. Example: four nodes, service lists three (one Running, two
        /// Pending): returns 1, active 1, pending 2.
        /// </summary>
        private static int RemoveDeletedSamplesFromList(
            ObservableBindingList<RunSequenceItemsViewModel> runSamples,
            IList<SampleInformationModel> latestSamples,
            int numDeletedSamples,
            RunSequenceItemsViewModel runSeq,
            ref int numActiveSamples,
            ref int numCompletedSamples,
            ref int numPendingSamples)
        {
            foreach (var sample in runSamples)
            {
                var matchedSampleInfoSearch = latestSamples?.FirstOrDefault(s => s != null && s.Id == sample.Sample.Id);
                if (matchedSampleInfoSearch == null)
                {
                    if (!sample.IsDeleted)
                    {
                        // Deleted nodes are unchecked and locked and shown with the checkbox image
                        // and a deleted suffix. The IsDeleted guard keeps the suffix and the
                        // NumCompletedAndDeleted increment from repeating on later events.
                        sample.IsDeleted = true;
                        sample.IsChecked = false;
                        sample.IsEditable = false;
                        sample.ShowCheckBoxImage = true;
                        sample.Name = sample.Name + AppStrings.AcquisitionQueueDeletedLabel;
                        runSeq.NumCompletedAndDeleted += 1;
                    }

                    ++numDeletedSamples;
                }
                else if (matchedSampleInfoSearch.Status == SampleRunStatus.Running)
                {
                    ++numActiveSamples;
                }
                else if (matchedSampleInfoSearch.Status == SampleRunStatus.Done)
                {
                    ++numCompletedSamples;
                }
                else if (matchedSampleInfoSearch.Status == SampleRunStatus.Pending)
                {
                    ++numPendingSamples;
                }
            }

            return numDeletedSamples;
        }

        /// <remarks>
        /// Experiment.AcquisitionRunEvent. This event is run time such as start run, end run, start injection, end injection etc.
        /// </remarks>
        private void ExperimentClient_OnExperimentAcqRunEventNotifyEventRaised(object sender, ExperimentAcqRunEventNotifyEventArgs args)
        {
            // Only injection start and end refresh the node. The updater first reloads that sample
            // into the model, then the status refresh copies it into the displayed node. All other
            // run events are ignored.
            if (args.AcqRunEvent == AcquisitionRunEvent.StartInjection || args.AcqRunEvent == AcquisitionRunEvent.EndInjection)
            {
                _modelUpdater.UpdateSequenceData(args.SequenceId, args.SampleId);
                UpdateRunSamplesStatus(AcquisitionQueueUpdateType.SampleStatusChanged, args.SequenceId, args.SampleId);
            }
        }

        private void SequenceDataClientOnSampleChanged(object sender, SampleChangedEventArgs sampleChangedEventArgs)
        {
            try
            {
                // Stores the service's sequence info before refreshing, because the refresh and
                // AddInsertedSamplesToList read the sample list from SequenceQueueStatus.
                // Exceptions, including the ArgumentNullException for an empty sequence Guid, are
                // logged and rethrown to the event source.
                _model.SequenceQueueStatus[sampleChangedEventArgs.SequenceGuid] = sampleChangedEventArgs.AcqSequenceInfo;
                UpdateRunSamplesStatus(AcquisitionQueueUpdateType.SampleChanged, sampleChangedEventArgs.SequenceGuid, Guid.Empty);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex);
                throw;
            }
        }

        private void SequenceDataClientOnSequenceListChanged(object sender, SequenceListChangedEventArgs args)
        {
            try
            {
                // A true result from the updater starts the standby check. That method is async
                // void, so this handler goes on without waiting for the question or the device
                // command. The full tree refresh follows in every case.
                if (_modelUpdater.UpdateSequenceList(args.InstrumentName, args))
                {
                    HandleAutoDeviceOnIfNewSequenceAdded();
                }

                UpdateRunSamplesStatus(AcquisitionQueueUpdateType.ListChanged, Guid.Empty, Guid.Empty);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex);
                throw;
            }
        }

        private void ExperimentClient_OnExperimentAcqRunStateChangedEventRaised(object sender, ExperimentAcqRunStateChangedEventArgs e)
        {
            // Completed and Error first patch the sample node as in acquisition, then hand the
            // sample to HandleMySampleDone. Aborted only renames the node for flagged submissions.
            // Other run states do nothing.
            switch (e.AcqRunState)
            {
                case AcqusitionRunState.Completed:
                case AcqusitionRunState.Error:
                    UpdateRunSamplesStatus(AcquisitionQueueUpdateType.SampleIsInAcquiring, e.SequenceId, e.SampleId);
                    HandleMySampleDone(e.AcqRunState, e.SequenceId, e.SampleId);
                    break;
                case AcqusitionRunState.Aborted:
                    MarkAbortedSampleAsStopIfAcquireX(e.SequenceId, e.SampleId);
                    break;
            }
        }

        /// <summary>
        /// When a sample of a sequence this program submitted is done, asks the sequence view to
        /// process it as last chosen in the run dialog; when it ended in error, the sequence view
        /// shows that instead.
        /// </summary>
        private void HandleMySampleDone(AcqusitionRunState runState, Guid sequenceId, Guid sampleId)
        {
            // Sequences absent from the model or submitted by another application are ignored.
            if (!_model.SequenceQueueStatus.TryGetValue(sequenceId, out var sequence) || !sequence.ApplicationName.IsMySequence())
            {
                return;
            }

            var sample = sequence.AcquisitionSamples?.FirstOrDefault(s => s != null && s.Id == sampleId);
            // An Error run state reaches the message below only when the service already lists the
            // sample as Done. Startup and shutdown method rows are never processed.
            if (sample == null || sample.Status != SampleRunStatus.Done || sample.IsStartUpMethod || sample.IsShutDownMethod)
            {
                return;
            }

            if (runState == AcqusitionRunState.Error)
            {
                _sequenceViewController.ShowErrorMessage(string.Format(ErrorStrings.AcquisitionSampleFailedError, sample.RawFileNameFull));
                return;
            }

            // Processing options come from the last run-dialog settings stored in the registry.
            var choices = _legacyRegistryProvider.RetrieveExperimentLastSettingsFromRegistry(true);
            // EndRowNumber is the largest DisplayRowNumber in the sequence, counting null samples
            // as 0. The quantitative summary is requested only when both quantitative processing
            // and CreateSummary are set.
            _sequenceViewController.SubmitProcessing(new DataProcessSettings
            {
                RawFileNameFull = sample.RawFileNameFull,
                WorkingSequenceFileName = sequence.WorkingSequenceFileName,
                OriginalSequenceFileName = sequence.WorkingSequenceFileName, // the service keeps the file this program submitted
                CurrentRowNumber = sample.DisplayRowNumber,
                EndRowNumber = sequence.AcquisitionSamples.Max(s => s?.DisplayRowNumber ?? 0),
                IsQuantitativeProcessChecked = choices.UseQuantitativeProcess,
                IsQualitativeProcessChecked = choices.UseQualitativeProcess,
                IsReportsChecked = choices.ReportsChecked,
                IsProgramsChecked = choices.UsePrograms,
                IsQuantitativeSummaryChecked = choices.UseQuantitativeProcess && choices.CreateSummary
            });
        }

        /// <summary>
        /// Returns at once when the root has no sequence nodes. Otherwise it removes each checked
        /// item through the managers while a wait cursor shows, commits audit rows in one call and
        /// waits for the service queue to shrink. Any exception is logged and swallowed, so the
        /// caller's task completes normally, and the using block restores the cursor.
        /// </summary>
        private async Task DeleteSamplesOrSequencesImpl()
        {
            _logger?.LogInformation("AcquisitionQueueController.DeleteSamplesOrSequences: Enter");
            if (!AnySequencesInQueue())
            {
                _logger?.LogInformation("AcquisitionQueueController.DeleteSamplesOrSequences: Exit - there's no sequence");
                return;
            }

            using (new OverrideCursor(Cursors.Wait))
            {
                try
                {
                    // AnySequencesInQueue has just confirmed that the root exists and has sequence
                    // nodes.
                    var runSequences = RunSequenceList[0].RunSamples;
                    var auditRecords = new List<Tuple<string, string, string>>();
                    // The displayed sequence count is the baseline the polling compares against
                    // the service queue length after deletion.
                    var totalSequencesBeforeDeletion = runSequences?.Count ?? 0;
                    var activeAxJobId = string.Empty;
                    var numDeletedSeqExp = 0;

                    if (runSequences == null)
                    {
                        throw new Exception("sequences should not be null");
                    }

                    // Iterates over a copy, so collection changes made on the UI thread while this
                    // method awaits do not break the loop.
                    var allRunSequences = runSequences.ToList();
                    foreach (var parentSequence in allRunSequences)
                    {
                        // A checked sequence with an AutoMsJobId is removed by deleting its
                        // experiment rather than its samples. If it has a completed sample, the
                        // deletion waits until after the loop, and only the last such job id is
                        // kept, since each one overwrites activeAxJobId. Unchecked ones go on to
                        // the sample path below.
                        if (!string.IsNullOrWhiteSpace(parentSequence?.AutoMsJobId))
                        {
                            if (parentSequence.IsChecked == true)
                            {
                                if (parentSequence.HasAnyCompletedSample)
                                {
                                    // mark acquirex experiment to be deleted after Last Abort finished
                                    activeAxJobId = parentSequence.AutoMsJobId;
                                    continue;
                                }

                                await DeleteAutoMsExperiment(parentSequence.AutoMsJobId, _logger);

                                continue;
                            }
                        }

                        // Sequences with no sample nodes, with all samples completed, or already
                        // marked deleted are skipped.
                        if (parentSequence?.RunSamples == null || parentSequence.RunSamples.Count == 0 || parentSequence.IsSamplesCompleted || parentSequence.IsDeleted)
                        {
                            _logger?.LogError("AcquisitionQueueController.DeleteSamplesOrSequences: why the sequence doesn't have any samples?");
                            continue;
                        }

                        // IsChecked is nullable, so a partly checked sequence (null) takes the
                        // per-sample path. A fully checked one is removed whole only if none of
                        // its samples is running or done, and it counts toward the polling target.
                        if (parentSequence.IsChecked.HasValue && parentSequence.IsChecked == true && !parentSequence.HasActiveSample && !parentSequence.HasAnyCompletedSample)
                        {
                            _acquisitionManager?.RemoveSequence(parentSequence.SequenceId);
                            numDeletedSeqExp++;
                        }
                        else
                        {
                            // Collects sample nodes that are checked, editable, not deleted, not
                            // running or done, and not the hidden injection. A single removal and
                            // several removals use different manager calls.
                            var itemsToBeDeleted = new List<Tuple<Guid, int>>();
                            var runSamples = parentSequence.RunSamples;
                            int numSamples = runSamples?.Count ?? 0;
                            for (int i = 0; i < numSamples; ++i)
                            {
                                var runSample = runSamples[i];
                                if ((runSample.IsChecked ?? false)
                                    && runSample.IsThisSampleNode
                                    && runSample.IsEditable
                                    && !runSample.IsDeleted
                                    && runSample.Status != SampleRunStatus.Running
                                    && runSample.Status != SampleRunStatus.Done
                                    && runSample.Sample.Id != HiddenInjection.AcquisitionSampleId)
                                {
                                    itemsToBeDeleted.Add(new Tuple<Guid, int>(runSample.Sample.Id, i));
                                    // The audit row is the node's position plus one within the
                                    // sequence node, not the sample's service DisplayRowNumber.
                                    var rowNumber = i + 1;
                                    auditRecords.Add(new Tuple<string, string, string>(
                                        $"Acquisition Queue, Sequence file name: {runSample.WorkingSequenceFullFileName}, row: {rowNumber} Deleted", string.Empty,
                                        string.Empty));
                                }
                            }

                            if (itemsToBeDeleted.Count > 0)
                            {
                                if (itemsToBeDeleted.Count == 1)
                                {
                                    _acquisitionManager?.RemoveSample(parentSequence.SequenceId, itemsToBeDeleted[0].Item1);
                                }
                                else if (itemsToBeDeleted.Count > 1)
                                {
                                    _acquisitionManager?.RemoveSamples(parentSequence.SequenceId, itemsToBeDeleted.Select(item => item.Item1).ToArray());
                                }

                                // When the earlier completed or deleted nodes plus the ones just
                                // removed cover every node, the sequence itself is removed.
                                // Example: 5 nodes, 2 done, 3 removed now: 2 + 3 = 5, so
                                // RemoveSequence is called and numDeletedSeqExp grows by one.
                                if (parentSequence.NumCompletedAndDeleted + itemsToBeDeleted.Count == numSamples)
                                {
                                    // If all samples were deleted then remove the earlier removed sample and remove the sequence
                                    _acquisitionManager?.RemoveSequence(parentSequence.SequenceId);
                                    numDeletedSeqExp++;
                                }
                            }
                        }
                    }

                    // The deferred experiment is deleted now and counted. DeleteAutoMsExperiment
                    // catches its own errors, so the count grows whether or not the deletion
                    // succeeded.
                    if (!string.IsNullOrEmpty(activeAxJobId))
                    {
                        await DeleteAutoMsExperiment(activeAxJobId, _logger);
                        numDeletedSeqExp++;
                    }

                    if (auditRecords.Count > 0)
                    {
                        // A failed audit commit only shows a warning; the removals already sent to
                        // the service stay in place.
                        if (!_auditTrailManager.LogEventRecordsAndCommit(auditRecords))
                        {
                            _messageBoxService.Show(AuditTrailStrings.AuditFailureWhileLoggingEvents, AppStrings.ApplicationTitle,
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }

                    // Only removals counted in numDeletedSeqExp lower the target the polling waits
                    // for.
                    await WaitForSeqExpDeletionCompleted(totalSequencesBeforeDeletion, numDeletedSeqExp);
                }
                catch (Exception ex)
                {
                    _logger?.LogError("AcquisitionQueueController.DeleteSamplesOrSequences: " + ex.ToMessageAndCompleteStacktrace());
                }
            }

            _logger?.LogInformation("AcquisitionQueueController.DeleteSamplesOrSequences: Exit");
        }

        /// <summary>
        /// Polls the service queue until it holds no more than totalSequencesBeforeDeletion -
        /// numDeletedSeqExp sequences. For example, with 5 before and 2 deleted it stops once 3 or
        /// fewer remain. Each poll waits 2 seconds with Task.Delay, which does not block the
        /// calling thread. There are at most 30 polls, but the counter resets whenever the count drops, so
        /// a queue that keeps shrinking extends the wait. Unit tests, and a zero deleted count,
        /// skip the wait entirely.
        /// </summary>
        private async Task WaitForSeqExpDeletionCompleted(int totalSequencesBeforeDeletion, int numDeletedSeqExp)
        {
            _logger?.LogInformation(
                $"AcquisitionQueueController.WaitForSeqExpDeletionCompleted: waiting checked sequences/AX experiments to be deleted [STARTING], total sequences {totalSequencesBeforeDeletion}, deleted sequence {numDeletedSeqExp}");
            if (!IsRunningInUnitTest && numDeletedSeqExp > 0)
            {
                var shouldRemainSeqs = totalSequencesBeforeDeletion - numDeletedSeqExp;
                var prevNumSeqs = totalSequencesBeforeDeletion;
                for (int wait = 0; wait < 30; wait++)
                {
                    await Task.Delay(TimeSpan.FromSeconds(2));
                    // A null queue counts as zero sequences, which ends the wait.
                    var seqs = (await _acquisitionManager.GetSequenceQueue(string.Empty))?.Length ?? 0;
                    if (seqs <= 0 || seqs <= shouldRemainSeqs)
                    {
                        // all checked sequences and acquirex experiments have been deleted
                        _logger?.LogInformation(
                            $"AcquisitionQueueController.WaitForSeqExpDeletionCompleted: waiting checked sequences/AX experiments to be deleted [ALL COMPLETED], current # of queued sequences {seqs}");
                        break;
                    }

                    // The counter is set to 0 and then incremented by the loop, so each drop
                    // allows 29 more polls. Example: 5 before, 2 deleted, polls see 5, 4, 4: the
                    // drop to 4 restarts the counter, and the loop ends once 3 or fewer remain or
                    // the polls run out.
                    if (prevNumSeqs > seqs)
                    {
                        prevNumSeqs = seqs;
                        // restart wait counting if the number of queued sequences keep updating
                        wait = 0;
                    }
                }
            }

            _logger?.LogInformation("AcquisitionQueueController.WaitForSeqExpDeletionCompleted: waiting checked sequences/AX experiments to be deleted [END]");
        }

        /// <summary>
        /// Answers the acquisition controller's IsAcqQueueEmpty query: empty when there is no root
        /// or the root has no sequence nodes.
        /// </summary>
        private bool IsAcquisitionQueueEmpty()
        {
            return RunSequenceList == null || RunSequenceList.Count == 0 || RunSequenceList[0].RunSamples == null ||
                   RunSequenceList[0].RunSamples.Count == 0;
        }

        /// <summary>
        /// A blank job id only logs and returns. A web client exception is reported with its
        /// response content, any other exception with its message. The error is logged and shown in
        /// a message box on the UI thread, and nothing is rethrown.
        /// </summary>
        private async Task DeleteAutoMsExperiment(string autoMsJobId, ILogger logger)
        {
            var error = string.Empty;
            try
            {
                if (string.IsNullOrWhiteSpace(autoMsJobId))
                {
                    logger?.LogInformation("[DeleteAcquireXExperiment] AcquireX Jobid cannot be NULL or empty");
                    return;
                }

                logger?.LogInformation("[DeleteAcquireXExperiment] Delete Experiment AcquireX JobId " + autoMsJobId);
                await _experimentManager.Delete(autoMsJobId);
            }
            catch (Brimerel.Xcalibur.Common.Models.Exceptions.XcsWebClientException webEx)
            {
                error = webEx.GetResponseContent();
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            finally
            {
                if (!string.IsNullOrWhiteSpace(error))
                {
                    logger?.LogError(error);
                    DispatcherInvoker(_dispatcher,
                        () => { _messageBoxService.Show(error, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation); },
                        IsRunningInUnitTest, _logger);
                }
            }
        }

        private void AcquisitionManagerOnRequestConnectFinishedNotification(object sender, string errorMessage)
        {
            // After a connect request finishes, the updater reloads the model and the tree is
            // rebuilt from it. The error message argument is not read here.
            _modelUpdater.Initialize();
            UpdateRunSamplesStatus(AcquisitionQueueUpdateType.ListChanged, Guid.Empty, Guid.Empty);
        }

        /// <summary>
        /// Routes each update type to its refresh. SampleStatusChanged and SampleIsInAcquiring
        /// share one routine and differ only by isInAcquiring, which picks the active icon over the
        /// ready icon and allows the reinject suffix. Values not listed do nothing.
        /// </summary>
        private void UpdateRunSamplesStatus(AcquisitionQueueUpdateType acquisitionQueueUpdateType, Guid sequenceId, Guid sampleId)
        {
            switch (acquisitionQueueUpdateType)
            {
                case AcquisitionQueueUpdateType.ListChanged:
                    SequenceListChangedRefreshAcquisitionQueue(_name, _model.SequenceQueueGuids);
                    break;

                case AcquisitionQueueUpdateType.SampleChanged:
                    SampleChangedRefreshAcquisitionQueue(_name, _model.SequenceQueueGuids, sequenceId);
                    break;

                case AcquisitionQueueUpdateType.SampleStatusChanged:
                    SampleStatusChangedRefreshAcquisitionQueue(_name, _model.SequenceQueueGuids, sequenceId, sampleId);
                    break;

                case AcquisitionQueueUpdateType.SampleIsInAcquiring:
                    SampleStatusChangedRefreshAcquisitionQueue(_name, _model.SequenceQueueGuids, sequenceId, sampleId, true);
                    break;
            }
        }

        /// <summary>
        /// Brings one sequence node into line with the model after the service changed its samples.
        /// An empty queue only logs, but an empty sequence Guid logs and throws. Counts are taken
        /// before new samples are inserted, so inserted ones are left out of the tally and of
        /// runSamplesCount.
        /// </summary>
        private void SampleChangedRefreshAcquisitionQueue(string name, IReadOnlyList<Guid> seqQueueGuids, Guid sequenceId)
        {
            if (seqQueueGuids == null || seqQueueGuids.Count == 0)
            {
                _logger?.LogError("AcquisitionQueueController.SampleChangedRefreshAcquisitionQueue: why there is no sequence running on acquisition service");
            }

            if (sequenceId == Guid.Empty)
            {
                _logger?.LogError("AcquisitionQueueController.SampleChangedRefreshAcquisitionQueue: Sequence ID cannot be null");
                throw new ArgumentNullException(nameof(sequenceId), "Sequence ID cannot be null");
            }

            var runSequences = GetRunSequencesList(name);
            var numActiveSamples = 0;
            var numCompletedSamples = 0;
            var numPendingSamples = 0;
            var numDeletedSamples = 0;
            var runSamplesCount = 0;

            if (runSequences != null && runSequences.Count > 0)
            {
                var matchedSequenceItemSearch = runSequences.FirstOrDefault(s =>
                {
                    if (s == null)
                    {
                        _logger?.LogInformation("SampleChangedRefreshAcquisitionQueue: run sequence item is null");
                    }

                    return s != null && s.SequenceId == sequenceId;
                });
                if (matchedSequenceItemSearch != null)
                {
                    AcquisitionSequenceInfo seqInfo = null;
                    _model?.SequenceQueueStatus.TryGetValue(sequenceId, out seqInfo);
                    // If the model has no entry for the sequence, latestSamples is null and every
                    // displayed sample counts as deleted.
                    var latestSamples = seqInfo?.AcquisitionSamples;
                    var runSamples = matchedSequenceItemSearch.RunSamples;
                    if (runSamples != null && runSamples.Count > 0)
                    {
                        runSamplesCount = runSamples.Count;
                        numDeletedSamples = RemoveDeletedSamplesFromList(runSamples, latestSamples, numDeletedSamples,
                            matchedSequenceItemSearch, ref numActiveSamples, ref numCompletedSamples, ref numPendingSamples);

                        // Let's add a new sample in the sequence
                        AddInsertedSamplesToList(sequenceId, runSamples, latestSamples);
                    }
                    else
                    {
                        _logger?.LogError("SampleChangedRefreshAcquisitionQueue: why the sequence doesn't have samples");
                    }

                    // A mismatch is only logged; the flags below are still set from the counts.
                    if (runSamplesCount != (numDeletedSamples + numActiveSamples + numCompletedSamples + numPendingSamples))
                    {
                        _logger?.LogError("SampleChangedRefreshAcquisitionQueue: the number of samples not match");
                    }

                    matchedSequenceItemSearch.HasActiveSample = numActiveSamples > 0;
                    // Completed means no active sample and every counted node Done, so a deleted
                    // node keeps this false. Example: 3 nodes, 2 Done and 1 deleted gives 2 != 3,
                    // so false. The status path differs here, because it counts deleted nodes
                    // toward completion.
                    matchedSequenceItemSearch.IsSamplesCompleted = (!matchedSequenceItemSearch.HasActiveSample && numCompletedSamples == runSamplesCount);
                }
                else
                {
                    _logger?.LogError("SampleChangedRefreshAcquisitionQueue: why the sequence doesn't exist");
                }
            }
        }

        /// <summary>
        /// This function will insert and display new samples added to a sequence.
        /// NOTE: In practice, this function is checking to see every sample in the latestSamples array, if in the passed in runSamples
        ///       array, if this particular latestSample sample is not in the runSamples array, then this particular latestSample
        ///       sample will be added (inserted).
        /// </summary>
        /// <param name="sequenceId">Sequence id for this currently running (in acquisition queue) sequence with new added samples</param>
        /// <param name="runSamples">Runsequence's list of samples (which we are not currently finding new samples in)</param>
        /// <param name="latestSamples">
        ///   Samples to be added, not currently in the runsequences sample list.
        ///   This is expected to be the samples from <see cref="ISequenceDataClient.SampleChangedEventRaised"/>
        /// </param>
        private void AddInsertedSamplesToList(Guid sequenceId, ObservableBindingList<RunSequenceItemsViewModel> runSamples,
            IList<SampleInformationModel> latestSamples)
        {
            // Returns without changes when the model has no entry for the sequence.
            AcquisitionSequenceInfo seqInfo = null;
            _model?.SequenceQueueStatus.TryGetValue(sequenceId, out seqInfo);
            if (seqInfo == null)
            {
                return;
            }

            var i = 0;
            // The submission flag in OtherSequenceData decides row numbering and label for
            // inserted samples; a missing OtherSequenceData counts as unflagged.
            var isAcquireXSubmission = seqInfo.OtherSequenceData?.IsAcquireXSubmission ?? false;
            // A service sample at index i that is absent from the displayed nodes is inserted at
            // index i, so the display follows the service order as long as earlier samples are
            // already shown. Example: nodes S1, S3 and service S1, S2, S3: at i = 1 S2 is absent
            // and goes in at index 1, named Sequence Row #2 for an unflagged sequence.
            foreach (var insertedSample in latestSamples)
            {
                var foundSampleCurrentlyDisplayed = runSamples?.FirstOrDefault(s =>
                {
                    if (s == null)
                    {
                        _logger?.LogInformation("AddInsertedSamplesToList: run sample item is null");
                    }

                    // Ok, currently found matching displayed runSample for this particular insertedSample?
                    return s != null && s.Sample.Id == insertedSample.Id;
                });

                // If not found, let's add it.
                if (foundSampleCurrentlyDisplayed == null)
                {
                    // Get the latest and greatest/most up to date sample to be inserted
                    var insertedSampleLatest = _acquisitionManager.GetSampleInformation(sequenceId, insertedSample.Id).Result;

                    // The latest sample info is read synchronously from the acquisition manager;
                    // editability follows ownership of the sequence.
                    var isMySequence = seqInfo.ApplicationName.IsMySequence();
                    var rowNumber = insertedSampleLatest.DisplayRowNumber;
                    int numCompletedSamples = 0, numActiveSamples = 0;
                    var displayLabel = InjectionDisplayLabel.Reinject;
                    // Flagged submissions keep the service's DisplayRowNumber and the Reinject
                    // label; others are numbered by position (i + 1) with the Unknown label.
                    if (!isAcquireXSubmission)
                    {
                        rowNumber = i + 1;
                        displayLabel = InjectionDisplayLabel.Unknown;
                    }

                    // The counters passed by reference are local and discarded, and inserted nodes
                    // are built with the injection shown.
                    var insertSample = BuildSampleObject(sequenceId, insertedSampleLatest, seqInfo.WorkingSequenceFileName, isMySequence,
                        isAcquireXSubmission, ref rowNumber, ref numActiveSamples, ref numCompletedSamples, true,
                        displayLabel);
                    var insertLocation = i;
                    // The insert runs on the UI thread; the captured insertLocation holds the
                    // index of this pass.
                    DispatcherInvoker(_dispatcher, () =>
                    {
                        runSamples?.Insert(insertLocation, insertSample);
                    }, IsRunningInUnitTest, _logger);
                }

                // The index advances for every service sample, inserted or not, so it keeps
                // tracking the service position.
                i++;
            }
        }

        /// <summary>
        /// Copies one sample's model state into its node. Running unchecks and locks the node and
        /// marks the sequence and the root active. Done locks it, shows the done icon and marks the
        /// sequence as having a completed sample. Other statuses only replace the node's Sample.
        /// Nodes or samples that cannot be found are logged, and an empty sequence Guid throws.
        /// </summary>
        private void SampleStatusChangedRefreshAcquisitionQueue(string name, IReadOnlyList<Guid> seqQueueGuids, Guid sequenceId, Guid sampleId, bool isInAcquiring = false)
        {
            if (seqQueueGuids == null || seqQueueGuids.Count == 0)
            {
                _logger?.LogError("AcquisitionQueueController.SampleStatusChangedRefreshAcquisitionQueue: why there is no sequence running on acquisition service");
            }

            if (sequenceId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(sequenceId), "Sequence ID cannot be null");
            }

            var runSequences = GetRunSequencesList(name);
            if (runSequences != null && runSequences.Count > 0)
            {
                var matchedSequenceItemSearch = runSequences.FirstOrDefault(s =>
                {
                    if (s == null)
                    {
                        _logger?.LogInformation("SampleStatusChangedRefreshAcquisitionQueue: run sequence item is null, " + (isInAcquiring ? "SampleIsInAcquiring" : "SampleStatusChanged"));
                    }

                    return s != null && s.SequenceId == sequenceId;
                });
                if (matchedSequenceItemSearch != null)
                {
                    var runSamples = matchedSequenceItemSearch.RunSamples;
                    // Zero when the sequence node has no sample list.
                    var runSamplesCount = runSamples?.Count > 0 ? runSamples.Count : 0;
                    if (runSamplesCount > 0)
                    {
                        var matchedSampleSearch = runSamples?.FirstOrDefault(s =>
                        {
                            if (s == null)
                            {
                                _logger?.LogInformation("SampleStatusChangedRefreshAcquisitionQueue: Run Sample item is null, " + (isInAcquiring ? "SampleIsInAcquiring" : "SampleStatusChanged"));
                            }
                            return s != null && s.Sample.Id == sampleId;
                        });

                        if (matchedSampleSearch != null)
                        {
                            var selectedSampleInfo = _model.SequenceQueueStatus[sequenceId].AcquisitionSamples.FirstOrDefault(s =>
                            {
                                if (s == null)
                                {
                                    _logger?.LogInformation("SampleStatusChangedRefreshAcquisitionQueue: AcquisitionSamples is null, " + (isInAcquiring ? "SampleIsInAcquiring" : "SampleStatusChanged"));
                                }
                                return s != null && s.Id == sampleId;
                            });
                            if (selectedSampleInfo != null)
                            {
                                // Replacing Sample with the model object keeps later reads of
                                // Sample.Status and DisplayLabel current.
                                matchedSampleSearch.Sample = selectedSampleInfo;
                                var runSeqVM = RunSequenceList[0];
                                if (selectedSampleInfo.Status == SampleRunStatus.Running)
                                {
                                    matchedSampleSearch.Status = SampleRunStatus.Running;
                                    matchedSampleSearch.IsChecked = false;
                                    matchedSampleSearch.IsEditable = false;
                                    // In acquisition the active icon is shown; for a plain status
                                    // change the ready icon is shown.
                                    matchedSampleSearch.SampleStateImagePath = isInAcquiring ? "/Resources/images/SampleActive.bmp" : "/Resources/images/SampleReady.bmp";

                                    matchedSequenceItemSearch.HasActiveSample = runSeqVM.HasActiveSample = true;
                                    // The reinject suffix is added only on the in-acquisition path
                                    // and only for samples labelled Reinject.
                                    if (isInAcquiring && matchedSampleSearch.Sample.DisplayLabel == InjectionDisplayLabel.Reinject)
                                    {
                                        matchedSampleSearch.Name += AppStrings.AcquisitionQueueReinjectLabel;
                                    }
                                }
                                else if (selectedSampleInfo.Status == SampleRunStatus.Done)
                                {
                                    // Recording whether the node was already Done keeps repeated
                                    // Done events from counting the same sample twice in
                                    // NumCompletedAndDeleted.
                                    var wasAlreadyDone = matchedSampleSearch.Status == SampleRunStatus.Done;
                                    matchedSampleSearch.Status = SampleRunStatus.Done;
                                    matchedSampleSearch.ShowCheckBoxImage = true;
                                    matchedSampleSearch.IsChecked = false;
                                    matchedSampleSearch.IsEditable = false;
                                    matchedSampleSearch.SampleStateImagePath = "/Resources/images/SampleDoneEmpty.bmp";
                                    if (!wasAlreadyDone)
                                    {
                                        matchedSequenceItemSearch.NumCompletedAndDeleted += 1;
                                    }
                                    matchedSequenceItemSearch.HasAnyCompletedSample = true;
                                    // Both the sequence and the root lose their active flag once a
                                    // sample finishes.
                                    matchedSequenceItemSearch.HasActiveSample = runSeqVM.HasActiveSample = false;
                                }
                                // Assigns IsExpanded its own value; any refresh this causes comes
                                // from the property setter.
                                runSeqVM.IsExpanded = runSeqVM.IsExpanded;
                                matchedSequenceItemSearch.IsExpanded = matchedSequenceItemSearch.IsExpanded;
                            }
                            else
                            {
                                _logger?.LogError("SampleStatusChangedRefreshAcquisitionQueue: why the sample doesn't exist?");
                            }
                        }
                    }
                    else
                    {
                        _logger?.LogError("SampleStatusChangedRefreshAcquisitionQueue: why the sequence doesn't have samples?");
                    }

                    // Here completed and deleted nodes together must equal the node count.
                    // Example: 4 nodes, 3 Done and 1 deleted, none active: 4 == 4, so the sequence
                    // counts as completed.
                    matchedSequenceItemSearch.IsSamplesCompleted = (!matchedSequenceItemSearch.HasActiveSample && matchedSequenceItemSearch.NumCompletedAndDeleted == runSamplesCount);
                }
                else
                {
                    _logger?.LogError("SampleStatusChangedRefreshAcquisitionQueue: why the sequence doesn't exist?");
                }
            }
        }

        /// <summary>
        /// Rebuilds the sequence nodes from the model after the queue changed. An empty queue
        /// clears RunSequenceList, root included, and GetRunSequencesList recreates the root on the
        /// next refresh. Otherwise stale nodes are removed, new sequences are built with all their
        /// samples and placed at their queue index, and existing nodes are left as they are.
        /// Priority and root state are then recomputed.
        /// </summary>
        private void SequenceListChangedRefreshAcquisitionQueue(string name, IReadOnlyList<Guid> seqQueueGuids)
        {
            if (seqQueueGuids == null || seqQueueGuids.Count == 0)
            {
                // No sequences in the acquisition queue, clear list of sequences.
                DispatcherInvoker(_dispatcher, () =>
                {
                    RunSequenceList.Clear();
                }, IsRunningInUnitTest, _logger);
                return;
            }

            var runningSequences = GetRunSequencesList(name);
            // The count is taken before removal; RemoveSequenceFromList starts from this index.
            var initialNumRunSequences = runningSequences.Count;
            var hasActiveSample = false;

            DispatcherInvoker(_dispatcher, () =>
            {
                RemoveSequenceFromList(seqQueueGuids, initialNumRunSequences, runningSequences);
            }, IsRunningInUnitTest, _logger);

            var queueCount = seqQueueGuids.Count;
            _logger?.LogInformation($"SequenceListChangedRefreshAcquisitionQueue: queueCount = {queueCount}");
            // Walks the service queue in order so each new node can be placed at the same index it
            // has in the queue.
            for (int pos = 0; pos < seqQueueGuids.Count; pos++)
            {
                var seqId = seqQueueGuids[pos];
                var seqItemVm = runningSequences.FirstOrDefault(s =>
                {
                    if (s == null)
                    {
                        _logger?.LogInformation("SequenceListChangedRefreshAcquisitionQueue: run sequence item is null");
                    }
                    return s != null && s.SequenceId == seqId;
                });
                if (seqItemVm == null)
                {
                    #region Create run sequence view model
                    AcquisitionSequenceInfo sequenceInfo = null;
                    // Samples, ownership and the submission flag of a new sequence all come from
                    // this model entry.
                    _model?.SequenceQueueStatus.TryGetValue(seqId, out sequenceInfo);

                    var samples = sequenceInfo.AcquisitionSamples;
                    var isMySequence = sequenceInfo.ApplicationName.IsMySequence();

                    // Own sequences get the owner label; others show the application name in
                    // brackets, or the unknown-name text when the name is empty.
                    var sequenceOwnerAndName = isMySequence
                        ? AppStrings.HomePageSequenceOwnerLabel
                        : string.IsNullOrEmpty(sequenceInfo.ApplicationName)
                            ? $"[{AppStrings.UnknownAppName}]"
                            : $"[{sequenceInfo.ApplicationName}]";

                    var isAcquireXSequence = sequenceInfo.OtherSequenceData?.IsAcquireXSubmission ?? false;
                    // Own flagged submissions get an extra bracketed tag.
                    if (isMySequence && isAcquireXSequence)
                    {
                        sequenceOwnerAndName += "[AcquireX]";
                    }

                    // The node is named label, dash, working sequence file. Only own sequences are
                    // editable, and only flagged submissions carry a job id, which the delete path
                    // uses.
                    seqItemVm = new RunSequenceItemsViewModel(sequenceOwnerAndName + "-" + sequenceInfo.WorkingSequenceFileName)
                    {
                        SequenceId = seqId,
                        IsEditable = isMySequence,
                        IsStdXcaliburSequence = true,
                        AutoMsJobId = isAcquireXSequence ? sequenceInfo.OtherSequenceData?.ExperimentJobId ?? string.Empty : string.Empty
                    };
                    var rowNumber = 0;
                    int numCompletedSamples = 0, numActiveSamples = 0;
                    var samplesList = seqItemVm.RunSamples;

                    // Labels are adjusted first because BuildSampleObject turns Reinject and Abort
                    // labels into name suffixes.
                    AdjustDisplayLabel(samples);
                    foreach (var sample in samples)
                    {
                        // Each sample is numbered from its service DisplayRowNumber, and this
                        // assignment replaces the increment BuildSampleObject made on the previous
                        // pass. The hidden injection sample is built with its injection hidden.
                        rowNumber = sample.DisplayRowNumber;
                        var runSampleViewModel = BuildSampleObject(seqId, sample, sequenceInfo.WorkingSequenceFileName, isMySequence, isAcquireXSequence,
                            ref rowNumber, ref numActiveSamples, ref numCompletedSamples,
                            (sample.Id != HiddenInjection.AcquisitionSampleId), sample.DisplayLabel);
                        // The new node is not in the displayed tree yet, so its samples are added
                        // without the dispatcher.
                        samplesList.Add(runSampleViewModel);
                    }
                    seqItemVm.HasActiveSample = numActiveSamples > 0;
                    seqItemVm.HasAnyCompletedSample = numCompletedSamples > 0;

                    // Sets the sequence node's sample icons for its current expanded state.
                    seqItemVm.RefreshSampleStateImagePath(seqItemVm.IsExpanded);

                    if (seqItemVm.HasActiveSample)
                    {
                        hasActiveSample = true;
                    }

                    // Adds the node on the UI thread and moves it to its queue index. Example:
                    // nodes A, C and queue A, B, C: at pos 1 B is appended at index 2 and then
                    // moved to index 1.
                    var actual = pos;
                    DispatcherInvoker(_dispatcher, () =>
                    {
                        runningSequences.Add(seqItemVm);
                        var newPos = runningSequences.IndexOf(seqItemVm);
                        if (newPos != actual)
                        {
                            runningSequences.Move(newPos, actual);
                        }
                    }, IsRunningInUnitTest, _logger);
                    #endregion
                }
                else if (seqItemVm.HasActiveSample)
                {
                    // An existing node that is running keeps the root's active flag set.
                    hasActiveSample = true;
                }
            }

            // Priority is recomputed from the final node order.
            SetPriorityEnable(runningSequences);
            // For now, there's always one and only one node in the collection.
            var runSeqVM = RunSequenceList[0];
            // Reinitialises the root and sets its active flag from all sequences seen in this
            // pass.
            runSeqVM.Initialize();
            runSeqVM.HasActiveSample = hasActiveSample;
            runSeqVM.IsExpanded = runSeqVM.IsExpanded;
        }

        /// <summary>
        /// Priority is allowed when at most one sequence is queued. Otherwise the nodes after the
        /// first are scanned: a null node allows it, nodes with a job id are skipped, and the first
        /// node without one decides. That node refuses priority when its file name is the startup
        /// or shutdown method, compared in lower case. If every later node has a job id, priority
        /// stays disabled. Example: a name ending in \StartupMethod.sld gives startupmethod.sld and
        /// disables priority.
        /// </summary>
        private void SetPriorityEnable(ObservableBindingList<RunSequenceItemsViewModel> runningSequences)
        {
            var enabled = false;
            if (runningSequences.Count <= 1)
            {
                enabled = true;
            }
            else
            {
                for (int i = 0; i < runningSequences.Count; ++i)
                {
                    if (i != 0)
                    {
                        var item = runningSequences[i];
                        if (item == null)
                        {
                            enabled = true;
                            break;
                        }

                        // asset no same as startup.SLD
                        if (string.IsNullOrEmpty(item.AutoMsJobId))
                        {
                            var name = Path.GetFileName(item.Name).ToLower();
                            if (name.Equals("startupmethod.sld") || name.Equals("shutdownmethod.sld"))
                            {
                                enabled = false;
                                break;
                            }

                            enabled = true;
                            break;
                        }
                    }
                }
            }

            _enablePriority = enabled;
        }

        /// <summary>
        /// Marks the earlier injections of a reinjected sample, and the last aborted injection, with the abort label.
        /// </summary>
        private void AdjustDisplayLabel(IList<SampleInformationModel> samples)
        {
            // Changes the model's sample objects in place, so the labels also stay in
            // SequenceQueueStatus. For each Reinject sample, every earlier entry with the same
            // InjectionId becomes Abort. Example: two entries for one injection, the second
            // labelled Reinject: the first becomes Abort.
            for (int i = 0; i < samples.Count; i++)
            {
                var sample = samples[i];
                if (sample.DisplayLabel == InjectionDisplayLabel.Reinject && i > 0)
                {
                    for (int j = i - 1; j >= 0; --j)
                    {
                        if (samples[j]?.InjectionId == sample.InjectionId)
                        {
                            samples[j].DisplayLabel = InjectionDisplayLabel.Abort;
                        }
                    }
                }
            }

            // When nothing is running, the last Done sample is labelled Abort only if the manager
            // reports a pause, read synchronously, and the current experiment's matching injection
            // is Aborted.
            var lastStartedSample = samples.LastOrDefault(s => s.Status == SampleRunStatus.Running);
            if (lastStartedSample == null)
            {
                lastStartedSample = samples.LastOrDefault(s => s.Status == SampleRunStatus.Done);
                if (lastStartedSample != null && _acquisitionManager.IsPaused().Result)
                {
                    var injections = _currentExperimentController?.CurrentExperiment?.Injections;
                    var injection = injections?.FirstOrDefault(i => i != null && i.Id == lastStartedSample.InjectionId);
                    if (injection != null && injection.Status == InjectionStatus.Aborted)
                    {
                        lastStartedSample.DisplayLabel = InjectionDisplayLabel.Abort;
                    }
                }
            }
        }

        private ObservableBindingList<RunSequenceItemsViewModel> GetRunSequencesList(string name)
        {
            // Repairs the root on the UI thread before returning its sequence nodes: adds it when
            // the list is empty, replaces a null root, or gives it an empty sample list.
            DispatcherInvoker(_dispatcher, () =>
            {
                if (RunSequenceList.Count == 0)
                {
                    RunSequenceList.Add(new RunSequenceItemsViewModel(name)
                    {
                        IsInitiallySelected = true
                    });
                }
                else if (RunSequenceList[0] == null)
                {
                    RunSequenceList[0] = new RunSequenceItemsViewModel(name)
                    {
                        IsInitiallySelected = true
                    };
                }
                else if (RunSequenceList[0].RunSamples == null)
                {
                    RunSequenceList[0].RunSamples = new ObservableBindingList<RunSequenceItemsViewModel>();
                }
            }, IsRunningInUnitTest, _logger);

            return RunSequenceList[0].RunSamples;
        }

        /// <summary>
        /// Returns false, and logs an error, when there is no root; otherwise returns true only if
        /// the root has at least one sequence node.
        /// </summary>
        private bool AnySequencesInQueue()
        {
            if (RunSequenceList == null || RunSequenceList.Count == 0 || RunSequenceList[0] == null)
            {
                _logger?.LogError("AcquisitionQueueController.AnySequencesInQueue: why the sequence doesn't exist?");
                return false;
            }

            var seq = RunSequenceList[0].RunSamples;
            return seq != null && seq.Count != 0;
        }

        /// <summary>
        /// Builds one sample node. Done samples labelled Reinject get the reinject suffix, and
        /// Abort samples of any status get the stop suffix. Startup and shutdown methods get fixed
        /// names and RowNum 0 and leave rowNum unchanged; other samples are named Sequence Row #n
        /// and advance rowNum by one. Example: rowNum 3, Done, Reinject gives Sequence Row #3 with
        /// the reinject suffix, RowNum 3, and rowNum 4 afterwards.
        /// </summary>
        private RunSequenceItemsViewModel BuildSampleObject(Guid seqId, IAcquisitionSampleStatusInfo sampleStatusInfo, string fileName,
            bool isEditable, bool isAcquireXExperiment, ref int rowNum, ref int numActiveSamples, ref int numCompletedSamples, bool isInjectionVisible,
            InjectionDisplayLabel injDisplayLabel)
        {
            string nodeName;
            var sampleRowNumber = 0;
            var suffix = string.Empty;

            if (sampleStatusInfo.Status == SampleRunStatus.Done && injDisplayLabel == InjectionDisplayLabel.Reinject)
            {
                suffix = AppStrings.AcquisitionQueueReinjectLabel;
            }
            else if (injDisplayLabel == InjectionDisplayLabel.Abort)
            {
                suffix = AppStrings.AcquisitionQueueStopLabel;
            }
            if (sampleStatusInfo.IsStartUpMethod)
            {
                nodeName = "Startup Method" + suffix;
            }
            else if (sampleStatusInfo.IsShutDownMethod)
            {
                nodeName = "Shutdown Method" + suffix;
            }
            else
            {
                sampleRowNumber = rowNum;
                nodeName = string.Format("Sequence Row #{0}{1}", rowNum++, suffix);
            }

            var runSampleViewModel = new RunSequenceItemsViewModel(nodeName)
            {
                Status = sampleStatusInfo.Status,
                IsThisSampleNode = true,
                Sample = sampleStatusInfo,
                SequenceId = seqId,
                WorkingSequenceFullFileName = fileName,
                IsEditable = isEditable,
                IsStdXcaliburSequence = !isAcquireXExperiment,
                RowNum = sampleRowNumber,
                ShowInjection = isInjectionVisible,
            };

            // Running samples add to the active count and get the active icon. Done samples add to
            // the completed count, show the done icon and checkbox image, and become read-only
            // whatever isEditable was.
            if (sampleStatusInfo.Status == SampleRunStatus.Running)
            {
                numActiveSamples++;
                runSampleViewModel.SampleStateImagePath = "/Resources/images/SampleActive.bmp";
            }
            else if (sampleStatusInfo.Status == SampleRunStatus.Done)
            {
                numCompletedSamples++;
                runSampleViewModel.ShowCheckBoxImage = true;
                runSampleViewModel.SampleStateImagePath = "/Resources/images/SampleDoneEmpty.bmp";
                runSampleViewModel.IsEditable = false;
            }

            return runSampleViewModel;
        }

        /// <summary>
        /// Invoked by the experiment manager through the delegate set in the constructor.
        /// </summary>
        private void ClearHasShownInstrumentStandbyOffWarning()
        {
            HasShownInstrumentStandbyOffWarning = false;
        }

        /// <summary>
        /// Acts only when an instrument is in standby or off. With automatic device-on disabled,
        /// the Yes/No question is shown once until the flag is cleared, and the flag is set before
        /// the question appears. With automatic device-on enabled, or after a Yes answer, the
        /// turn-on command runs on a thread-pool thread. Without a prompt, result stays No, so
        /// later additions do nothing while automatic device-on is off.
        /// </summary>
        private async void HandleAutoDeviceOnIfNewSequenceAdded()
        {
            var result = MessageBoxResult.No;

            if (_acquisitionManager.AreAnyInstrumentsInStandByOff(out _))
            {
                if (!_acquisitionController.IsAutomaticDevicesOn && !HasShownInstrumentStandbyOffWarning)
                {
                    HasShownInstrumentStandbyOffWarning = true;
                    _logger?.LogInformation("Show warning message for instrument is on standby or off");

                    // The message box is shown through WpfUtils.SafeInvoke, and its answer is kept
                    // in result.
                    WpfUtils.SafeInvoke(() => result =
                        _messageBoxService.Show(ErrorStrings.InstrumentNotOnError, AppStrings.ApplicationTitle,
                            MessageBoxButton.YesNo, MessageBoxImage.Question));
                }

                if (_acquisitionController.IsAutomaticDevicesOn || result == MessageBoxResult.Yes)
                {
                    await Task.Run(() => _acquisitionController.TurnDevicesOnCommand.Execute(this)).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// For to update sequence samples after the last abort finished
        /// </summary>
        private void MarkAbortedSampleAsStopIfAcquireX(Guid lastAbortSequenceId, Guid lastAbortSampleId)
        {
            AcquisitionSequenceInfo seqInfo = null;
            _model?.SequenceQueueStatus.TryGetValue(lastAbortSequenceId, out seqInfo);
            // Comparing against true also returns when the model entry or its other sequence data
            // is absent.
            if (seqInfo?.OtherSequenceData?.IsAcquireXSubmission != true)
            {
                return;
            }

            var sequences = GetRunSequencesList(_name);
            if (sequences != null && sequences.Count > 0)
            {
                var sequenceItemVM = sequences.FirstOrDefault(s =>
                {
                    if (s == null)
                    {
                        _logger?.LogInformation("MarkAbortedSampleAsStopIfAcquireX: run sequence item is null");
                    }

                    return s != null && s.SequenceId == lastAbortSequenceId;
                });
                if (sequenceItemVM != null)
                {
                    var sampleVM = sequenceItemVM.RunSamples?.FirstOrDefault(s =>
                    {
                        if (s == null)
                        {
                            _logger?.LogInformation("MarkAbortedSampleAsStopIfAcquireX: run sample item is null");
                        }

                        return s != null && s.Sample.Id == lastAbortSampleId;
                    });
                    if (sampleVM != null)
                    {
                        // The name is rebuilt from the node's stored RowNum, so any earlier suffix
                        // is replaced by the stop suffix.
                        var rowMessage = sampleVM.Sample?.IsStartUpMethod == true
                            ? "Startup Method" + AppStrings.AcquisitionQueueStopLabel
                            : sampleVM.Sample?.IsShutDownMethod == true
                                ? "Shutdown Method" + AppStrings.AcquisitionQueueStopLabel
                                : string.Format("Sequence Row #{0}{1}", sampleVM.RowNum, AppStrings.AcquisitionQueueStopLabel);

                        // Renamed on the UI thread. A sequence node that cannot be found is
                        // skipped without a log entry, while a sample that cannot be found is
                        // logged.
                        DispatcherInvoker(_dispatcher,
                            () => { sampleVM.Name = rowMessage; },
                            IsRunningInUnitTest, _logger);
                    }
                    else
                    {
                        _logger?.LogError($"[AcquisitionQueueController.{nameof(MarkAbortedSampleAsStopIfAcquireX)}] The last aborted sample not found ");
                    }
                }
            }
        }
    }
}
