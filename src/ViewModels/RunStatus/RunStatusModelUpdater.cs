using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Client;
using BrimerelFisher.Xcalibur.HomePage.Models.AcquisitionInformation;
using BrimerelFisher.Xcalibur.Service.Contract;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.RunStatus
{
    /// <summary>
    /// Keeps the status of each configured instrument of a <see cref="RunStatusModel"/>, keyed by
    /// the instrument's configured name, from the acquisition manager.
    /// </summary>
    [Export(typeof(IRunStatusModelUpdater))]
    internal class RunStatusModelUpdater : IRunStatusModelUpdater
    {
        private readonly IAcquisitionManager _acquisitionManager;
        private RunStatusModel _model;

        [ImportingConstructor]
        public RunStatusModelUpdater(IAcquisitionManager acquisitionManager)
        {
            _acquisitionManager = acquisitionManager;
        }

        public void Initialize(RunStatusModel model)
        {
            _model = model;
        }

        /// <summary>
        /// Shows the instrument under its description (its name when it has none), with its state
        /// and operating mode, e.g. "Ready - On".
        /// </summary>
        public void UpdateDeviceStatus(DeviceDetailStatus deviceStatus)
        {
            var texts = new[] { deviceStatus.Status, deviceStatus.AcqDeviceStatus?.OperatingMode.ToString() };
            _model.RunStatus[deviceStatus.Name] = new ConfigDeviceStatus
            {
                Name = string.IsNullOrEmpty(deviceStatus.Description) ? deviceStatus.Name : deviceStatus.Description,
                Status = string.Join(" - ", texts.Where(text => !string.IsNullOrEmpty(text)))
            };
        }

        /// <summary>
        /// Reads the instruments of the active configuration again; none while not connected.
        /// </summary>
        public async Task RefreshDeviceStatus()
        {
            _model.RunStatus.Clear();
            if (!_acquisitionManager.IsConnected)
            {
                return;
            }

            foreach (var deviceStatus in await _acquisitionManager.GetDeviceStatusInfo(_acquisitionManager.ActiveNamedInstrumentConfiguration))
            {
                UpdateDeviceStatus(deviceStatus);
            }
        }
    }
}
