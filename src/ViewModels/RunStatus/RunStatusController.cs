using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.Framework.Common;
using BrimerelFisher.Xcalibur.Framework.UI;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Client;
using BrimerelFisher.Xcalibur.HomePage.Models.AcquisitionInformation;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Services;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.RunStatus
{
    /// <summary>
    /// Keeps the run status list: first the run manager with the state of the run and the rows of
    /// what it works on, then each configured instrument with its status. It follows the
    /// acquisition service's device, run state, pause and connection events, passes the
    /// instruments' messages on and loads an instrument's status control through the
    /// instrument-control host.
    /// </summary>
    [Export(typeof(IRunStatusController))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class RunStatusController : IRunStatusController
    {
        private readonly IAcquisitionManager _acquisitionManager;
        private readonly IInstrumentControlHostController _instrumentControlHostController;
        private readonly IRunStatusModelUpdater _modelUpdater;
        private readonly ILogger _logger;
        private readonly RunStatusModel _model = new RunStatusModel();
        private string _sequenceLabel = AcquisitionConstants.SequenceLabel;
        private bool _showSequenceFullPath = true;
        private bool _showSampleName = true;

        [ImportingConstructor]
        public RunStatusController(IAcquisitionManager acquisitionManager, IInstrumentControlHostController instrumentControlHostController,
            IRunStatusModelUpdater modelUpdater, IServiceClientFactory serviceClientFactory, ILogger logger)
        {
            _acquisitionManager = acquisitionManager;
            _instrumentControlHostController = instrumentControlHostController;
            _modelUpdater = modelUpdater;
            _logger = logger;
            _modelUpdater.Initialize(_model);
            UnloadAllDeviceStatusControls = _instrumentControlHostController.UnloadAllInstrumentControls;
            RunningStatus = new ObservableBindingList<RunStatusItem> { new RunStatusItem { Name = AcquisitionConstants.RunManagerStatusLabel } };

            _acquisitionManager.RequestConnectFinishedNotification += AcquisitionManagerOnRequestConnectFinishedNotification;
            _acquisitionManager.DeviceStatusChanged += AcquisitionManagerOnDeviceStatusChanged;
            _acquisitionManager.DeviceMessageReceived += (sender, message) => DisplayMessageSendFromInstrumentHandler?.Invoke(this, message);
            var experimentClient = serviceClientFactory.GetExperimentClient();
            experimentClient.ExperimentAcqRunStateChangedEventRaised += (sender, e) => UpdateRunStateChanged(this, new Errors());
            experimentClient.ExperimentAcqPauseResumeChangedEventRaised += (sender, e) => UpdateRunStateChanged(this, new Errors());
        }

        public event EventHandler<DeviceMessage> DisplayMessageSendFromInstrumentHandler;

        /// <summary>
        /// The run manager first, then the instruments (or a "No Devices" row).
        /// </summary>
        public ObservableBindingList<RunStatusItem> RunningStatus { get; }

        /// <summary>
        /// Unloads the instruments' status controls from the instrument-control host unless the
        /// host supplies another action; called when the service connects, as the instruments
        /// may have changed.
        /// </summary>
        public Action UnloadAllDeviceStatusControls { get; set; }

        /// <summary>
        /// Shows the run status with these settings, reading it now when the service is connected.
        /// </summary>
        public void Initialization(string sequenceLabel, bool showSequenceFullPath, bool showSampleName)
        {
            _sequenceLabel = sequenceLabel;
            _showSequenceFullPath = showSequenceFullPath;
            _showSampleName = showSampleName;
            if (_acquisitionManager.IsConnected)
            {
                AcquisitionManagerOnRequestConnectFinishedNotification(this, string.Empty);
            }
        }

        /// <summary>
        /// Reads the run state of the service and shows it on the run manager's row, with the
        /// sequence, sample, row, vial, raw file and instrument method of the sample it concerns;
        /// false with the reason in <paramref name="errors"/> when the state cannot be read.
        /// </summary>
        public bool UpdateRunStateChanged(object sender, IErrors errors)
        {
            try
            {
                var runManager = new RunStatusItem { Name = AcquisitionConstants.RunManagerStatusLabel };
                var state = _acquisitionManager.GetRunStateInfo(true).Result;
                if (state != null)
                {
                    runManager.Status = (string.IsNullOrEmpty(state.AcqRunStateAlias) ? state.AcqRunState.ToString() : state.AcqRunStateAlias)
                                        + (_acquisitionManager.IsPaused().Result ? AcquisitionConstants.SequencePausedLabel : string.Empty);
                    var sequence = _acquisitionManager.GetSequenceInfo(state.SequenceId, string.Empty).Result;
                    var sample = _acquisitionManager.GetSampleInformation(state.SequenceId, state.SampleId).Result;
                    if (sequence != null && sample != null)
                    {
                        var fileName = _showSequenceFullPath ? sequence.WorkingSequenceFileName : Path.GetFileName(sequence.WorkingSequenceFileName);
                        var rows = new SortedDictionary<InfoViewRunStatusType, string>
                        {
                            [InfoViewRunStatusType.SequenceFileName] = _sequenceLabel
                                + (sequence.OtherSequenceData?.IsAcquireXSubmission == true ? AcquisitionConstants.AutoMsTag : string.Empty) + fileName,
                            [InfoViewRunStatusType.Samplename] = _showSampleName
                                ? AcquisitionConstants.SampleNameLabel + sample.SampleName
                                : AcquisitionConstants.SampleIdLabel + sample.SampleId,
                            [InfoViewRunStatusType.WorkingOn] = AcquisitionConstants.WorkingOnLabel + (sample.IsStartUpMethod
                                ? "Startup Method"
                                : sample.IsShutDownMethod ? "Shutdown Method" : "Sequence Row #" + sample.DisplayRowNumber),
                            [InfoViewRunStatusType.VialPos] = AcquisitionConstants.PositionLabel + sample.Vial,
                            [InfoViewRunStatusType.RawFileName] = AcquisitionConstants.RawFileNameLabel + sample.RawFileNameFull,
                            [InfoViewRunStatusType.InstMethodName] = AcquisitionConstants.InstMethodLabel + sample.InstrumentMethodFile
                        };
                        runManager.RunStatusNodeModel = rows.Values.Select(row => new RunStatusNodeModel { Name = row }).ToArray();
                    }
                }

                WpfUtils.SafeInvoke(() => RunningStatus[0] = runManager);
                return true;
            }
            catch (Exception e)
            {
                _logger?.LogError("RunStatusController.UpdateRunStateChanged", e);
                if (errors is Errors errorHolder)
                {
                    errorHolder.ErrorMessage = e.GetBaseException().Message;
                }

                return false;
            }
        }

        /// <summary>
        /// Loads the status control of the instrument into the instrument-control host; empty when
        /// it is loaded, otherwise the message for the user.
        /// </summary>
        public string LoadDeviceStatusControl(string deviceName)
        {
            return _instrumentControlHostController.LoadInstrumentControl(deviceName);
        }

        private async void AcquisitionManagerOnRequestConnectFinishedNotification(object sender, string errorMessage)
        {
            try
            {
                UnloadAllDeviceStatusControls?.Invoke();
                await _modelUpdater.RefreshDeviceStatus();
                ShowInstruments();
                UpdateRunStateChanged(this, new Errors());
            }
            catch (Exception e)
            {
                _logger?.LogError("RunStatusController: the instruments could not be read", e);
            }
        }

        private void AcquisitionManagerOnDeviceStatusChanged(object sender, DeviceDetailStatus deviceStatus)
        {
            _modelUpdater.UpdateDeviceStatus(deviceStatus);
            ShowInstruments();
        }

        /// <summary>
        /// Replaces the rows after the run manager with one row for each configured instrument.
        /// </summary>
        private void ShowInstruments()
        {
            var instruments = _model.RunStatus.Count == 0
                ? new[] { new RunStatusItem { Name = AcquisitionConstants.NoDevicesConfigured } }
                : _model.RunStatus.Select(device => new RunStatusItem
                {
                    Name = device.Value.Name,
                    DeviceName = device.Key,
                    Status = device.Value.Status,
                    IsInstrumentNode = true
                }).ToArray();
            WpfUtils.SafeInvoke(() =>
            {
                while (RunningStatus.Count > 1)
                {
                    RunningStatus.RemoveAt(1);
                }

                foreach (var instrument in instruments)
                {
                    RunningStatus.Add(instrument);
                }
            });
        }
    }
}
