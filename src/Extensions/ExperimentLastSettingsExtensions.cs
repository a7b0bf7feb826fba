/*
 * Converts experiment settings between ExperimentSettingsModel and ExperimentLastSettingsModel.
 * Most fields are copied one to one. The power scheme is cast between int and
 * Constants.SystemOption without range checks. Devices are handled differently in each direction:
 * the last-settings model receives RegistryDevices as is, while the reverse direction rebuilds
 * ConfiguredDeviceList by pairing up the flat RegistryDevices sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Brimerel.Xcalibur.Common.Models.Experiment;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;

namespace BrimerelFisher.Xcalibur.HomePage.Extensions
{
    internal static class ExperimentLastSettingsExtensions
    {
        /// <summary>
        /// Neither conversion checks its argument, so a null source throws NullReferenceException
        /// on the first property read.
        /// </summary>
        public static ExperimentLastSettingsModel ToExperimentLastSettingsModel(this ExperimentSettingsModel experimentSettingsModel)
        {
            return new ExperimentLastSettingsModel
            {
                RegistryDevices = experimentSettingsModel.RegistryDevices,
                SelectedStartInstrumentName = experimentSettingsModel.SelectedStartInstrumentName,
                StartupInstrumentMethod = experimentSettingsModel.StartupInstrumentMethod,
                ShutdownInstrumentMethod = experimentSettingsModel.ShutdownInstrumentMethod,
                PreAcquisitionProgram = experimentSettingsModel.PreAcquisitionProgram,
                PostAcquisitionProgram = experimentSettingsModel.PostAcquisitionProgram,
                SystemPowerScheme = (Constants.SystemOption)experimentSettingsModel.SystemPowerScheme,
                StartWhenReady = experimentSettingsModel.StartWhenReady,
                PreAcquisitionSynchronous = experimentSettingsModel.PreAcquisitionSynchronous,
                PostAcquisitionSynchronous = experimentSettingsModel.PostAcquisitionSynchronous,
                UseQualitativeProcess = experimentSettingsModel.UseQualitativeProcess,
                UseQuantitativeProcess = experimentSettingsModel.UseQuantitativeProcess,
                ReportsChecked = experimentSettingsModel.ReportsChecked,
                CreateSummary = experimentSettingsModel.CreateSummary,
                UsePrograms = experimentSettingsModel.UsePrograms,
                Priority = experimentSettingsModel.Priority
            };
        }

        /// <summary>
        /// ToConfiguredDeviceList throws if RegistryDevices is null or repeats a name, so this
        /// method does too.
        /// </summary>
        public static ExperimentSettingsModel ToExperimentSettingsModel(this ExperimentLastSettingsModel experimentLastSettingsModel)
        {
            return new ExperimentSettingsModel
            {
                ConfiguredDeviceList = ToConfiguredDeviceList(experimentLastSettingsModel.RegistryDevices),
                SelectedStartInstrumentName = experimentLastSettingsModel.SelectedStartInstrumentName,
                StartupInstrumentMethod = experimentLastSettingsModel.StartupInstrumentMethod,
                ShutdownInstrumentMethod = experimentLastSettingsModel.ShutdownInstrumentMethod,
                PreAcquisitionProgram = experimentLastSettingsModel.PreAcquisitionProgram,
                PostAcquisitionProgram = experimentLastSettingsModel.PostAcquisitionProgram,
                SystemPowerScheme = (int)experimentLastSettingsModel.SystemPowerScheme,
                StartWhenReady = experimentLastSettingsModel.StartWhenReady,
                PreAcquisitionSynchronous = experimentLastSettingsModel.PreAcquisitionSynchronous,
                PostAcquisitionSynchronous = experimentLastSettingsModel.PostAcquisitionSynchronous,
                UseQualitativeProcess = experimentLastSettingsModel.UseQualitativeProcess,
                UseQuantitativeProcess = experimentLastSettingsModel.UseQuantitativeProcess,
                ReportsChecked = experimentLastSettingsModel.ReportsChecked,
                CreateSummary = experimentLastSettingsModel.CreateSummary,
                UsePrograms = experimentLastSettingsModel.UsePrograms,
                Priority = experimentLastSettingsModel.Priority
            };
        }

        /// <summary>
        /// Reads the sequence as alternating name and value entries, and maps each name to the
        /// entry after it.
        /// </summary>
        private static Dictionary<string, string> ToConfiguredDeviceList(this IEnumerable<string> registryDevices)
        {
            var configuredDevices = new Dictionary<string, string>();
            var devices = registryDevices.ToArray();
            // Walks pairs from the end, stepping back by two while at least two entries remain:
            // for [A, a, B, b], i = 4 adds B→b and i = 2 adds A→a. With an odd count the first
            // entry is left over, so [X, A, a] yields only A→a.
            for (var i = devices.Length; i > 1 ; i = i - 2)
            {
                // Dictionary.Add throws ArgumentException when the same name appears twice.
                configuredDevices.Add(devices[i - 2], devices[i - 1]);
            }

            return configuredDevices;
        }
    }
}
