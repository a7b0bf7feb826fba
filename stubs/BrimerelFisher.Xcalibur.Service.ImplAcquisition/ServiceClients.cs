// Stand-in for the web service clients of the acquisition service (not available here); see
// README.md. Plain stand-ins over the shared AcquisitionService: the experiment client runs the
// jobs it is given (their injections are queued as the job's sequence), the job management client
// answers from them, and the sequence data client reports queue changes. What the real service
// reports by itself (a job or an injection started or ended) is raised through the public Raise...
// methods of the experiment client.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Constants;
using Brimerel.Xcalibur.Common.Models.Experiment.Events;
using Brimerel.Xcalibur.Common.Models.Experiment.Services;
using Brimerel.Xcalibur.Common.Models.SequenceData.Events;
using Brimerel.Xcalibur.Service.Contracts.Common.Client;
using BrimerelFisher.Xcalibur.Service.Contract.Services;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquisition
{
    /// <summary>
    /// Hands out one instance of each client of the (simulated) acquisition service.
    /// </summary>
    [Export(typeof(IServiceClientFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ServiceClientFactory : IServiceClientFactory
    {
        private readonly ExperimentClient _experimentClient;
        private readonly JobManagementClient _jobManagementClient;
        private readonly SequenceDataClient _sequenceDataClient;

        /// <summary>
        /// Creates the clients over the shared service state.
        /// </summary>
        [ImportingConstructor]
        public ServiceClientFactory(AcquisitionService service)
        {
            _experimentClient = new ExperimentClient(service);
            _jobManagementClient = new JobManagementClient(service);
            _sequenceDataClient = new SequenceDataClient(service);
        }

        /// <inheritdoc />
        public IExperimentClient GetExperimentClient() => _experimentClient;

        /// <inheritdoc />
        public IJobManagementClient GetJobManagementClient() => _jobManagementClient;

        /// <inheritdoc />
        public ISequenceDataClient GetSequenceDataClient() => _sequenceDataClient;
    }

    /// <summary>
    /// Runs experiments as jobs of the simulated service and reports their progress.
    /// </summary>
    public class ExperimentClient : IExperimentClient
    {
        private readonly AcquisitionService _service;

        /// <summary>
        /// Creates the client; it reports the queue's run events and the started jobs of the service.
        /// </summary>
        public ExperimentClient(AcquisitionService service)
        {
            _service = service;
            _service.RunStateChanged += OnRunStateChanged;
            _service.InjectionEnded += OnInjectionEnded;
            _service.PausedChanged += OnPausedChanged;
            _service.JobStarted += (sender, jobId) => RaiseExperimentStarted(jobId);
        }

        /// <inheritdoc />
        public event EventHandler<ExperimentStartEventArgs> ExperimentStartEventRaised;

        /// <inheritdoc />
        public event EventHandler<ExperimentEndEventArgs> ExperimentEndEventRaised;

        /// <inheritdoc />
        public event EventHandler<ExperimentAbortedEventArgs> ExperimentAbortedEventRaised;

        /// <inheritdoc />
        public event EventHandler<ExperimentInjectionSkippedEventArgs> ExperimentInjectionSkippedEventRaised;

        /// <inheritdoc />
        public event EventHandler<ExperimentRunStatusEventArgs> ExperimentRunStatusEventRaised;

        /// <inheritdoc />
        public event EventHandler<InjectionStartEventArgs> InjectionStartEventRaised;

        /// <inheritdoc />
        public event EventHandler<InjectionEndEventArgs> InjectionEndEventRaised;

        /// <inheritdoc />
        public event EventHandler<InjectionStatusChangedEventArgs> InjectionStatusChangedEventRaised;

        /// <inheritdoc />
        public event EventHandler<InjectionFileNameChangedEventArgs> InjectionFileNameChangedEventRaised;

        /// <inheritdoc />
        public event EventHandler<InjectionErrorEventArgs> InjectionErrorEventRaised;

        /// <inheritdoc />
        public event EventHandler<InjectionAcquireStartEventArgs> InjectionAcquireStartEventRaised;

        /// <inheritdoc />
        public event EventHandler<InjectionAcquireEndEventArgs> InjectionAcquireEndEventRaised;

        /// <inheritdoc />
        public event EventHandler<ExperimentAcqPauseResumeChangedEventArgs> ExperimentAcqPauseResumeChangedEventRaised;

        /// <inheritdoc />
        public event EventHandler<ExperimentAcqRunStateChangedEventArgs> ExperimentAcqRunStateChangedEventRaised;

        /// <inheritdoc />
        public event EventHandler<ExperimentAcqRunEventNotifyEventArgs> ExperimentAcqRunEventNotifyEventRaised;

        /// <inheritdoc />
        public Task<string> RunWorkflow(string runType, IExperiment experiment)
        {
            return Task.FromResult(_service.RunJob(runType, experiment));
        }

        /// <inheritdoc />
        public Task<AcqXExperiment> GetCurrentExperiment()
        {
            return Task.FromResult(AsAcqXExperiment(_service.GetCurrentJob()?.Experiment));
        }

        /// <inheritdoc />
        public Task<ExperimentRunStatusEventArgs> GetCurrentRunStatus()
        {
            var job = _service.GetCurrentJob();
            return Task.FromResult(job == null ? null : RunStatusOf(job));
        }

        /// <inheritdoc />
        public Task<AcqXExperiment> GetExperimentByJobId(string jobId)
        {
            return Task.FromResult(AsAcqXExperiment(_service.GetJob(jobId)?.Experiment));
        }

        /// <summary>
        /// Pauses the job and reports its new run status; false for an unknown job.
        /// </summary>
        public Task<bool> Pause(string jobId)
        {
            return Task.FromResult(SetJobPaused(jobId, true));
        }

        /// <summary>
        /// Resumes the job and reports its new run status; false for an unknown job.
        /// </summary>
        public Task<bool> Resume(string jobId)
        {
            return Task.FromResult(SetJobPaused(jobId, false));
        }

        /// <summary>
        /// Stops the job: it is aborted, ends and is removed with its sequence; false for an unknown job.
        /// </summary>
        public Task<bool> Stop(string jobId)
        {
            if (_service.GetJob(jobId) == null)
            {
                return Task.FromResult(false);
            }

            _service.Post(() => RaiseExperimentAborted(jobId));
            _service.Post(() => RaiseExperimentEnded(jobId));
            return Task.FromResult(true);
        }

        /// <summary>
        /// Raises the start of the job, as when the service starts running it.
        /// </summary>
        public void RaiseExperimentStarted(string jobId)
        {
            ExperimentStartEventRaised?.Invoke(this, new ExperimentStartEventArgs { JobId = jobId });
        }

        /// <summary>
        /// Raises the end of the job, as when the service has run it; the job and its sequence are removed.
        /// </summary>
        public void RaiseExperimentEnded(string jobId)
        {
            _service.RemoveJob(jobId);
            ExperimentEndEventRaised?.Invoke(this, new ExperimentEndEventArgs { JobId = jobId });
        }

        /// <summary>
        /// Raises the abort of the job, as when the service aborts it.
        /// </summary>
        public void RaiseExperimentAborted(string jobId)
        {
            ExperimentAbortedEventRaised?.Invoke(this, new ExperimentAbortedEventArgs { JobId = jobId });
        }

        /// <summary>
        /// Raises the run status of the job (what it can do now) as the service reports it.
        /// </summary>
        public void RaiseRunStatus(string jobId)
        {
            var job = JobOf(jobId);
            ExperimentRunStatusEventRaised?.Invoke(this, RunStatusOf(job));
        }

        /// <summary>
        /// Raises the start of the injection at <paramref name="index"/> of the job; it becomes Running.
        /// </summary>
        public void RaiseInjectionStarted(string jobId, int index)
        {
            var injection = InjectionOf(jobId, index);
            injection.Status = InjectionStatus.Running;
            InjectionStartEventRaised?.Invoke(this, new InjectionStartEventArgs { JobId = jobId, Index = index, InjectionId = injection.Id });
        }

        /// <summary>
        /// Raises the end of the injection at <paramref name="index"/> of the job with its final status.
        /// </summary>
        public void RaiseInjectionEnded(string jobId, int index, InjectionStatus status = InjectionStatus.Completed)
        {
            var injection = InjectionOf(jobId, index);
            injection.Status = status;
            InjectionStatusChangedEventRaised?.Invoke(this, new InjectionStatusChangedEventArgs { JobId = jobId, Index = index, InjectionId = injection.Id, Status = status });
            InjectionEndEventRaised?.Invoke(this, new InjectionEndEventArgs { JobId = jobId, Index = index, InjectionId = injection.Id });
        }

        /// <summary>
        /// Raises a status change of the injection at <paramref name="index"/> of the job.
        /// </summary>
        public void RaiseInjectionStatusChanged(string jobId, int index, InjectionStatus status)
        {
            var injection = InjectionOf(jobId, index);
            injection.Status = status;
            InjectionStatusChangedEventRaised?.Invoke(this, new InjectionStatusChangedEventArgs { JobId = jobId, Index = index, InjectionId = injection.Id, Status = status });
        }

        /// <summary>
        /// Raises the new raw file name of the injection at <paramref name="index"/> of the job.
        /// </summary>
        public void RaiseInjectionFileNameChanged(string jobId, int index, string fileName)
        {
            var injection = InjectionOf(jobId, index);
            injection.RawFileNameWithExtension = fileName;
            injection.RawFileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(fileName);
            InjectionFileNameChangedEventRaised?.Invoke(this, new InjectionFileNameChangedEventArgs { JobId = jobId, Index = index, InjectionId = injection.Id, FileName = fileName });
        }

        /// <summary>
        /// Raises an error of the injection at <paramref name="index"/> of the job; it becomes Error.
        /// </summary>
        public void RaiseInjectionError(string jobId, int index, WorkflowTiming errorSource, string groupId, string detailMessage)
        {
            var job = JobOf(jobId);
            var injection = InjectionOf(jobId, index);
            injection.Status = InjectionStatus.Error;
            InjectionErrorEventRaised?.Invoke(this, new InjectionErrorEventArgs
            {
                JobId = jobId,
                Index = index,
                InjectionId = injection.Id,
                ExperimentName = (job.Experiment as AcqXExperiment)?.ExperimentName ?? string.Empty,
                InjectionName = injection.RawFileNameWithoutExtension,
                GroupId = groupId,
                ErrorSource = errorSource,
                DetailMessage = detailMessage
            });
        }

        /// <summary>
        /// Raises that the job went on at injection <paramref name="skippedTo"/>, skipping those before it.
        /// </summary>
        public void RaiseInjectionSkipped(string jobId, int skippedTo)
        {
            ExperimentInjectionSkippedEventRaised?.Invoke(this, new ExperimentInjectionSkippedEventArgs { JobId = jobId, SkippedTo = skippedTo });
        }

        private bool SetJobPaused(string jobId, bool isPaused)
        {
            var job = _service.GetJob(jobId);
            if (job == null)
            {
                return false;
            }

            job.IsPaused = isPaused;
            _service.Post(() => ExperimentRunStatusEventRaised?.Invoke(this, RunStatusOf(job)));
            return true;
        }

        private ExperimentJob JobOf(string jobId)
        {
            return _service.GetJob(jobId) ?? throw new ArgumentException("No job '" + jobId + "'.", nameof(jobId));
        }

        private IInjection InjectionOf(string jobId, int index)
        {
            return JobOf(jobId).Experiment.Injections[index];
        }

        private static ExperimentRunStatusEventArgs RunStatusOf(ExperimentJob job)
        {
            return new ExperimentRunStatusEventArgs
            {
                JobId = job.JobId,
                CanStop = true,
                CanPause = !job.IsPaused,
                CanResume = job.IsPaused
            };
        }

        /// <summary>
        /// The experiment as the service reports it: an AcquireX experiment as it is, any other
        /// experiment with its injections, run options and labels.
        /// </summary>
        private static AcqXExperiment AsAcqXExperiment(IExperiment experiment)
        {
            if (experiment == null || experiment is AcqXExperiment)
            {
                return (AcqXExperiment)experiment;
            }

            return new AcqXExperiment
            {
                Injections = experiment.Injections,
                Settings = experiment.Settings,
                SelectedTrayName = experiment.SelectedTrayName,
                UserLabel = experiment.UserLabel,
                AuditData = experiment.AuditData,
                Bracket = experiment.Bracket
            };
        }

        private void OnRunStateChanged(object sender, RunStateModelInfo state)
        {
            if (state.AcqRunState == AcqusitionRunState.AcquiringData)
            {
                ExperimentAcqRunEventNotifyEventRaised?.Invoke(this, new ExperimentAcqRunEventNotifyEventArgs
                {
                    AcqRunEvent = AcquisitionRunEvent.StartInjection,
                    SequenceId = state.SequenceId,
                    SampleId = state.SampleId
                });
                InjectionAcquireStartEventRaised?.Invoke(this, new InjectionAcquireStartEventArgs
                {
                    SequenceId = state.SequenceId,
                    SampleId = state.SampleId,
                    AcqRunState = state.AcqRunState,
                    AcqRunStateAlias = state.AcqRunStateAlias
                });
            }

            ExperimentAcqRunStateChangedEventRaised?.Invoke(this, new ExperimentAcqRunStateChangedEventArgs
            {
                AcqRunState = state.AcqRunState,
                SequenceId = state.SequenceId,
                SampleId = state.SampleId
            });
        }

        private void OnInjectionEnded(object sender, (Guid SequenceId, Guid SampleId) ended)
        {
            ExperimentAcqRunEventNotifyEventRaised?.Invoke(this, new ExperimentAcqRunEventNotifyEventArgs
            {
                AcqRunEvent = AcquisitionRunEvent.EndInjection,
                SequenceId = ended.SequenceId,
                SampleId = ended.SampleId
            });
            InjectionAcquireEndEventRaised?.Invoke(this, new InjectionAcquireEndEventArgs
            {
                SequenceId = ended.SequenceId,
                SampleId = ended.SampleId
            });
        }

        private void OnPausedChanged(object sender, bool isPaused)
        {
            ExperimentAcqPauseResumeChangedEventRaised?.Invoke(this, new ExperimentAcqPauseResumeChangedEventArgs
            {
                PauseResume = isPaused ? AcquisitionPauseResume.Pause : AcquisitionPauseResume.Resume
            });
        }
    }

    /// <summary>
    /// The jobs of the simulated service.
    /// </summary>
    public class JobManagementClient : IJobManagementClient
    {
        private readonly AcquisitionService _service;

        /// <summary>
        /// Creates the client over the shared service state.
        /// </summary>
        public JobManagementClient(AcquisitionService service)
        {
            _service = service;
        }

        /// <inheritdoc />
        public Task<IList<string>> GetCurrentJobs()
        {
            return Task.FromResult(_service.GetJobIds());
        }

        /// <inheritdoc />
        public Task<bool> Delete(string jobId)
        {
            return Task.FromResult(_service.RemoveJob(jobId));
        }
    }

    /// <summary>
    /// Reports the changes of the queue of the simulated service.
    /// </summary>
    public class SequenceDataClient : ISequenceDataClient
    {
        private readonly AcquisitionService _service;

        /// <summary>
        /// Creates the client; it reports the queue changes of the service.
        /// </summary>
        public SequenceDataClient(AcquisitionService service)
        {
            _service = service;
            _service.SequenceListChanged += (sender, instrumentName) =>
                SequenceListChangedEventRaised?.Invoke(this, new SequenceListChangedEventArgs(instrumentName, _service.GetSequences(instrumentName)));
            _service.SampleChanged += (sender, sequenceId) =>
                SampleChangedEventRaised?.Invoke(this, new SampleChangedEventArgs { SequenceGuid = sequenceId, AcqSequenceInfo = _service.GetSequence(sequenceId) });
        }

        /// <inheritdoc />
        public event EventHandler<SampleChangedEventArgs> SampleChangedEventRaised;

        /// <inheritdoc />
        public event EventHandler<SequenceListChangedEventArgs> SequenceListChangedEventRaised;
    }
}
