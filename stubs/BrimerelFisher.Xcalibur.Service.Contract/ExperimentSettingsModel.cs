// Stand-in for the run options data model of the instrument software (not available here); see
// README.md.
using System.Collections.Generic;
using System.Linq;

namespace BrimerelFisher.Xcalibur.Service.Contract.DataModel
{
    /// <summary>
    /// The options a sequence is submitted with: the instruments, rows, programs and processing.
    /// </summary>
    public class ExperimentSettingsModel
    {
        private string[] _registryDevices;

        /// <summary>
        /// True when the acquisition queue accepts a priority run.
        /// </summary>
        public bool IsPriorityAcceptable { get; set; }

        /// <summary>
        /// Device names and their values in pairs, as the acquisition service takes them.
        /// </summary>
        public string[] AcquisitionDevices { get; set; } = new string[0];

        /// <summary>
        /// The instruments of the configuration and which of them are used.
        /// </summary>
        public ExperimentInstrumentSettingsModel ExperimentInstrumentSettingsModel { get; set; } = new ExperimentInstrumentSettingsModel();

        /// <summary>
        /// The instruments chosen for the run, with whether each is in use.
        /// </summary>
        public IList<InstrumentInUseModel> InstrumentInUseModels { get; set; } = new List<InstrumentInUseModel>();

        public bool IsAutosamplerInUse { get; set; }

        /// <summary>
        /// The position of the start instrument in the instrument configuration; -1 when none.
        /// </summary>
        public int NamedInstConfgSelectedIndex { get; set; } = -1;

        public bool AutoProcess { get; set; }

        public bool GenerateReports { get; set; }

        public bool UseQuantitativeSummaryProcess { get; set; }

        /// <summary>
        /// Device names and their values in pairs, as the registry keeps them: name, value, name,
        /// value. Unless set, the instruments of <see cref="InstrumentInUseModels"/> and whether
        /// each is used ("Yes" or "No").
        /// </summary>
        public string[] RegistryDevices
        {
            get => _registryDevices ??
                   (InstrumentInUseModels ?? new List<InstrumentInUseModel>()).SelectMany(instrument => new[] { instrument.Name, instrument.InUse ? "Yes" : "No" }).ToArray();
            set => _registryDevices = value;
        }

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
