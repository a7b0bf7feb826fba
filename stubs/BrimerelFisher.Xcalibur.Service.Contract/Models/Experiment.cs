// Stand-in for the experiment models of the instrument software (not available here); see
// README.md.
using System;
using System.Collections.Generic;
using Brimerel.Xcalibur.Common.Models.Experiment.Constants;
using BrimerelFisher.CommonCore.Data.Business;

namespace Brimerel.Xcalibur.Common.Models.Experiment
{
    /// <summary>
    /// An injection of an experiment.
    /// </summary>
    public interface IInjection
    {
        Guid Id { get; }

        string VialPosition { get; set; }

        string RawFileNameWithExtension { get; set; }

        string RawFileNameWithoutExtension { get; set; }

        InjectionStatus Status { get; set; }
    }

    /// <summary>
    /// An AcquireX experiment being run.
    /// </summary>
    public class AcqXExperiment : IExperiment
    {
        public string ExperimentName { get; set; }

        /// <summary>
        /// The folder the experiment's files are stored in; the experiment gets a subfolder named
        /// after it.
        /// </summary>
        public string StorageFolder { get; set; }

        public AcquireXExperimentType ExperimentType { get; set; }

        /// <summary>
        /// True when the new peak-picking template is selected rather than the legacy one.
        /// </summary>
        public bool SelectPycoTemplate { get; set; }

        /// <summary>
        /// The method parameters of each injection group, by group id.
        /// </summary>
        public Dictionary<string, GroupParameters> GroupParametersDictionary { get; set; } = new Dictionary<string, GroupParameters>();

        /// <inheritdoc />
        public IList<IInjection> Injections { get; set; } = new List<IInjection>();

        /// <inheritdoc />
        public AcquisitionSettings Settings { get; set; }

        /// <inheritdoc />
        public string SelectedTrayName { get; set; }

        /// <inheritdoc />
        public string[] UserLabel { get; set; }

        /// <inheritdoc />
        public Cfr21AuditData AuditData { get; set; }

        /// <inheritdoc />
        public BracketType Bracket { get; set; }
    }

    /// <summary>
    /// Where a sample stands in its sequence.
    /// </summary>
    public class RowDataExtra
    {
        public int RowNumber { get; set; }

        public bool IsStartupMethod { get; set; }

        public bool IsShutdownMethod { get; set; }
    }

    /// <summary>
    /// The run state the acquisition service reports.
    /// </summary>
    public class RunStateModelInfo
    {
        /// <summary>
        /// Creates the state of the named run.
        /// </summary>
        public RunStateModelInfo(string runName, AcqusitionRunState acqRunState)
        {
            RunName = runName;
            AcqRunState = acqRunState;
        }

        public string RunName { get; }

        public AcqusitionRunState AcqRunState { get; set; }

        /// <summary>
        /// The text the service shows for the state.
        /// </summary>
        public string AcqRunStateAlias { get; set; }

        public Guid SequenceId { get; set; }

        public Guid SampleId { get; set; }
    }
}


namespace Brimerel.Xcalibur.Common.Models.Experiment.Events
{
    /// <summary>
    /// Base of the injection events of an experiment: which job and which injection.
    /// </summary>
    public class InjectionEventArgsBase : EventArgs
    {
        public string JobId { get; set; }

        /// <summary>
        /// The position of the injection in the experiment's injection list.
        /// </summary>
        public int Index { get; set; }

        public Guid InjectionId { get; set; }
    }

    /// <summary>
    /// The status of an injection changed.
    /// </summary>
    public class InjectionStatusChangedEventArgs : InjectionEventArgsBase
    {
        public InjectionStatus Status { get; set; }
    }

    /// <summary>
    /// The raw file name of an injection changed.
    /// </summary>
    public class InjectionFileNameChangedEventArgs : InjectionEventArgsBase
    {
        public string FileName { get; set; }
    }

    /// <summary>
    /// An injection failed.
    /// </summary>
    public class InjectionErrorEventArgs : InjectionEventArgsBase
    {
        public string ExperimentName { get; set; }

        public string InjectionName { get; set; }

        /// <summary>
        /// The group the injection belongs to; blank when it is not grouped.
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// The step of the workflow the error happened in.
        /// </summary>
        public WorkflowTiming ErrorSource { get; set; }

        public string DetailMessage { get; set; }
    }

    /// <summary>
    /// An injection of an experiment was skipped: the run went on at another injection.
    /// </summary>
    public class ExperimentInjectionSkippedEventArgs : ExperimentEventArgsBase
    {
        /// <summary>
        /// The index of the injection the run went on with.
        /// </summary>
        public int SkippedTo { get; set; }
    }
}

namespace Brimerel.Xcalibur.Common.Models.SequenceData.Models
{
    using System.Collections.Generic;
    using Brimerel.Xcalibur.Common.Models.Experiment.Constants;

    /// <summary>
    /// A sample of a sequence in the acquisition queue.
    /// </summary>
    public class SampleInformationModel : IAcquisitionSampleStatusInfo
    {
        public Guid Id { get; set; }

        public int DisplayRowNumber { get; set; }

        public bool IsStartUpMethod { get; set; }

        public bool IsShutDownMethod { get; set; }

        public SampleRunStatus Status { get; set; }

        public InjectionDisplayLabel DisplayLabel { get; set; }

        /// <summary>
        /// The injection the sample is acquired for; a re-injection shares it with the sample it repeats.
        /// </summary>
        public Guid InjectionId { get; set; }

        /// <summary>
        /// The raw file of the sample with its folder and extension.
        /// </summary>
        public string RawFileNameFull { get; set; }

        public string ProcessingMethodFile { get; set; }

        public string SampleName { get; set; }

        public string SampleId { get; set; }

        public string Vial { get; set; }

        public string InstrumentMethodFile { get; set; }
    }

    /// <summary>
    /// What the queue knows of a sequence beyond its samples.
    /// </summary>
    public class OtherSequenceData
    {
        /// <summary>
        /// The sequence row the submission started at.
        /// </summary>
        public int StartSequenceRowNumber { get; set; }

        /// <summary>
        /// True when the sequence was submitted for an AcquireX experiment.
        /// </summary>
        public bool IsAcquireXSubmission { get; set; }

        /// <summary>
        /// The job of the AcquireX experiment the sequence belongs to.
        /// </summary>
        public string ExperimentJobId { get; set; }
    }

    /// <summary>
    /// A sequence in the acquisition queue with its samples.
    /// </summary>
    public class AcquisitionSequenceInfo
    {
        public OtherSequenceData OtherSequenceData { get; set; }

        public List<SampleInformationModel> AcquisitionSamples { get; set; }

        /// <summary>
        /// The application that submitted the sequence.
        /// </summary>
        public string ApplicationName { get; set; }

        public string WorkingSequenceFileName { get; set; }
    }
}

namespace Brimerel.Xcalibur.Common.Models.SequenceData.Events
{
    using System.Collections.Generic;
    using Brimerel.Xcalibur.Common.Models.SequenceData.Models;

    /// <summary>
    /// The list of sequences of an instrument changed.
    /// </summary>
    public class SequenceListChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the event from the queued sequences in queue order.
        /// </summary>
        public SequenceListChangedEventArgs(string instrumentName, IList<(Guid, AcquisitionSequenceInfo)> sequences)
        {
            InstrumentName = instrumentName;
            sequenceInfoList = sequences;
            SequenceIds = new Guid[sequences.Count];
            for (var i = 0; i < sequences.Count; i++)
            {
                SequenceIds[i] = sequences[i].Item1;
            }
        }

        public string InstrumentName { get; }

        /// <summary>
        /// The ids of the queued sequences, in queue order.
        /// </summary>
        public Guid[] SequenceIds { get; }

        /// <summary>
        /// The queued sequences with their ids, in queue order (the service spells the name this way).
        /// </summary>
        public IList<(Guid, AcquisitionSequenceInfo)> sequenceInfoList { get; }
    }

    /// <summary>
    /// The samples of a queued sequence changed (added, removed or re-run).
    /// </summary>
    public class SampleChangedEventArgs : EventArgs
    {
        public Guid SequenceGuid { get; set; }

        /// <summary>
        /// The sequence with its samples after the change.
        /// </summary>
        public AcquisitionSequenceInfo AcqSequenceInfo { get; set; }
    }
}

namespace Brimerel.Xcalibur.Common.Models.DeviceSystem.Models
{
    using Brimerel.Xcalibur.Common.Models.DeviceSystem.Constants;

    /// <summary>
    /// A message an instrument sends to be shown.
    /// </summary>
    public class DeviceMessage : EventArgs
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public DisplayMessageType MessageType { get; set; }
    }

    /// <summary>
    /// The status of one configured device.
    /// </summary>
    public class DeviceDetailStatus
    {
        /// <summary>
        /// The device's name in the instrument configuration.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The name the device is shown with.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The state text of the device, e.g. Ready, Busy or Error.
        /// </summary>
        public string Status { get; set; }

        public bool IsAutosampler { get; set; }

        /// <summary>
        /// The device as the acquisition service runs it; not serializable for the web pages.
        /// </summary>
        public ExecutingDeviceModel AcqDeviceStatus { get; set; }
    }

    /// <summary>
    /// A device as the acquisition service runs it.
    /// </summary>
    public class ExecutingDeviceModel
    {
        public DeviceOperatingModeEnum OperatingMode { get; set; }
    }
}

namespace Brimerel.Xcalibur.Common.Models.Exceptions
{
    /// <summary>
    /// A request to a web service failed; the response body tells why.
    /// </summary>
    public class XcsWebClientException : Exception
    {
        /// <summary>
        /// Creates the exception with the service's error and response body.
        /// </summary>
        public XcsWebClientException(string errorMessage, string responseContent, Exception innerException = null)
            : base(errorMessage, innerException)
        {
            ErrorMessage = errorMessage;
            ResponseContent = responseContent;
        }

        public string ErrorMessage { get; }

        public string ResponseContent { get; }
    }
}

namespace Brimerel.Xcalibur.Common.Models.Experiment.Constants
{
    /// <summary>
    /// How far a sample has run.
    /// </summary>
    public enum SampleRunStatus
    {
        Pending,
        Running,
        Done
    }
}

namespace Brimerel.Xcalibur.Common.Models.SequenceData
{
    using Brimerel.Xcalibur.Common.Models.Experiment.Constants;

    /// <summary>
    /// The run status of one sample in the acquisition queue.
    /// </summary>
    public interface IAcquisitionSampleStatusInfo
    {
        Guid Id { get; }

        /// <summary>
        /// How the queue labels the sample, e.g. as a re-injection.
        /// </summary>
        InjectionDisplayLabel DisplayLabel { get; }

        SampleRunStatus Status { get; }

        bool IsStartUpMethod { get; }

        bool IsShutDownMethod { get; }

        /// <summary>
        /// The raw file of the sample with its folder and extension.
        /// </summary>
        string RawFileNameFull { get; }

        string ProcessingMethodFile { get; }
    }
}
