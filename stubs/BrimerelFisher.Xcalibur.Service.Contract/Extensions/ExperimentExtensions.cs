// Stand-in for the experiment conversions of the service contracts (not available here); see
// README.md.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Brimerel.Xcalibur.Common.Models.Experiment;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;

namespace BrimerelFisher.Xcalibur.Service.Contract.Extensions
{
    /// <summary>
    /// Turns run options and sequences into what the acquisition service runs.
    /// </summary>
    public static class ExperimentExtensions
    {
        /// <summary>
        /// The run options of an experiment taken from the options of a sequence submission.
        /// </summary>
        public static AcquisitionSettings ToAcquisitionSettings(this ExperimentSettingsModel experimentSettingsModel)
        {
            return new AcquisitionSettings
            {
                AcquisitionDevices = experimentSettingsModel.AcquisitionDevices,
                ConfiguredDeviceList = experimentSettingsModel.ConfiguredDeviceList,
                SystemPowerScheme = experimentSettingsModel.SystemPowerScheme,
                StartRowNumber = experimentSettingsModel.StartRowNumber,
                EndRowNumber = experimentSettingsModel.EndRowNumber,
                IsAutosamplerInUse = experimentSettingsModel.IsAutosamplerInUse,
                NamedInstConfgSelectedIndex = experimentSettingsModel.NamedInstConfgSelectedIndex,
                Priority = experimentSettingsModel.Priority,
                SelectedStartInstrumentName = experimentSettingsModel.SelectedStartInstrumentName,
                StartupInstrumentMethod = experimentSettingsModel.StartupInstrumentMethod,
                ShutdownInstrumentMethod = experimentSettingsModel.ShutdownInstrumentMethod,
                StartWhenReady = experimentSettingsModel.StartWhenReady,
                UserName = experimentSettingsModel.UserName
            };
        }

        /// <summary>
        /// An experiment with one injection for each of <paramref name="rowCount"/> rows of the
        /// sequence, starting at the 0-based row <paramref name="startRow"/>.
        /// </summary>
        public static IExperiment ToExperiment(this ISequenceData sequenceData, int startRow, int rowCount)
        {
            var experiment = new StandardExperiment();
            foreach (var sample in sequenceData.Samples.Skip(startRow).Take(rowCount))
            {
                var rawFileName = Path.GetFileNameWithoutExtension(sample.RawFileName ?? string.Empty);
                experiment.Injections.Add(new Injection
                {
                    VialPosition = sample.Vial,
                    InjectionVolume = sample.InjectionVolume,
                    InstrumentMethodFile = sample.InstrumentMethodFile,
                    Path = sample.Path,
                    RawFileNameWithoutExtension = rawFileName,
                    RawFileNameWithExtension = rawFileName + ".raw"
                });
            }

            return experiment;
        }

        /// <summary>
        /// Checks the saved device choices (name to "Yes"/"No") against the available instruments.
        /// True when a device saved as used, or the saved start instrument, is not available any
        /// more.
        /// </summary>
        public static bool ToInstrumentSettings(this Dictionary<string, string> configuredDeviceList, ObservableCollection<InstrumentInUseModel> availableInstruments, string selectedStartInstrumentName)
        {
            var available = new HashSet<string>(availableInstruments.Select(instrument => instrument.Name));
            var usedDeviceMissing = configuredDeviceList
                .Any(pair => string.Equals(pair.Value, "yes", System.StringComparison.OrdinalIgnoreCase) && !available.Contains(pair.Key));
            var startInstrumentMissing = !string.IsNullOrEmpty(selectedStartInstrumentName) && !available.Contains(selectedStartInstrumentName);
            return usedDeviceMissing || startInstrumentMissing;
        }
    }
}
