// Stand-in for the acquisition manager contract of the acquisition service (not available here);
// see README.md.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Constants;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.SequenceData.Models;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;

namespace BrimerelFisher.Xcalibur.Service.Contract
{
    /// <summary>
    /// The connection to the acquisition service: the queue of sequences, the devices and the run.
    /// </summary>
    public interface IAcquisitionManager
    {
        /// <summary>
        /// The service asks for an error message to be shown.
        /// </summary>
        event EventHandler<string> RequestShowErrorMessage;

        /// <summary>
        /// A connection attempt ended; the argument is its error message, empty on success.
        /// </summary>
        event EventHandler<string> RequestConnectFinishedNotification;

        /// <summary>
        /// Progress text while the acquisition service is restarted.
        /// </summary>
        event Action<string> RefreshRestartAcquisitionServiceStatus;

        /// <summary>
        /// The monitor or acquisition service changed state (started, stopped, paused).
        /// </summary>
        event Action FoundationServicesStateChanged;

        /// <summary>
        /// An instrument sent a message to be shown.
        /// </summary>
        event EventHandler<DeviceMessage> DeviceMessageReceived;

        /// <summary>
        /// The status of a configured device changed.
        /// </summary>
        event EventHandler<DeviceDetailStatus> DeviceStatusChanged;

        bool IsConnected { get; }

        /// <summary>
        /// True when at least one device is configured.
        /// </summary>
        bool AnyConfiguredDevices { get; }

        bool AreAnyInstrumentsInError { get; }

        /// <summary>
        /// The name of the instrument configuration the service runs with; empty when none.
        /// </summary>
        string ActiveNamedInstrumentConfiguration { get; }

        string LastUsedInstrumentMethodFile { get; }

        string LastCompletedSeqFile { get; }

        string LastCompletedRawFile { get; }

        string InProcessSeqFile { get; }

        /// <summary>
        /// The sequence last sent for reprocessing; the program sets it when it queues one.
        /// </summary>
        string LastReprocessedSeqFile { get; set; }

        void ConnectToAcquisitionService(TimeSpan timeout);

        void DisconnectFromAcquisitionService();

        bool IsMonitorServiceRunning();

        bool IsAcquisitionServicePaused();

        bool IsAcquisitionServiceStopped();

        string[] GetInstalledDeviceNames();

        /// <summary>
        /// True when the MS of the configuration is a simulator.
        /// </summary>
        bool IsMsSimulatorConfigured();

        /// <summary>
        /// True when the instrument interface (SII) runs in simulation.
        /// </summary>
        bool IsSiiSimulationConfigured();

        /// <summary>
        /// The status of each device of the named instrument configuration.
        /// </summary>
        Task<IList<DeviceDetailStatus>> GetDeviceStatusInfo(string instrumentConfigurationName);

        /// <summary>
        /// The run state of the instrument (all instruments when the name is empty); null when
        /// nothing has run. <paramref name="refresh"/> asks for the state now rather than the last
        /// one reported.
        /// </summary>
        Task<RunStateModelInfo> GetRunStateInfo(bool refresh, string instrumentName = "");

        Task Start();

        void Stop();

        void Pause();

        void Resume();

        Task<bool> IsPaused();

        void SetAllDevicesOperationMode(DeviceOperatingModeEnum mode);

        void SetDeviceOperatingMode(string deviceName, DeviceOperatingModeEnum mode);

        /// <summary>
        /// True when every configured device is ready; otherwise the statuses of all devices.
        /// </summary>
        bool AreInstrumentsReady(out DeviceDetailStatus[] deviceStatuses);

        /// <summary>
        /// True when a configured device is in standby or off; the statuses of those devices.
        /// </summary>
        bool AreAnyInstrumentsInStandByOff(out DeviceDetailStatus[] deviceStatuses);

        /// <summary>
        /// Queues the rows of the sequence with the given run options and tray.
        /// </summary>
        bool SubmitSequence(ExperimentSettingsModel experimentSettingsModel, ISequenceData sequenceData, string selectedTrayName);

        /// <summary>
        /// The ids of the queued sequences of the instrument; all instruments when the name is empty.
        /// </summary>
        Task<Guid[]> GetSequenceQueue(string instrumentName);

        Task<AcquisitionSequenceInfo> GetSequenceInfo(Guid sequenceId, string instrumentName);

        Task<SampleInformationModel> GetSampleInformation(Guid sequenceId, Guid sampleId);

        void RemoveSequence(Guid sequenceId);

        void RemoveSample(Guid sequenceId, Guid sampleId);

        void RemoveSamples(Guid sequenceId, Guid[] sampleIds);

        /// <summary>
        /// The name of the configured autosampler device; empty when there is none.
        /// </summary>
        Task<string> GetConfiguredAutosamplerDevice();
    }
}
