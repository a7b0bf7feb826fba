// Stand-in for the run options data model of the instrument software (not available here); see
// README.md.
using System.Collections.Generic;

namespace BrimerelFisher.Xcalibur.Service.Contract.DataModel
{
    /// <summary>
    /// The options a sequence is submitted with: the instruments, rows, programs and processing.
    /// </summary>
    public class ExperimentSettingsModel
    {
        /// <summary>
        /// Device names and their values in pairs: name, value, name, value.
        /// </summary>
        public string[] RegistryDevices { get; set; } = new string[0];

        /// <summary>
        /// The value chosen for each configured device, by name.
        /// </summary>
        public Dictionary<string, string> ConfiguredDeviceList { get; set; } = new Dictionary<string, string>();

        public string SelectedStartInstrumentName { get; set; }

        public string StartupInstrumentMethod { get; set; }

        public string ShutdownInstrumentMethod { get; set; }

        public string PreAcquisitionProgram { get; set; }

        public string PostAcquisitionProgram { get; set; }

        public int SystemPowerScheme { get; set; }

        public bool StartWhenReady { get; set; }

        public bool PreAcquisitionSynchronous { get; set; }

        public bool PostAcquisitionSynchronous { get; set; }

        public bool UseQualitativeProcess { get; set; }

        public bool UseQuantitativeProcess { get; set; }

        public bool ReportsChecked { get; set; }

        public bool CreateSummary { get; set; }

        public bool UsePrograms { get; set; }

        public bool Priority { get; set; }

        public int StartRowNumber { get; set; }

        public int EndRowNumber { get; set; }

        public string UserName { get; set; }
    }
}
