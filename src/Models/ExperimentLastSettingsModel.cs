using BrimerelFisher.Xcalibur.HomePage.Constants;

namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    /// <summary>
    /// The run options last used to submit a sequence, as kept in the registry.
    /// </summary>
    internal class ExperimentLastSettingsModel
    {
        /// <summary>
        /// Device names and their values in pairs: name, value, name, value.
        /// </summary>
        public string[] RegistryDevices { get; set; } = new string[0];

        public string SelectedStartInstrumentName { get; set; }

        public string StartupInstrumentMethod { get; set; }

        public string ShutdownInstrumentMethod { get; set; }

        public string PreAcquisitionProgram { get; set; }

        public string PostAcquisitionProgram { get; set; }

        public SystemOption SystemPowerScheme { get; set; }

        public bool StartWhenReady { get; set; }

        public bool PreAcquisitionSynchronous { get; set; }

        public bool PostAcquisitionSynchronous { get; set; }

        public bool UseQualitativeProcess { get; set; }

        public bool UseQuantitativeProcess { get; set; }

        public bool ReportsChecked { get; set; }

        public bool CreateSummary { get; set; }

        public bool UsePrograms { get; set; }

        public bool Priority { get; set; }
    }
}
