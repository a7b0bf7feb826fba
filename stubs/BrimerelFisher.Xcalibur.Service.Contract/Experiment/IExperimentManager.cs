// Stand-in for the experiment manager contract of the instrument software (not available here);
// see README.md. The program implements it (ExperimentManager).
using System;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using Brimerel.Xcalibur.Common.Models.Experiment.Events;
using Brimerel.Xcalibur.Service.Contracts.Common.Client;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;

namespace BrimerelFisher.Xcalibur.Service.Contract.Experiment
{
    /// <summary>
    /// Submits sequences and experiments to the acquisition service and controls their jobs.
    /// </summary>
    public interface IExperimentManager
    {
        event EventHandler<ExperimentEventArgsBase> ExperimentEventRaised;

        /// <summary>
        /// Resets the "instrument in standby or off" warning so that it is shown again.
        /// </summary>
        Action ClearHasShownInstrumentStandbyOffWarning { get; set; }

        /// <summary>
        /// Runs before a submission; an empty result means it may go ahead, otherwise the message
        /// to show.
        /// </summary>
        Task<string> PreSubmit(ISequenceData sequenceData);

        AcquisitionSettings CreateAcquireXexperimentSettings(ExperimentSettingsModel experimentSettingsModel);

        /// <summary>
        /// Empty when a sequence may run; otherwise the reasons it may not.
        /// </summary>
        string Validate();

        /// <summary>
        /// Submits the sequence; Item1 is the job id (Gateshead submissions only), Item2 the error
        /// text, empty on success.
        /// </summary>
        Task<Tuple<string, string>> Submit(ExperimentSettingsModel experimentSettingsModel, ISequenceData sequenceData, string selectedTrayName);

        Task<Tuple<string, string>> SubmitGateshead(ExperimentSettingsModel experimentSettingsModel, ISequenceData sequenceData, string selectedTrayName);

        Task<AcqXExperiment> GetCurrentExperiment();

        /// <summary>
        /// The id of the current job; null when there is none.
        /// </summary>
        Task<string> GetCurrentJob();

        Task<ExperimentRunStatusEventArgs> GetCurrentRunStatus();

        Task<AcqXExperiment> GetExperimentByJobId(string jobId);

        /// <summary>
        /// Runs the experiment; the job id, or null when it was not submitted.
        /// </summary>
        Task<string> SubmitExperiment(IExperiment experiment);

        Task<bool> Delete(string jobId);

        /// <summary>
        /// The default extension data for the capabilities; null for None.
        /// </summary>
        SequenceExtensionInfo CreateSequenceExtensionInfo(CapabilityTypes capabilitySet);

        Task<bool> Pause(string jobId);

        Task<bool> Resume(string jobId);

        Task<bool> Stop(string jobId);

        IExperimentClient GetClient();
    }
}
