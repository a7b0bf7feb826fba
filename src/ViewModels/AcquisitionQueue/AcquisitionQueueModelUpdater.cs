using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.Framework.Extensions;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Client;
using BrimerelFisher.Xcalibur.HomePage.Models.AcquisitionInformation;
using BrimerelFisher.Xcalibur.Service.Contract;
using Brimerel.Xcalibur.Common.Models.SequenceData.Events;
using Brimerel.Xcalibur.Common.Models.SequenceData.Models;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.AcquisitionQueue
{
    /// <summary>
    /// Keeps one AcquisitionQueueModel current from the acquisition manager;
    /// SetAcquisitionQueueModel must run before any other member, since every method reads _model
    /// without a null check.
    /// </summary>
    [Export(typeof(IAcquisitionQueueModelUpdater))]
    class AcquisitionQueueModelUpdater : DisposableObject, IAcquisitionQueueModelUpdater
    {
        private readonly IAcquisitionManager _acquisitionManager;
        private readonly ILogger _logger;
        /// <summary>
        /// Sequence count from the last Initialize or UpdateSequenceList; UpdateSequenceList
        /// compares against it to decide whether to rebuild.
        /// </summary>
        private int _numberOfSequences;
        private AcquisitionQueueModel _model;

        [ImportingConstructor]
        public AcquisitionQueueModelUpdater(IAcquisitionManager acquisitionManager, ILogger logger)
        {
            _acquisitionManager = acquisitionManager;
            _logger = logger;
        }

        public void SetAcquisitionQueueModel(AcquisitionQueueModel model)
        {
            _model = model;
        }

        public void Initialize()
        {
            try
            {
                if (_acquisitionManager.IsConnected)
                {
                    // Blocks on the task through Result; a faulted call throws an
                    // AggregateException, which the catch below logs, leaving the model and the
                    // stored count unchanged.
                    var sequenceIds = _acquisitionManager.GetSequenceQueue("").Result;
                    var numberSequences = sequenceIds?.Length ?? 0;

                    // Delete all sequences from the sequence status list
                    if (sequenceIds == null || numberSequences == 0)
                    {
                        _model.ClearAll();
                    }
                    else if (numberSequences > 0)
                    {
                        BuildAcquisitionQueue(sequenceIds, _model.SequenceQueueStatus, _model.SequenceQueueGuids);
                    }

                    // Stored only while connected, so when disconnected the previous count is
                    // kept.
                    _numberOfSequences = numberSequences;
                }
            }
            catch (Exception exception)
            {
                _logger?.LogError("AcquisitionQueueModelUpdater.Initialize: exception - " + exception.ToMessageAndCompleteStacktrace());
            }
        }

        public void UpdateSequenceData(Guid sequenceId, Guid sampleId)
        {
            try
            {
                // if sampleId is empty Guid, it means the entire sequence status is updated
                if (sampleId == Guid.Empty)
                {
                    // A whole-sequence refresh overwrites or adds the entry, but does not add the
                    // id to SequenceQueueGuids, so a sequence not already listed is stored without
                    // appearing in the ordered list.
                    var sequence = _acquisitionManager.GetSequenceInfo(sequenceId, string.Empty).Result;
                    _model.SequenceQueueStatus[sequenceId] = sequence;
                }
                else
                {
                    // The dictionary indexer throws KeyNotFoundException for an unknown sequence
                    // id; the catch logs it, so the null branch below only covers an entry stored
                    // as null.
                    var sequence = _model.SequenceQueueStatus[sequenceId];
                    var samplesNumber = sequence?.AcquisitionSamples?.Count ?? 0;

                    if (sequence != null)
                    {
                        var sampleInfo = _acquisitionManager.GetSampleInformation(sequenceId, sampleId).Result;

                        if (sequence.AcquisitionSamples != null && sequence.AcquisitionSamples.Count > 0)
                        {
                            var samples = sequence.AcquisitionSamples;

                            // Replaces only the first sample with a matching id; when no sample
                            // matches, the fetched information is discarded.
                            for (var i = 0; i < samplesNumber; i++)
                            {
                                if (samples[i].Id == sampleId)
                                {
                                    samples[i] = sampleInfo;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            _logger?.LogError("AcquisitionQueueModelUpdater.UpdateSequenceData: sequence.AcquisitionSamples doesn't exist or empty list");
                        }
                    }
                    else
                    {
                        _logger?.LogError("AcquisitionQueueModelUpdater.UpdateSequenceData: _model.SequenceQueueStatus[sequenceId] doesn't exist");
                    }
                }
            }
            catch (Exception exception)
            {
                _logger?.LogError("AcquisitionQueueModelUpdater.UpdateSequenceData: exception - " + exception.ToMessageAndCompleteStacktrace());
            }
        }

        /// <summary>
        /// Returns true only when the queue was rebuilt with more sequences than before, for
        /// example 2 to 3; a shrink from 3 to 2 also rebuilds but returns false.
        /// </summary>
        public bool UpdateSequenceList(string instrumentName, SequenceListChangedEventArgs args)
        {
            var cleared = false;

            try
            {
                var sequenceIds = args.SequenceIds;
                var numberSequences = sequenceIds?.Length ?? 0;

                // The model is rebuilt when the count or the queued ids changed; an unchanged
                // list is only logged.
                if (sequenceIds == null || numberSequences == 0)
                {
                    _model.ClearAll();
                }
                else if (_numberOfSequences != numberSequences || !sequenceIds.SequenceEqual(_model.SequenceQueueGuids))
                {
                    _model.ClearAll();

                    var statusDictionary = _model.SequenceQueueStatus;
                    var statusList       = _model.SequenceQueueGuids;

                    foreach (var (first, second) in args.sequenceInfoList)
                    {
                        // Sequences without a sample list are left out of both the dictionary and
                        // the ordered list, yet still count toward _numberOfSequences.
                        if (second?.AcquisitionSamples == null)
                        {
                            continue;
                        }

                        statusDictionary[first] = second;
                        statusList.Add(first);
                    }

                    if (numberSequences > _numberOfSequences)
                    {
                        cleared = true;
                    }
                }
                else if (_numberOfSequences != 0 && numberSequences == _numberOfSequences)
                {
                    _logger?.LogError("AcquisitionQueueModelUpdater.UpdateSequenceList: The number of sequences are same (not changed)");
                }

                // Skipped when an exception is thrown, so the next event compares against the old
                // count and rebuilds again.
                _numberOfSequences = numberSequences;
            }
            catch (Exception exception)
            {
                _logger?.LogError("AcquisitionQueueModelUpdater.UpdateSequenceList: exception - " + exception.ToMessageAndCompleteStacktrace());
            }

            return cleared;
        }

        /// <summary>
        /// Clears and refills both collections so the order of SequenceQueueGuids follows
        /// acquisitionGuids; entries whose info or samples are null are dropped.
        /// </summary>
        private void BuildAcquisitionQueue(Guid[] acquisitionGuids, Dictionary<Guid, AcquisitionSequenceInfo> seqQueueStatus, List<Guid> sequenceQueueGuids)
        {
            seqQueueStatus.Clear();
            sequenceQueueGuids.Clear();

            foreach (var guid in acquisitionGuids)
            {
                var sequence = _acquisitionManager.GetSequenceInfo(guid, string.Empty).Result;
                if (sequence?.AcquisitionSamples != null)
                {
                    seqQueueStatus[guid] = sequence;
                    sequenceQueueGuids.Add(guid);
                }
            }
        }
    }
}
