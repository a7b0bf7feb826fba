// Stand-in for the acquisition manager of the acquisition service client (not available here);
// see README.md. Plain stand-in: it keeps the connection flag, the configured devices and the
// service states it is given, queues submitted sequences in the shared AcquisitionService, and
// answers from that state. The instrument configuration (its name and devices) is read from
// InstrumentConfiguration.txt next to the program when the program has one; each line is
// "configuration|<name>" or "device|<name>|<kind>" (AutosamplerProvider reads the autosampler
// lines), and '#' starts a comment line. Events the real service raises by itself are raised
// through the public Raise... methods.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Constants;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Constants;
using Brimerel.Xcalibur.Common.Models.SequenceData.Models;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquisition
{
    /// <summary>
    /// The connection to the (simulated) acquisition service.
    /// </summary>
    [Export(typeof(IAcquisitionManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class AcquisitionManager : IAcquisitionManager, IDisposable
    {
        private readonly AcquisitionService _service;
        private readonly object _lock = new object();
        private readonly List<DeviceState> _devices = new List<DeviceState>();
        private bool _isConnected;
        private bool _isMonitorServiceRunning = true;
        private bool _isAcquisitionServicePaused;
        private bool _isAcquisitionServiceStopped;
        private bool _reconnectWhenDriversLoaded;

        /// <summary>
        /// Creates the manager over the shared service state, with the instrument configuration
        /// next to the program (none when there is no program, as in tests).
        /// </summary>
        [ImportingConstructor]
        public AcquisitionManager(AcquisitionService service)
        {
            _service = service;
            DeviceLoader.DriversLoadedChanged += OnDriversLoadedChanged;
            LoadInstrumentConfiguration(InstrumentConfigurationPath);
        }

        /// <summary>
        /// The instrument configuration file next to the program; null when there is no program.
        /// </summary>
        internal static string InstrumentConfigurationPath
        {
            get
            {
                var program = Assembly.GetEntryAssembly();
                return program == null ? null : Path.Combine(Path.GetDirectoryName(program.Location), "InstrumentConfiguration.txt");
            }
        }

        /// <inheritdoc />
        public event EventHandler<string> RequestShowErrorMessage;

        /// <inheritdoc />
        public event EventHandler<string> RequestConnectFinishedNotification;

        /// <inheritdoc />
        public event Action<string> RefreshRestartAcquisitionServiceStatus;

        /// <inheritdoc />
        public event Action FoundationServicesStateChanged;

        /// <inheritdoc />
        public event EventHandler<DeviceMessage> DeviceMessageReceived;

        /// <inheritdoc />
        public event EventHandler<DeviceDetailStatus> DeviceStatusChanged;

        /// <inheritdoc />
        public bool IsConnected => _isConnected;

        /// <inheritdoc />
        public bool AnyConfiguredDevices
        {
            get
            {
                lock (_lock)
                {
                    return _devices.Count > 0;
                }
            }
        }

        /// <inheritdoc />
        public bool AreAnyInstrumentsInError
        {
            get
            {
                lock (_lock)
                {
                    return _devices.Any(d => d.IsInError);
                }
            }
        }

        /// <summary>
        /// The name of the instrument configuration the service runs with; empty when none is set.
        /// </summary>
        public string ActiveNamedInstrumentConfiguration
        {
            get => _service.ActiveNamedInstrumentConfiguration;
            set => _service.ActiveNamedInstrumentConfiguration = value;
        }

        /// <summary>
        /// The instrument method of the last row submitted.
        /// </summary>
        public string LastUsedInstrumentMethodFile { get; private set; }

        /// <inheritdoc />
        public string LastCompletedSeqFile => _service.LastCompletedSeqFile;

        /// <inheritdoc />
        public string LastCompletedRawFile => _service.LastCompletedRawFile;

        /// <inheritdoc />
        public string InProcessSeqFile => _service.InProcessSeqFile;

        /// <inheritdoc />
        public string LastReprocessedSeqFile { get; set; }

        /// <summary>
        /// The name of the application that submits sequences through this manager; the queue
        /// reports it as the owner of the sequences.
        /// </summary>
        public string ClientApplicationName { get; set; } = AppStrings.ApplicationName;

        /// <summary>
        /// True when the MS of the configuration is a simulator.
        /// </summary>
        public bool MsSimulatorConfigured { get; set; }

        /// <summary>
        /// True when the instrument interface runs in simulation.
        /// </summary>
        public bool SiiSimulationConfigured { get; set; }

        /// <inheritdoc />
        public void ConnectToAcquisitionService(TimeSpan timeout)
        {
            _isConnected = true;
            RequestConnectFinishedNotification?.Invoke(this, string.Empty);
        }

        /// <inheritdoc />
        public void DisconnectFromAcquisitionService()
        {
            _isConnected = false;
        }

        /// <inheritdoc />
        public bool IsMonitorServiceRunning() => _isMonitorServiceRunning;

        /// <inheritdoc />
        public bool IsAcquisitionServicePaused() => _isAcquisitionServicePaused;

        /// <inheritdoc />
        public bool IsAcquisitionServiceStopped() => _isAcquisitionServiceStopped;

        /// <summary>
        /// Sets the states of the monitor and acquisition services and raises
        /// <see cref="FoundationServicesStateChanged"/>.
        /// </summary>
        public void SetFoundationServicesState(bool isMonitorServiceRunning, bool isAcquisitionServicePaused, bool isAcquisitionServiceStopped)
        {
            _isMonitorServiceRunning = isMonitorServiceRunning;
            _isAcquisitionServicePaused = isAcquisitionServicePaused;
            _isAcquisitionServiceStopped = isAcquisitionServiceStopped;
            FoundationServicesStateChanged?.Invoke();
        }

        /// <inheritdoc />
        public bool IsMsSimulatorConfigured() => MsSimulatorConfigured;

        /// <inheritdoc />
        public bool IsSiiSimulationConfigured() => SiiSimulationConfigured;

        /// <summary>
        /// Adds a device to the instrument configuration. It starts On and ready.
        /// </summary>
        public void AddDevice(string name, string description, bool isAutosampler)
        {
            lock (_lock)
            {
                _devices.Add(new DeviceState(name, description, isAutosampler));
            }
        }

        /// <summary>
        /// Sets the state of a configured device and raises <see cref="DeviceStatusChanged"/>.
        /// </summary>
        public void SetDeviceState(string name, string status, bool isReady, bool isInError)
        {
            DeviceDetailStatus changed;
            lock (_lock)
            {
                var device = FindDevice(name);
                device.Status = status;
                device.IsReady = isReady;
                device.IsInError = isInError;
                changed = device.ToDetailStatus();
            }

            DeviceStatusChanged?.Invoke(this, changed);
        }

        /// <inheritdoc />
        public string[] GetInstalledDeviceNames()
        {
            lock (_lock)
            {
                return _devices.Select(d => d.Name).ToArray();
            }
        }

        /// <inheritdoc />
        public Task<IList<DeviceDetailStatus>> GetDeviceStatusInfo(string instrumentConfigurationName)
        {
            lock (_lock)
            {
                IList<DeviceDetailStatus> statuses = instrumentConfigurationName == ActiveNamedInstrumentConfiguration
                    ? _devices.Select(d => d.ToDetailStatus()).ToList()
                    : new List<DeviceDetailStatus>();
                return Task.FromResult(statuses);
            }
        }

        /// <inheritdoc />
        public void SetAllDevicesOperationMode(DeviceOperatingModeEnum mode)
        {
            foreach (var name in GetInstalledDeviceNames())
            {
                SetDeviceOperatingMode(name, mode);
            }
        }

        /// <inheritdoc />
        public void SetDeviceOperatingMode(string deviceName, DeviceOperatingModeEnum mode)
        {
            DeviceDetailStatus changed;
            lock (_lock)
            {
                var device = FindDevice(deviceName);
                device.Mode = mode;
                changed = device.ToDetailStatus();
            }

            DeviceStatusChanged?.Invoke(this, changed);
        }

        /// <inheritdoc />
        public bool AreInstrumentsReady(out DeviceDetailStatus[] deviceStatuses)
        {
            lock (_lock)
            {
                deviceStatuses = _devices.Select(d => d.ToDetailStatus()).ToArray();
                return _devices.All(d => d.IsReady && !d.IsInError && d.Mode == DeviceOperatingModeEnum.On);
            }
        }

        /// <inheritdoc />
        public bool AreAnyInstrumentsInStandByOff(out DeviceDetailStatus[] deviceStatuses)
        {
            lock (_lock)
            {
                deviceStatuses = _devices.Where(d => d.Mode != DeviceOperatingModeEnum.On).Select(d => d.ToDetailStatus()).ToArray();
                return deviceStatuses.Length > 0;
            }
        }

        /// <inheritdoc />
        public Task<string> GetConfiguredAutosamplerDevice()
        {
            lock (_lock)
            {
                return Task.FromResult(_devices.FirstOrDefault(d => d.IsAutosampler)?.Name ?? string.Empty);
            }
        }

        /// <summary>
        /// Raises <see cref="DeviceMessageReceived"/> as when an instrument sends a message.
        /// </summary>
        public void RaiseDeviceMessage(DeviceMessage message)
        {
            DeviceMessageReceived?.Invoke(this, message);
        }

        /// <summary>
        /// Raises <see cref="RequestShowErrorMessage"/> as when the service reports an error.
        /// </summary>
        public void RaiseErrorMessage(string errorMessage)
        {
            RequestShowErrorMessage?.Invoke(this, errorMessage);
        }

        /// <summary>
        /// Raises <see cref="RefreshRestartAcquisitionServiceStatus"/> as when the service reports
        /// the progress of a restart.
        /// </summary>
        public void RaiseRestartStatus(string status)
        {
            RefreshRestartAcquisitionServiceStatus?.Invoke(status);
        }

        /// <summary>
        /// Resumes a paused acquisition.
        /// </summary>
        public Task Start()
        {
            _service.SetPaused(false);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Aborts the sample being acquired.
        /// </summary>
        public void Stop()
        {
            _service.AbortRunningSample();
        }

        /// <inheritdoc />
        public void Pause()
        {
            _service.SetPaused(true);
        }

        /// <inheritdoc />
        public void Resume()
        {
            _service.SetPaused(false);
        }

        /// <inheritdoc />
        public Task<bool> IsPaused()
        {
            return Task.FromResult(_service.IsPaused);
        }

        /// <inheritdoc />
        public Task<RunStateModelInfo> GetRunStateInfo(bool refresh, string instrumentName = "")
        {
            return Task.FromResult(_service.RunState);
        }

        /// <summary>
        /// Queues the rows from the start to the end row of the options (1-based; an end row of 0
        /// means the last row), preceded by the startup and followed by the shutdown method when
        /// the options name them. False when not connected or there are no rows.
        /// </summary>
        public bool SubmitSequence(ExperimentSettingsModel experimentSettingsModel, ISequenceData sequenceData, string selectedTrayName)
        {
            if (!_isConnected || sequenceData?.Samples == null || sequenceData.Samples.Count == 0)
            {
                return false;
            }

            var startRow = Math.Max(1, experimentSettingsModel.StartRowNumber);
            var endRow = experimentSettingsModel.EndRowNumber <= 0
                ? sequenceData.Samples.Count
                : Math.Min(experimentSettingsModel.EndRowNumber, sequenceData.Samples.Count);
            if (startRow > endRow)
            {
                return false;
            }

            var samples = new List<SampleInformationModel>();
            if (!string.IsNullOrWhiteSpace(experimentSettingsModel.StartupInstrumentMethod))
            {
                samples.Add(new SampleInformationModel { Id = Guid.NewGuid(), InjectionId = Guid.NewGuid(), IsStartUpMethod = true });
            }

            for (var row = startRow; row <= endRow; row++)
            {
                var sample = sequenceData.Samples[row - 1];
                samples.Add(new SampleInformationModel
                {
                    Id = Guid.NewGuid(),
                    InjectionId = Guid.NewGuid(),
                    DisplayRowNumber = row,
                    Status = SampleRunStatus.Pending,
                    DisplayLabel = InjectionDisplayLabel.Unknown,
                    RawFileNameFull = Path.Combine(sample.Path ?? string.Empty, Path.ChangeExtension(sample.RawFileName ?? string.Empty, ".raw")),
                    ProcessingMethodFile = sample.ProcessingMethodFile,
                    SampleName = sample.SampleName,
                    SampleId = sample.SampleId,
                    Vial = sample.Vial,
                    InstrumentMethodFile = sample.InstrumentMethodFile
                });
                LastUsedInstrumentMethodFile = sample.InstrumentMethodFile;
            }

            if (!string.IsNullOrWhiteSpace(experimentSettingsModel.ShutdownInstrumentMethod))
            {
                samples.Add(new SampleInformationModel { Id = Guid.NewGuid(), InjectionId = Guid.NewGuid(), IsShutDownMethod = true });
            }

            _service.AddSequence(ActiveNamedInstrumentConfiguration, new AcquisitionSequenceInfo
            {
                ApplicationName = ClientApplicationName,
                WorkingSequenceFileName = sequenceData.SequenceFileName,
                OtherSequenceData = new OtherSequenceData { StartSequenceRowNumber = startRow },
                AcquisitionSamples = samples
            });
            return true;
        }

        /// <inheritdoc />
        public Task<Guid[]> GetSequenceQueue(string instrumentName)
        {
            return Task.FromResult(_service.GetSequenceIds(instrumentName));
        }

        /// <inheritdoc />
        public Task<AcquisitionSequenceInfo> GetSequenceInfo(Guid sequenceId, string instrumentName)
        {
            return Task.FromResult(_service.GetSequence(sequenceId));
        }

        /// <inheritdoc />
        public Task<SampleInformationModel> GetSampleInformation(Guid sequenceId, Guid sampleId)
        {
            return Task.FromResult(_service.GetSample(sequenceId, sampleId));
        }

        /// <inheritdoc />
        public void RemoveSequence(Guid sequenceId)
        {
            _service.RemoveSequence(sequenceId);
        }

        /// <inheritdoc />
        public void RemoveSample(Guid sequenceId, Guid sampleId)
        {
            _service.RemoveSamples(sequenceId, new[] { sampleId });
        }

        /// <inheritdoc />
        public void RemoveSamples(Guid sequenceId, Guid[] sampleIds)
        {
            _service.RemoveSamples(sequenceId, sampleIds);
        }

        /// <summary>
        /// Stops following the device drivers.
        /// </summary>
        public void Dispose()
        {
            DeviceLoader.DriversLoadedChanged -= OnDriversLoadedChanged;
        }

        /// <summary>
        /// The service empties its queue and drops its clients while its drivers are unloaded, and
        /// connects them again once they are loaded.
        /// </summary>
        private void OnDriversLoadedChanged(bool loaded)
        {
            if (!loaded)
            {
                _service.ClearQueue();
                _reconnectWhenDriversLoaded |= _isConnected;
                DisconnectFromAcquisitionService();
            }
            else if (_reconnectWhenDriversLoaded)
            {
                _reconnectWhenDriversLoaded = false;
                ConnectToAcquisitionService(TimeSpan.Zero);
            }
        }

        /// <summary>
        /// Reads the instrument configuration file, if it exists: its name and its devices, which
        /// start On; a device of kind Autosampler is the autosampler.
        /// </summary>
        private void LoadInstrumentConfiguration(string path)
        {
            foreach (var fields in ReadInstrumentConfiguration(path))
            {
                if (fields[0] == "configuration")
                {
                    ActiveNamedInstrumentConfiguration = fields[1];
                }
                else if (fields[0] == "device")
                {
                    AddDevice(fields[1], fields[2], fields[2] == "Autosampler");
                }
            }
        }

        /// <summary>
        /// The fields of each line of an instrument configuration file, comment lines left out; none
        /// when the file does not exist.
        /// </summary>
        internal static List<string[]> ReadInstrumentConfiguration(string path)
        {
            return File.Exists(path)
                ? File.ReadAllLines(path).Where(line => !line.StartsWith("#")).Select(line => line.Split('|')).ToList()
                : new List<string[]>();
        }

        private DeviceState FindDevice(string name)
        {
            return _devices.FirstOrDefault(d => d.Name == name)
                ?? throw new ArgumentException("No device '" + name + "' is configured.", nameof(name));
        }

        /// <summary>
        /// A configured device as the stand-in keeps it.
        /// </summary>
        private sealed class DeviceState
        {
            public DeviceState(string name, string description, bool isAutosampler)
            {
                Name = name;
                Description = description;
                IsAutosampler = isAutosampler;
                IsReady = true;
                Mode = DeviceOperatingModeEnum.On;
            }

            public string Name { get; }

            public string Description { get; }

            public bool IsAutosampler { get; }

            public string Status { get; set; }

            public bool IsReady { get; set; }

            public bool IsInError { get; set; }

            public DeviceOperatingModeEnum Mode { get; set; }

            public DeviceDetailStatus ToDetailStatus()
            {
                return new DeviceDetailStatus
                {
                    Name = Name,
                    Description = Description,
                    Status = Status,
                    IsAutosampler = IsAutosampler,
                    AcqDeviceStatus = new ExecutingDeviceModel { OperatingMode = Mode }
                };
            }
        }
    }
}
