// Stand-in for the experiment models of the instrument software (not available here); see
// README.md.
using System;

namespace Brimerel.Xcalibur.Common.Models.Experiment
{
    /// <summary>
    /// An injection of an experiment.
    /// </summary>
    public interface IInjection
    {
    }

    /// <summary>
    /// An AcquireX experiment being run.
    /// </summary>
    public class AcqXExperiment
    {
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
    }
}

namespace Brimerel.Xcalibur.Common.Models.Experiment.Events
{
    /// <summary>
    /// Base of the injection events of an experiment.
    /// </summary>
    public class InjectionEventArgsBase : EventArgs
    {
    }

    /// <summary>
    /// The status of an injection changed.
    /// </summary>
    public class InjectionStatusChangedEventArgs : InjectionEventArgsBase
    {
    }

    /// <summary>
    /// The raw file name of an injection changed.
    /// </summary>
    public class InjectionFileNameChangedEventArgs : InjectionEventArgsBase
    {
    }

    /// <summary>
    /// An injection failed.
    /// </summary>
    public class InjectionErrorEventArgs : InjectionEventArgsBase
    {
    }

    /// <summary>
    /// An injection of an experiment was skipped.
    /// </summary>
    public class ExperimentInjectionSkippedEventArgs : EventArgs
    {
    }
}

namespace Brimerel.Xcalibur.Common.Models.SequenceData.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// A sample of a sequence in the acquisition queue.
    /// </summary>
    public class SampleInformationModel
    {
        public Guid Id { get; set; }

        public int DisplayRowNumber { get; set; }

        public bool IsStartUpMethod { get; set; }

        public bool IsShutDownMethod { get; set; }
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
    }

    /// <summary>
    /// A sequence in the acquisition queue with its samples.
    /// </summary>
    public class AcquisitionSequenceInfo
    {
        public OtherSequenceData OtherSequenceData { get; set; }

        public List<SampleInformationModel> AcquisitionSamples { get; set; }
    }
}

namespace Brimerel.Xcalibur.Common.Models.SequenceData.Events
{
    /// <summary>
    /// The list of sequences of an instrument changed.
    /// </summary>
    public class SequenceListChangedEventArgs : EventArgs
    {
    }
}

namespace Brimerel.Xcalibur.Common.Models.DeviceSystem.Models
{
    /// <summary>
    /// A message an instrument sends to be shown.
    /// </summary>
    public class DeviceMessage : EventArgs
    {
    }

    /// <summary>
    /// The status of one configured device.
    /// </summary>
    public class DeviceDetailStatus
    {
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

        string DisplayLabel { get; }

        SampleRunStatus Status { get; }

        bool IsStartUpMethod { get; }

        bool IsShutDownMethod { get; }
    }
}
