/*
 * Builds the experiment settings shown to the user from the last settings saved in the registry,
 * and writes them back. Load converts the stored settings to a model, then fills its device lists
 * by asking the acquisition manager which devices the active instrument configuration has.
 * InitializeInstrumentSettings must run before SetSelectedStartInstrument, because it sets the
 * _firstNewAutosampler field that the later step reads. Write only converts the model back and
 * hands it to the registry provider.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;
using BrimerelFisher.Xcalibur.HomePage.Extensions;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;
using BrimerelFisher.Xcalibur.Service.Contract.Extensions;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.Composition;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    [SuppressMessage("StyleCop.CSharp.LayoutRules",
        "SA1503:BracesMustNotBeOmitted",
        Justification = "Legacy code uses this format extensively")]
    [Export(typeof(IExperimentSettingsProvider))]
    internal class ExperimentSettingsProvider : IExperimentSettingsProvider
    {
        private readonly IAcquisitionManager _acquisitionManager;
        private readonly ILegacyRegistryProvider _legacyRegistryProvider;
        /// <summary>
        /// Description of the first configured autosampler whose saved entry is not exactly "No",
        /// or empty when there is none; set by InitializeInstrumentSettings and read by
        /// SetSelectedStartInstrument.
        /// </summary>
        private string _firstNewAutosampler;

        [ImportingConstructor]
        public ExperimentSettingsProvider(
            ILegacyRegistryProvider legacyRegistryProvider,
            IAcquisitionManager acquisitionManager)
        {
            _legacyRegistryProvider = legacyRegistryProvider;
            _acquisitionManager = acquisitionManager;
        }

        /// <summary>
        /// Load the application experiment settings
        /// </summary>
        /// <returns>ExperimentSettingsModel</returns>
        public async Task<ExperimentSettingsModel> Load(bool isLegacySettings = true)
        {
            // isLegacySettings goes straight to the registry provider, which uses it to pick the
            // stored settings to read; Write passes the same flag when saving.
            var experimentSettings = _legacyRegistryProvider.RetrieveExperimentLastSettingsFromRegistry(
                    isLegacySettings).ToExperimentSettingsModel();
            // The device lists are filled in place on this model, so this has to finish before the
            // model is returned.
            await InitializeActiveDevices(experimentSettings).ConfigureAwait(false);
            return experimentSettings;
        }

        /// <summary>
        /// Write settings to the registry
        /// </summary>
        /// <param name="experimentSettingsModel">The experiment settings model.</param>
        public void Write(ExperimentSettingsModel experimentSettingsModel, bool isLegacySettings = true)
        {
            var experimentLastSettingsModel = experimentSettingsModel.ToExperimentLastSettingsModel();
            _legacyRegistryProvider.WriteExperimentLastSettingsToRegistry(experimentLastSettingsModel, isLegacySettings);
        }

        /// <summary>
        /// Fills the model's device data in order: configured devices, then the available and
        /// in-use lists, then the start instrument. A start instrument taken from saved settings
        /// can be replaced by an autosampler, but only when some configured device has no saved
        /// entry.
        /// </summary>
        private async Task InitializeActiveDevices(ExperimentSettingsModel experimentSettings)
        {
            var instrumentSettingsModel = experimentSettings.ExperimentInstrumentSettingsModel;

            // add the available list of models
            var deviceInfos = await _acquisitionManager.GetDeviceStatusInfo(
                _acquisitionManager.ActiveNamedInstrumentConfiguration);
            // InitializeInstrumentSettings walks this list, so it has to be set before that call.
            instrumentSettingsModel.ConfiguredDeviceInfos = deviceInfos;

            // initialize the models
            instrumentSettingsModel.AvailableInstrumentSettingsModels = new ObservableCollection<InstrumentInUseModel>();
            // Fresh collections replace any earlier ones, so each Load rebuilds both lists from
            // scratch.
            instrumentSettingsModel.CurrentInstrumentSettingsModels = new ObservableCollection<InstrumentInUseModel>();

            // add the devices from the configured list
            InitializeInstrumentSettings(experimentSettings);
            // The first pick comes from the in-use list: the entry whose name matched the saved
            // SelectedStartInstrumentName.
            instrumentSettingsModel.SelectedStartInstrument = instrumentSettingsModel.CurrentInstrumentSettingsModels.FirstOrDefault(
                x => x.InUse && x.Selected);

            // check if the used instruments worked
            var failed = experimentSettings.ConfiguredDeviceList.ToInstrumentSettings(
                instrumentSettingsModel.AvailableInstrumentSettingsModels,
                experimentSettings.SelectedStartInstrumentName);

            // A device is new when it is configured but has no saved entry; with A saved "Yes" and
            // C unsaved, C gets IsNewDevice and this becomes true.
            instrumentSettingsModel.NewDevicesAvailable =
                instrumentSettingsModel.AvailableInstrumentSettingsModels.Count(instrument => instrument.IsNewDevice) > 0;
            // The value is the result of the ToInstrumentSettings extension run on the saved
            // device list against the available list, stored unchanged.
            instrumentSettingsModel.UsedDevicesFailed = failed;

            if (!instrumentSettingsModel.NewDevicesAvailable)
            {
                return;
            }

            SetSelectedStartInstrument(instrumentSettingsModel);
        }

        /// <summary>
        /// Moves the selection in the available list to the in-use entry named by
        /// _firstNewAutosampler; if nothing matches, for example when the field is empty, the
        /// current selection is left as it was.
        /// </summary>
        private void SetSelectedStartInstrument(
            ExperimentInstrumentSettingsModel instrumentSettingsModel)
        {
            var newSelectedStartInstrument =
                instrumentSettingsModel.AvailableInstrumentSettingsModels.FirstOrDefault(
                    x => x.InUse && x.Name.Equals(_firstNewAutosampler));

            if (newSelectedStartInstrument == null)
            {
                return;
            }

            // SelectedStartInstrument may still be an object from the in-use list, so its
            // counterpart in the available list is found by name and cleared.
            if (instrumentSettingsModel.SelectedStartInstrument != null)
            {
                // un-select current item
                var previousSelectedDevice =
                    instrumentSettingsModel.AvailableInstrumentSettingsModels.FirstOrDefault(
                        x => x.Name.Equals(instrumentSettingsModel.SelectedStartInstrument.Name));

                if (previousSelectedDevice != null)
                {
                    previousSelectedDevice.Selected = false;    // un-select current item
                }
            }

            newSelectedStartInstrument.Selected = true;
            // From here SelectedStartInstrument refers to the available-list entry rather than an
            // in-use-list entry.
            instrumentSettingsModel.SelectedStartInstrument = newSelectedStartInstrument;
        }

        /// <summary>
        /// Builds the available list from every configured device and the in-use list from those
        /// marked in use, then finds the first autosampler not turned off. Indices count per list:
        /// with A saved "Yes", B saved "No" and C unsaved, the available list gets A 0, B 1, C 2
        /// and the in-use list only A 0.
        /// </summary>
        private void InitializeInstrumentSettings(ExperimentSettingsModel experimentSettings)
        {
            var instrumentSettingsModel = experimentSettings.ExperimentInstrumentSettingsModel;
            var availableIndex = 0;
            var currentIndex = 0;

            // Cleared first so a value from an earlier Load does not survive when no autosampler
            // qualifies.
            _firstNewAutosampler = string.Empty;

            // all available devices
            foreach (var device in instrumentSettingsModel.ConfiguredDeviceInfos)
            {
                // Saved entries are matched to devices by exact comparison of the key with the
                // device description.
                var pair = experimentSettings.ConfiguredDeviceList.FirstOrDefault(
                    x => x.Key.Equals(device.Description));

                var key = pair.Key;
                var value = pair.Value;
                // A missing entry shows up as a null key or value; that device is listed as
                // available, in use, unselected and new, but is not added to the in-use list.
                if (key == null || value == null)   // no such device in list
                {
                    instrumentSettingsModel.AvailableInstrumentSettingsModels.Add(
                        new InstrumentInUseModel
                        {
                            Name = device.Description,
                            InUse = true,
                            Selected = false,
                            Index = availableIndex++,
                            IsNewDevice = true
                        });
                    continue;
                }

                var selected = key.Equals(experimentSettings.SelectedStartInstrumentName);
                // Any casing of "yes" counts as in use; every other value counts as not in use.
                var inUse = value.ToLower().Equals("yes");
                instrumentSettingsModel.AvailableInstrumentSettingsModels.Add(new InstrumentInUseModel
                {
                    Name = key,
                    InUse = inUse,
                    Selected = selected,
                    Index = availableIndex++
                });

                // Devices not in use stay in the available list but are kept out of the in-use
                // list.
                if (!inUse)
                {
                    continue;
                }

                instrumentSettingsModel.CurrentInstrumentSettingsModels.Add(new InstrumentInUseModel
                {
                    Name = key,
                    InUse = true,
                    Selected = selected,
                    Index = currentIndex++
                });
            }

            // new list
            foreach (var device in instrumentSettingsModel.ConfiguredDeviceInfos.Where(
                x => x.IsAutosampler).ToList())
            {
                // Only an exact "No" counts as turned off here, so an autosampler with no saved
                // entry or saved as "Yes" qualifies; the loop stops at the first match in
                // configured order.
                var isTurnedOff = experimentSettings.ConfiguredDeviceList.Any(
                    x => x.Key.Equals(device.Description) && x.Value.Equals("No"));
                if (!isTurnedOff)
                {
                    _firstNewAutosampler = device.Description;
                    return;
                }
            }
        }
    }
}
