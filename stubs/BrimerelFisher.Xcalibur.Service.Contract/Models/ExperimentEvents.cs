// Stand-in for the experiment events of the acquisition service (not available here); see
// README.md.
using System;
using Brimerel.Xcalibur.Common.Models.Experiment.Constants;
using Brimerel.Xcalibur.Common.Models.Experiment.Services;

namespace Brimerel.Xcalibur.Common.Models.Experiment.Events
{
    /// <summary>
    /// Base of the events of an experiment job.
    /// </summary>
    public class ExperimentEventArgsBase : EventArgs
    {
        public string JobId { get; set; }
    }

    /// <summary>
    /// An experiment job started.
    /// </summary>
    public class ExperimentStartEventArgs : ExperimentEventArgsBase
    {
    }

    /// <summary>
    /// An experiment job ended.
    /// </summary>
    public class ExperimentEndEventArgs : ExperimentEventArgsBase
    {
    }

    /// <summary>
    /// An experiment job was aborted.
    /// </summary>
    public class ExperimentAbortedEventArgs : ExperimentEventArgsBase
    {
    }

    /// <summary>
    /// What the running experiment job can do now.
    /// </summary>
    public class ExperimentRunStatusEventArgs : ExperimentEventArgsBase
    {
        public bool CanStop { get; set; }

        public bool CanResume { get; set; }

        public bool CanPause { get; set; }
    }

    /// <summary>
    /// An injection of an experiment started.
    /// </summary>
    public class InjectionStartEventArgs : InjectionEventArgsBase
    {
    }

    /// <summary>
    /// An injection of an experiment ended.
    /// </summary>
    public class InjectionEndEventArgs : InjectionEventArgsBase
    {
    }

    /// <summary>
    /// The acquisition of a queued sample started.
    /// </summary>
    public class InjectionAcquireStartEventArgs : EventArgs
    {
        public Guid SequenceId { get; set; }

        public Guid SampleId { get; set; }

        public AcqusitionRunState AcqRunState { get; set; }

        /// <summary>
        /// The text the service shows for the run state.
        /// </summary>
        public string AcqRunStateAlias { get; set; }
    }

    /// <summary>
    /// The acquisition of a queued sample ended.
    /// </summary>
    public class InjectionAcquireEndEventArgs : EventArgs
    {
        public Guid SequenceId { get; set; }

        public Guid SampleId { get; set; }
    }

    /// <summary>
    /// The acquisition was paused or resumed.
    /// </summary>
    public class ExperimentAcqPauseResumeChangedEventArgs : EventArgs
    {
        public AcquisitionPauseResume PauseResume { get; set; }
    }

    /// <summary>
    /// The run state of a queued sample changed.
    /// </summary>
    public class ExperimentAcqRunStateChangedEventArgs : EventArgs
    {
        public AcqusitionRunState AcqRunState { get; set; }

        public Guid SequenceId { get; set; }

        public Guid SampleId { get; set; }
    }

    /// <summary>
    /// A step of the run of a queued sample happened, e.g. its injection started.
    /// </summary>
    public class ExperimentAcqRunEventNotifyEventArgs : EventArgs
    {
        public AcquisitionRunEvent AcqRunEvent { get; set; }

        public Guid SequenceId { get; set; }

        public Guid SampleId { get; set; }
    }
}
