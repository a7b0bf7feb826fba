// Stand-in for the acquisition service (not available here); see README.md. It is not rebuilt:
// it keeps the queued sequences and the experiment jobs it is given, answers from them, and
// raises the events of the real service when its methods are called. The real service is another
// process, so its events reach the program one after the other on another thread, never inside
// the call that caused them; Flush waits for them. What the real service does by itself (a
// sample starts or ends, an injection is repeated) is driven through the Simulate... methods.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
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
        private readonly object _callbacksLock = new object();
        private Task _callbacks = Task.CompletedTask;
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
        /// The injection of the queued sample (argument) ended; the sample is still Running.
        /// </summary>
        public event EventHandler<(Guid SequenceId, Guid SampleId)> InjectionEnded;

        /// <summary>
        /// The job (argument) was started.
        /// </summary>
        public event EventHandler<string> JobStarted;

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

        /// <summary>
        /// The name of the instrument configuration the service runs with; empty when none is set.
        /// </summary>
        public string ActiveNamedInstrumentConfiguration { get; set; } = string.Empty;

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

            Post(() => PausedChanged?.Invoke(this, isPaused));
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

            Post(() => SequenceListChanged?.Invoke(this, instrumentName ?? string.Empty));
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

            Post(() => SequenceListChanged?.Invoke(this, queued.InstrumentName));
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

            Post(() => SampleChanged?.Invoke(this, sequenceId));
            return true;
        }

        /// <summary>
        /// Empties the queue, as the service does when its drivers are unloaded.
        /// </summary>
        public void ClearQueue()
        {
            List<string> instrumentNames;
            lock (_lock)
            {
                instrumentNames = _queue.Select(q => q.InstrumentName).Distinct().ToList();
                _queue.Clear();
            }

            instrumentNames.ForEach(name => Post(() => SequenceListChanged?.Invoke(this, name)));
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
            var sample = SampleOf(sequenceId, sampleId, out var sequence);
            Post(() =>
            {
                lock (_lock)
                {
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
            });
            Post(() => RunStateChanged?.Invoke(this, RunState));
        }

        /// <summary>
        /// Simulates the service ending the acquisition of the sample: its injection ends, then it
        /// becomes Done and the run state Completed, or Error when <paramref name="failed"/>.
        /// </summary>
        public void SimulateSampleCompleted(Guid sequenceId, Guid sampleId, bool failed = false)
        {
            var sample = SampleOf(sequenceId, sampleId, out var sequence);
            Post(() => InjectionEnded?.Invoke(this, (sequenceId, sampleId)));
            Post(() =>
            {
                lock (_lock)
                {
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
            });
            Post(() => RunStateChanged?.Invoke(this, RunState));
        }

        /// <summary>
        /// Simulates the service injecting the sample of the job's injection at
        /// <paramref name="index"/> again: a Pending sample labelled Reinject follows it.
        /// </summary>
        public void SimulateReinjection(string jobId, int index)
        {
            var injectionId = GetJob(jobId).Experiment.Injections[index].Id;
            Post(() =>
            {
                Guid sequenceId;
                lock (_lock)
                {
                    var queued = _queue.First(q => q.Sequence.OtherSequenceData?.ExperimentJobId == jobId);
                    sequenceId = queued.Id;
                    var samples = queued.Sequence.AcquisitionSamples;
                    var last = samples.FindLastIndex(s => s.InjectionId == injectionId);
                    var again = Copy(samples[last]);
                    again.Id = Guid.NewGuid();
                    again.Status = SampleRunStatus.Pending;
                    again.DisplayLabel = InjectionDisplayLabel.Reinject;
                    samples.Insert(last + 1, again);
                }

                SampleChanged?.Invoke(this, sequenceId);
            });
        }

        /// <summary>
        /// Aborts the running sample, if any: its injection ends, then it goes back to Pending and
        /// the run state becomes Aborted.
        /// </summary>
        public void AbortRunningSample()
        {
            Post(() =>
            {
                var state = RunState;
                if (state == null || state.AcqRunState != AcqusitionRunState.AcquiringData)
                {
                    return;
                }

                InjectionEnded?.Invoke(this, (state.SequenceId, state.SampleId));
                lock (_lock)
                {
                    var sample = FindSample(state.SequenceId, state.SampleId, out _);
                    if (sample != null)
                    {
                        sample.Status = SampleRunStatus.Pending;
                    }

                    RunState = new RunStateModelInfo(state.RunName, AcqusitionRunState.Aborted)
                    {
                        SequenceId = state.SequenceId,
                        SampleId = state.SampleId,
                        AcqRunStateAlias = nameof(AcqusitionRunState.Aborted)
                    };
                }

                SampleChanged?.Invoke(this, state.SequenceId);
            });
            Post(() => RunStateChanged?.Invoke(this, RunState));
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
        /// Adds the job and runs it: its injections are queued as one sequence of the job, and the
        /// job starts. Returns the job's id.
        /// </summary>
        public string RunJob(string runType, IExperiment experiment)
        {
            var jobId = AddJob(runType, experiment);
            AddSequence(ActiveNamedInstrumentConfiguration, new AcquisitionSequenceInfo
            {
                ApplicationName = experiment.AuditData?.ApplicationName,
                WorkingSequenceFileName = (experiment as AcqXExperiment)?.ExperimentName,
                OtherSequenceData = new OtherSequenceData { IsAcquireXSubmission = experiment.Settings?.IsAcquireXSubmission ?? false, ExperimentJobId = jobId },
                AcquisitionSamples = experiment.Injections.Select((injection, i) => new SampleInformationModel
                {
                    Id = Guid.NewGuid(),
                    InjectionId = injection.Id,
                    DisplayRowNumber = i + 1,
                    RawFileNameFull = injection.RawFileNameWithExtension,
                    Vial = injection.VialPosition,
                    InstrumentMethodFile = (injection as Injection)?.InstrumentMethodFile
                }).ToList()
            });
            Post(() => JobStarted?.Invoke(this, jobId));
            return jobId;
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
        /// Removes the job and its sequence from the queue; false for an unknown id.
        /// </summary>
        public bool RemoveJob(string jobId)
        {
            QueuedSequence queued;
            lock (_lock)
            {
                if (_jobs.RemoveAll(j => j.JobId == jobId) == 0)
                {
                    return false;
                }

                queued = _queue.FirstOrDefault(q => q.Sequence.OtherSequenceData?.ExperimentJobId == jobId);
            }

            if (queued != null)
            {
                RemoveSequence(queued.Id);
            }

            return true;
        }

        /// <summary>
        /// Waits until the events raised so far, and those their handlers cause, have reached the
        /// handlers.
        /// </summary>
        public void Flush()
        {
            while (true)
            {
                Task last;
                lock (_callbacksLock)
                {
                    last = _callbacks;
                }

                ((IAsyncResult)last).AsyncWaitHandle.WaitOne();
                lock (_callbacksLock)
                {
                    if (last == _callbacks)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises an event as the service's callback: on another thread, not inside the call that
        /// causes it, and after the events raised before it.
        /// </summary>
        internal void Post(Action callback)
        {
            lock (_callbacksLock)
            {
                _callbacks = _callbacks.ContinueWith(_ => callback(), TaskScheduler.Default);
            }
        }

        private SampleInformationModel SampleOf(Guid sequenceId, Guid sampleId, out AcquisitionSequenceInfo sequence)
        {
            lock (_lock)
            {
                return FindSample(sequenceId, sampleId, out sequence)
                    ?? throw new ArgumentException("The sample is not queued.", nameof(sampleId));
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
