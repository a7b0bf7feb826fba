// Stand-in for the instrument settings data models of the instrument software (not available
// here); see README.md.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;

namespace BrimerelFisher.Xcalibur.Service.Contract.DataModel
{
    /// <summary>
    /// The instruments a run can use: the configured devices, the available and the current ones,
    /// and the start instrument.
    /// </summary>
    public class ExperimentInstrumentSettingsModel
    {
        /// <summary>
        /// The devices of the active instrument configuration with their status.
        /// </summary>
        public IList<DeviceDetailStatus> ConfiguredDeviceInfos { get; set; } = new List<DeviceDetailStatus>();

        /// <summary>
        /// Every instrument, in use or not.
        /// </summary>
        public ObservableCollection<InstrumentInUseModel> AvailableInstrumentSettingsModels { get; set; } = new ObservableCollection<InstrumentInUseModel>();

        /// <summary>
        /// The instruments in use.
        /// </summary>
        public ObservableCollection<InstrumentInUseModel> CurrentInstrumentSettingsModels { get; set; } = new ObservableCollection<InstrumentInUseModel>();

        /// <summary>
        /// The instrument that starts the run; null when none is chosen.
        /// </summary>
        public InstrumentInUseModel SelectedStartInstrument { get; set; }

        /// <summary>
        /// True when the configuration has devices the saved settings do not know.
        /// </summary>
        public bool NewDevicesAvailable { get; set; }

        /// <summary>
        /// True when a device the saved settings use is no longer configured.
        /// </summary>
        public bool UsedDevicesFailed { get; set; }
    }

    /// <summary>
    /// One instrument and whether it is used for the run.
    /// </summary>
    public class InstrumentInUseModel
    {
        public string Name { get; set; }

        public bool InUse { get; set; }

        /// <summary>
        /// True for the start instrument.
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// The position in its list.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// True when the saved settings did not know the device.
        /// </summary>
        public bool IsNewDevice { get; set; }
    }
}
