// Stand-in for the acquisition service (not available here); see README.md. It is not rebuilt:
// it keeps the queued sequences and the experiment jobs it is given, answers from them, and
// raises the events of the real service when its methods are called. What the real service does
// by itself (a sample starts or ends) is driven through the Simulate... methods.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Constants;
using Brimerel.Xcalibur.Common.Models.SequenceData.Models;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquisition
{
    /// <summary>
    /// The state of the simulated acquisition service that the acquisition manager and the service
    /// clients share: the acquisition queue, the run state and the experiment jobs.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class AcquisitionService
    {
        private readonly object _lock = new object();
        private readonly List<QueuedSequence> _queue = new List<QueuedSequence>();
        private readonly List<ExperimentJob> _jobs = new List<ExperimentJob>();
        private bool _isPaused;

        /// <summary>
        /// Sequences were added to or removed from the queue of the instrument (argument).
        /// </summary>
        public event EventHandler<string> SequenceListChanged;

        /// <summary>
        /// The samples of the queued sequence (argument) changed.
        /// </summary>
        public event EventHandler<Guid> SampleChanged;

        /// <summary>
        /// The run state changed; the new state is <see cref="RunState"/>.
        /// </summary>
        public event EventHandler<RunStateModelInfo> RunStateChanged;

        /// <summary>
        /// The acquisition was paused (true) or resumed (false).
        /// </summary>
        public event EventHandler<bool> PausedChanged;

        /// <summary>
        /// The state of the last sample that ran; null when nothing has run.
        /// </summary>
        public RunStateModelInfo RunState { get; private set; }

        public bool IsPaused
        {
            get
            {
                lock (_lock)
                {
                    return _isPaused;
                }
            }
        }

        /// <summary>
        /// The sequence the running sample belongs to.
        /// </summary>
        public string InProcessSeqFile { get; private set; }

        public string LastCompletedSeqFile { get; private set; }

        public string LastCompletedRawFile { get; private set; }

        /// <summary>
        /// Pauses or resumes the acquisition; raises <see cref="PausedChanged"/> when that changes it.
        /// </summary>
        public void SetPaused(bool isPaused)
        {
            lock (_lock)
            {
                if (_isPaused == isPaused)
                {
                    return;
                }

                _isPaused = isPaused;
            }

            PausedChanged?.Invoke(this, isPaused);
        }

        /// <summary>
        /// Queues the sequence for the instrument and returns its id.
        /// </summary>
        public Guid AddSequence(string instrumentName, AcquisitionSequenceInfo sequence)
        {
            var id = Guid.NewGuid();
            lock (_lock)
            {
                _queue.Add(new QueuedSequence(id, instrumentName ?? string.Empty, Copy(sequence)));
            }

            SequenceListChanged?.Invoke(this, instrumentName ?? string.Empty);
            return id;
        }

        /// <summary>
        /// Removes the sequence from the queue; false when it is not queued.
        /// </summary>
        public bool RemoveSequence(Guid sequenceId)
        {
            QueuedSequence queued;
            lock (_lock)
            {
                queued = _queue.FirstOrDefault(q => q.Id == sequenceId);
                if (queued == null)
                {
                    return false;
                }

                _queue.Remove(queued);
            }

            SequenceListChanged?.Invoke(this, queued.InstrumentName);
            return true;
        }

        /// <summary>
        /// Removes the samples from the queued sequence; false when the sequence is not queued.
        /// </summary>
        public bool RemoveSamples(Guid sequenceId, IEnumerable<Guid> sampleIds)
        {
            var ids = new HashSet<Guid>(sampleIds);
            lock (_lock)
            {
                var queued = _queue.FirstOrDefault(q => q.Id == sequenceId);
                if (queued == null)
                {
                    return false;
                }

                queued.Sequence.AcquisitionSamples.RemoveAll(sample => ids.Contains(sample.Id));
            }

            SampleChanged?.Invoke(this, sequenceId);
            return true;
        }

        /// <summary>
        /// The ids of the queued sequences of the instrument in queue order; all instruments when
        /// the name is empty.
        /// </summary>
        public Guid[] GetSequenceIds(string instrumentName)
        {
            lock (_lock)
            {
                return _queue
                    .Where(q => string.IsNullOrEmpty(instrumentName) || q.InstrumentName == instrumentName)
                    .Select(q => q.Id)
                    .ToArray();
            }
        }

        /// <summary>
        /// The queued sequences of the instrument with their ids, in queue order (copies).
        /// </summary>
        public IList<(Guid, AcquisitionSequenceInfo)> GetSequences(string instrumentName)
        {
            lock (_lock)
            {
                return _queue
                    .Where(q => string.IsNullOrEmpty(instrumentName) || q.InstrumentName == instrumentName)
                    .Select(q => (q.Id, Copy(q.Sequence)))
                    .ToList();
            }
        }

        /// <summary>
        /// A copy of the queued sequence; null when it is not queued.
        /// </summary>
        public AcquisitionSequenceInfo GetSequence(Guid sequenceId)
        {
            lock (_lock)
            {
                var queued = _queue.FirstOrDefault(q => q.Id == sequenceId);
                return queued == null ? null : Copy(queued.Sequence);
            }
        }

        /// <summary>
        /// A copy of the queued sample; null when it is not queued.
        /// </summary>
        public SampleInformationModel GetSample(Guid sequenceId, Guid sampleId)
        {
            lock (_lock)
            {
                var sample = FindSample(sequenceId, sampleId, out _);
                return sample == null ? null : Copy(sample);
            }
        }

        /// <summary>
        /// Simulates the service starting to acquire the queued sample: it becomes Running and the
        /// run state AcquiringData.
        /// </summary>
        public void SimulateSampleStarted(Guid sequenceId, Guid sampleId)
        {
            lock (_lock)
            {
                var sample = FindSample(sequenceId, sampleId, out var sequence)
                    ?? throw new ArgumentException("The sample is not queued.", nameof(sampleId));
                sample.Status = SampleRunStatus.Running;
                InProcessSeqFile = sequence.WorkingSequenceFileName;
                RunState = new RunStateModelInfo(sequenceId.ToString(), AcqusitionRunState.AcquiringData)
                {
                    SequenceId = sequenceId,
                    SampleId = sampleId,
                    AcqRunStateAlias = nameof(AcqusitionRunState.AcquiringData)
                };
            }

            SampleChanged?.Invoke(this, sequenceId);
            RunStateChanged?.Invoke(this, RunState);
        }

        /// <summary>
        /// Simulates the service ending the acquisition of the sample: it becomes Done and the run
        /// state Completed, or Error when <paramref name="failed"/>.
        /// </summary>
        public void SimulateSampleCompleted(Guid sequenceId, Guid sampleId, bool failed = false)
        {
            lock (_lock)
            {
                var sample = FindSample(sequenceId, sampleId, out var sequence)
                    ?? throw new ArgumentException("The sample is not queued.", nameof(sampleId));
                sample.Status = SampleRunStatus.Done;
                LastCompletedRawFile = sample.RawFileNameFull;
                if (sequence.AcquisitionSamples.All(s => s.Status == SampleRunStatus.Done))
                {
                    LastCompletedSeqFile = sequence.WorkingSequenceFileName;
                    InProcessSeqFile = null;
                }

                var state = failed ? AcqusitionRunState.Error : AcqusitionRunState.Completed;
                RunState = new RunStateModelInfo(sequenceId.ToString(), state)
                {
                    SequenceId = sequenceId,
                    SampleId = sampleId,
                    AcqRunStateAlias = state.ToString()
                };
            }

            SampleChanged?.Invoke(this, sequenceId);
            RunStateChanged?.Invoke(this, RunState);
        }

        /// <summary>
        /// Aborts the running sample, if any: it goes back to Pending and the run state becomes Aborted.
        /// </summary>
        public void AbortRunningSample()
        {
            RunStateModelInfo state;
            lock (_lock)
            {
                if (RunState == null || RunState.AcqRunState != AcqusitionRunState.AcquiringData)
                {
                    return;
                }

                var sample = FindSample(RunState.SequenceId, RunState.SampleId, out _);
                if (sample != null)
                {
                    sample.Status = SampleRunStatus.Pending;
                }

                state = new RunStateModelInfo(RunState.RunName, AcqusitionRunState.Aborted)
                {
                    SequenceId = RunState.SequenceId,
                    SampleId = RunState.SampleId,
                    AcqRunStateAlias = nameof(AcqusitionRunState.Aborted)
                };
                RunState = state;
            }

            RunStateChanged?.Invoke(this, state);
        }

        /// <summary>
        /// Adds an experiment job and returns its id.
        /// </summary>
        public string AddJob(string runType, IExperiment experiment)
        {
            var job = new ExperimentJob(Guid.NewGuid().ToString(), runType, experiment);
            lock (_lock)
            {
                _jobs.Add(job);
            }

            return job.JobId;
        }

        /// <summary>
        /// The ids of the jobs, oldest first.
        /// </summary>
        public IList<string> GetJobIds()
        {
            lock (_lock)
            {
                return _jobs.Select(j => j.JobId).ToList();
            }
        }

        /// <summary>
        /// The job; null for an unknown id.
        /// </summary>
        public ExperimentJob GetJob(string jobId)
        {
            lock (_lock)
            {
                return _jobs.FirstOrDefault(j => j.JobId == jobId);
            }
        }

        /// <summary>
        /// The oldest job; null when there is none.
        /// </summary>
        public ExperimentJob GetCurrentJob()
        {
            lock (_lock)
            {
                return _jobs.FirstOrDefault();
            }
        }

        /// <summary>
        /// Removes the job; false for an unknown id.
        /// </summary>
        public bool RemoveJob(string jobId)
        {
            lock (_lock)
            {
                return _jobs.RemoveAll(j => j.JobId == jobId) > 0;
            }
        }

        private SampleInformationModel FindSample(Guid sequenceId, Guid sampleId, out AcquisitionSequenceInfo sequence)
        {
            sequence = _queue.FirstOrDefault(q => q.Id == sequenceId)?.Sequence;
            return sequence?.AcquisitionSamples.FirstOrDefault(s => s.Id == sampleId);
        }

        private static AcquisitionSequenceInfo Copy(AcquisitionSequenceInfo sequence)
        {
            return new AcquisitionSequenceInfo
            {
                ApplicationName = sequence.ApplicationName,
                WorkingSequenceFileName = sequence.WorkingSequenceFileName,
                OtherSequenceData = sequence.OtherSequenceData == null
                    ? null
                    : new OtherSequenceData
                    {
                        StartSequenceRowNumber = sequence.OtherSequenceData.StartSequenceRowNumber,
                        IsAcquireXSubmission = sequence.OtherSequenceData.IsAcquireXSubmission,
                        ExperimentJobId = sequence.OtherSequenceData.ExperimentJobId
                    },
                AcquisitionSamples = sequence.AcquisitionSamples?.Select(Copy).ToList() ?? new List<SampleInformationModel>()
            };
        }

        private static SampleInformationModel Copy(SampleInformationModel sample)
        {
            return new SampleInformationModel
            {
                Id = sample.Id,
                DisplayRowNumber = sample.DisplayRowNumber,
                IsStartUpMethod = sample.IsStartUpMethod,
                IsShutDownMethod = sample.IsShutDownMethod,
                Status = sample.Status,
                DisplayLabel = sample.DisplayLabel,
                InjectionId = sample.InjectionId,
                RawFileNameFull = sample.RawFileNameFull,
                ProcessingMethodFile = sample.ProcessingMethodFile,
                SampleName = sample.SampleName,
                SampleId = sample.SampleId,
                Vial = sample.Vial,
                InstrumentMethodFile = sample.InstrumentMethodFile
            };
        }

        /// <summary>
        /// A queued sequence.
        /// </summary>
        private sealed class QueuedSequence
        {
            public QueuedSequence(Guid id, string instrumentName, AcquisitionSequenceInfo sequence)
            {
                Id = id;
                InstrumentName = instrumentName;
                Sequence = sequence;
            }

            public Guid Id { get; }

            public string InstrumentName { get; }

            public AcquisitionSequenceInfo Sequence { get; }
        }
    }

    /// <summary>
    /// An experiment job of the simulated acquisition service.
    /// </summary>
    public class ExperimentJob
    {
        /// <summary>
        /// Creates the job.
        /// </summary>
        public ExperimentJob(string jobId, string runType, IExperiment experiment)
        {
            JobId = jobId;
            RunType = runType;
            Experiment = experiment;
        }

        public string JobId { get; }

        /// <summary>
        /// The workflow the job runs as ("CommonWorkflow" or "StandardWorkflow").
        /// </summary>
        public string RunType { get; }

        public IExperiment Experiment { get; }

        public bool IsPaused { get; set; }
    }
}
