// Stand-in for the experiment models of the instrument software (not available here); see
// README.md.
using System;
using System.Collections.Generic;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using Brimerel.Xcalibur.Common.Models.Experiment.Constants;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;

namespace Brimerel.Xcalibur.Common.Models.Experiment
{
    /// <summary>
    /// An experiment the acquisition service runs as a workflow: its injections and run options.
    /// </summary>
    public interface IExperiment
    {
        IList<IInjection> Injections { get; }

        AcquisitionSettings Settings { get; set; }

        string SelectedTrayName { get; set; }

        /// <summary>
        /// The user labels of the experiment; label 19 carries the sequence extension data.
        /// </summary>
        string[] UserLabel { get; set; }

        /// <summary>
        /// Who submitted the experiment, for the audit trail.
        /// </summary>
        Cfr21AuditData AuditData { get; set; }

        BracketType Bracket { get; set; }
    }

    /// <summary>
    /// An experiment made of the rows of a sequence.
    /// </summary>
    public class StandardExperiment : IExperiment
    {
        /// <inheritdoc />
        public IList<IInjection> Injections { get; } = new List<IInjection>();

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
    /// One injection: a sequence row to acquire.
    /// </summary>
    public class Injection : IInjection
    {
        /// <inheritdoc />
        public Guid Id { get; set; } = Guid.NewGuid();

        /// <inheritdoc />
        public string VialPosition { get; set; }

        public double InjectionVolume { get; set; }

        public string InstrumentMethodFile { get; set; }

        /// <summary>
        /// The folder the raw file is written to.
        /// </summary>
        public string Path { get; set; }

        /// <inheritdoc />
        public string RawFileNameWithExtension { get; set; }

        /// <inheritdoc />
        public string RawFileNameWithoutExtension { get; set; }

        /// <inheritdoc />
        public InjectionStatus Status { get; set; }
    }

    /// <summary>
    /// The method files of one injection group of an AcquireX experiment.
    /// </summary>
    public class GroupParameters
    {
        public string FullScanMethod { get; set; }

        public string MsnTemplateMethod { get; set; }
    }

    /// <summary>
    /// The kind of an AcquireX experiment.
    /// </summary>
    public enum AcquireXExperimentType
    {
        BackgroundExclusion,
        MixedMode,
        IPE,
        DeepScan,
        ADS
    }

    /// <summary>
    /// Where an injection stands in its run.
    /// </summary>
    public enum InjectionStatus
    {
        Pending,
        Running,
        Completed,
        Skipped,
        Aborted,
        Error
    }

    /// <summary>
    /// The step of a workflow.
    /// </summary>
    public enum WorkflowTiming
    {
        Initial,
        StartingUp,
        PreAcquisition,
        Acquiring,
        PostAcquisition,
        ShuttingDown,
        Other
    }

    /// <summary>
    /// The run options an experiment is submitted with.
    /// </summary>
    public class AcquisitionSettings
    {
        /// <summary>
        /// Device names and their values in pairs: name, value, name, value.
        /// </summary>
        public string[] AcquisitionDevices { get; set; }

        /// <summary>
        /// The value chosen for each configured device, by name.
        /// </summary>
        public Dictionary<string, string> ConfiguredDeviceList { get; set; }

        public int SystemPowerScheme { get; set; }

        public int StartRowNumber { get; set; }

        public int EndRowNumber { get; set; }

        public bool IsAutosamplerInUse { get; set; }

        /// <summary>
        /// The position of the start instrument in the instrument configuration; -1 when none.
        /// </summary>
        public int NamedInstConfgSelectedIndex { get; set; }

        public bool Priority { get; set; }

        public string SelectedStartInstrumentName { get; set; }

        public string StartupInstrumentMethod { get; set; }

        public string ShutdownInstrumentMethod { get; set; }

        public bool StartWhenReady { get; set; }

        public string UserName { get; set; }

        public bool IsAcquireXSubmission { get; set; }
    }

    /// <summary>
    /// The extension data of a sequence (kept as JSON in a user label): its capabilities.
    /// </summary>
    public class SequenceExtensionInfo
    {
        public IDictionary<CapabilityTypes, BaseCapability> Capabilities { get; set; }
    }

    /// <summary>
    /// The 21 CFR Part 11 record of who submitted an experiment, where and in which data set.
    /// </summary>
    public class Cfr21AuditData
    {
        /// <summary>
        /// Creates the record.
        /// </summary>
        public Cfr21AuditData(string windowsLogonName, string userName, string machineName, string applicationName, string dataSetName, string comment)
        {
            WindowsLogonName = windowsLogonName;
            UserName = userName;
            MachineName = machineName;
            ApplicationName = applicationName;
            DataSetName = dataSetName;
            Comment = comment;
        }

        public string WindowsLogonName { get; }

        public string UserName { get; }

        public string MachineName { get; }

        public string ApplicationName { get; }

        public string DataSetName { get; }

        public string Comment { get; }
    }

    /// <summary>
    /// The injection the acquisition service adds to a sequence for its own use; it is not shown.
    /// </summary>
    public static class HiddenInjection
    {
        /// <summary>
        /// The sample id of the hidden injection in the acquisition queue.
        /// </summary>
        public static readonly Guid AcquisitionSampleId = new Guid("00000000-0000-0000-0000-000000000001");
    }

    /// <summary>
    /// The run options of an AcquireX submission as the AcquireX page shows and returns them.
    /// </summary>
    public class AcquireXSubmissionSettings
    {
        public DeviceDetailStatus[] ConfiguredDeviceInfos { get; set; }

        public InstrumentInUseModel[] AvailableInstrumentSettingsModels { get; set; }

        public InstrumentInUseModel SelectedStartInstrument { get; set; }

        public string SelectedStartInstrumentName { get; set; }

        public bool NewDevicesAvailable { get; set; }

        public bool MissingPreviousDevices { get; set; }

        public string UserName { get; set; }

        public bool Priority { get; set; }

        public string StartupInstrumentMethod { get; set; }

        public string ShutdownInstrumentMethod { get; set; }

        public int SystemPowerScheme { get; set; }
    }
}

namespace Brimerel.Xcalibur.Common.Models.Experiment
{
    /// <summary>
    /// Fixed texts of the experiment models.
    /// </summary>
    public static class ConstantStrings
    {
        /// <summary>
        /// The group id of an injection that belongs to no group.
        /// </summary>
        public const string Ungrouped = "Ungrouped";

        /// <summary>
        /// The dash that joins the parts of a service error code in a response.
        /// </summary>
        public const char Dash = '-';
    }
}
