// Stand-in for the web service client contracts of the acquisition service (not available here);
// see README.md.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Events;
using Brimerel.Xcalibur.Common.Models.SequenceData.Events;

namespace Brimerel.Xcalibur.Service.Contracts.Common.Client
{
    /// <summary>
    /// Runs experiments as workflows on the acquisition service and reports their progress. The
    /// acquisition events of the queue come from the base client.
    /// </summary>
    public interface IExperimentClient : BrimerelFisher.Xcalibur.Service.Contracts.Common.Client.IExperimentClient
    {
        event EventHandler<ExperimentStartEventArgs> ExperimentStartEventRaised;

        event EventHandler<ExperimentEndEventArgs> ExperimentEndEventRaised;

        event EventHandler<ExperimentAbortedEventArgs> ExperimentAbortedEventRaised;

        event EventHandler<ExperimentInjectionSkippedEventArgs> ExperimentInjectionSkippedEventRaised;

        event EventHandler<ExperimentRunStatusEventArgs> ExperimentRunStatusEventRaised;

        event EventHandler<InjectionStartEventArgs> InjectionStartEventRaised;

        event EventHandler<InjectionEndEventArgs> InjectionEndEventRaised;

        event EventHandler<InjectionStatusChangedEventArgs> InjectionStatusChangedEventRaised;

        event EventHandler<InjectionFileNameChangedEventArgs> InjectionFileNameChangedEventRaised;

        event EventHandler<InjectionErrorEventArgs> InjectionErrorEventRaised;

        event EventHandler<ExperimentAcqPauseResumeChangedEventArgs> ExperimentAcqPauseResumeChangedEventRaised;

        event EventHandler<ExperimentAcqRunStateChangedEventArgs> ExperimentAcqRunStateChangedEventRaised;

        event EventHandler<ExperimentAcqRunEventNotifyEventArgs> ExperimentAcqRunEventNotifyEventRaised;

        /// <summary>
        /// Submits the experiment as a workflow of the given type ("CommonWorkflow" or
        /// "StandardWorkflow"); the id of the new job.
        /// </summary>
        Task<string> RunWorkflow(string runType, IExperiment experiment);

        /// <summary>
        /// The experiment of the current job; null when no job runs.
        /// </summary>
        Task<AcqXExperiment> GetCurrentExperiment();

        /// <summary>
        /// What the current job can do; null when no job runs.
        /// </summary>
        Task<ExperimentRunStatusEventArgs> GetCurrentRunStatus();

        /// <summary>
        /// The experiment of the job; null for an unknown job.
        /// </summary>
        Task<AcqXExperiment> GetExperimentByJobId(string jobId);

        Task<bool> Pause(string jobId);

        Task<bool> Resume(string jobId);

        Task<bool> Stop(string jobId);
    }

    /// <summary>
    /// The jobs of the acquisition service.
    /// </summary>
    public interface IJobManagementClient
    {
        /// <summary>
        /// The ids of the jobs that are queued or running, oldest first.
        /// </summary>
        Task<IList<string>> GetCurrentJobs();

        /// <summary>
        /// Removes the job; false for an unknown job.
        /// </summary>
        Task<bool> Delete(string jobId);
    }

    /// <summary>
    /// Reports changes of the acquisition queue.
    /// </summary>
    public interface ISequenceDataClient
    {
        /// <summary>
        /// The samples of a queued sequence changed.
        /// </summary>
        event EventHandler<SampleChangedEventArgs> SampleChangedEventRaised;

        /// <summary>
        /// Sequences were added to or removed from the queue.
        /// </summary>
        event EventHandler<SequenceListChangedEventArgs> SequenceListChangedEventRaised;
    }
}
