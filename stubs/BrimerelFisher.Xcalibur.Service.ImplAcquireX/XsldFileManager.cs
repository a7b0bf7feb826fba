// Stand-in for the AcquireX experiment file service (not available here); see README.md. A small
// working replacement on file formats of its own:
// - the AcquireX action configuration (Resources\Templates\Shared\aqxConfig.atn) has one line per
//   experiment type and sample type, "<ExperimentType>.<SampleType> = FullScan" or "= MsnTemplate":
//   the method of its group that such an injection runs; lines starting with ';' are comments;
// - the experiment templates are the .xsld files of the experiment template folder, followed by the
//   workflow template of the shared folder when it is there.
// The instrument (family, device, model) and the study name are not needed by this replacement.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;
using Brimerel.Xcalibur.Common.Models.Experiment;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX
{
    /// <summary>
    /// Builds the experiments the acquisition service runs from AcquireX experiments.
    /// </summary>
    [Export(typeof(IXsldFileManager))]
    public class XsldFileManager : IXsldFileManager
    {
        /// <inheritdoc />
        /// <exception cref="InvalidDataException">An injection's sample type has no action, or its
        /// group is not in the experiment.</exception>
        public AcqXExperiment BuildExperimentForSubmit(AcquireXExperiment experiment, AcquireXSubmissionSettings submissionSettings,
            string supportedFamily, string supportedDevice, string supportedModel, string actionConfiguration)
        {
            var actions = (actionConfiguration ?? string.Empty)
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(line => !line.TrimStart().StartsWith(";") && line.Contains("="))
                .Select(line => line.Split(new[] { '=' }, 2))
                .ToDictionary(pair => pair[0].Trim(), pair => pair[1].Trim(), StringComparer.OrdinalIgnoreCase);
            var folder = Path.Combine(experiment.StorageFolder ?? string.Empty, experiment.ExperimentName ?? string.Empty);
            // The configured devices of the instruments in use, as the sequence submission takes them.
            var devices = (submissionSettings.ConfiguredDeviceInfos ?? new DeviceDetailStatus[0])
                .Where(d => (submissionSettings.AvailableInstrumentSettingsModels ?? new InstrumentInUseModel[0])
                    .Any(i => i.InUse && i.Name == d.Description))
                .ToArray();

            var result = new AcqXExperiment
            {
                ExperimentName = experiment.ExperimentName,
                StorageFolder = experiment.StorageFolder,
                ExperimentType = experiment.ExperimentType,
                SelectPycoTemplate = experiment.SelectPycoTemplate,
                SelectedTrayName = experiment.SelectedTrayName,
                Settings = new AcquisitionSettings
                {
                    AcquisitionDevices = devices.SelectMany(d => new[] { d.Description, d.Name }).ToArray(),
                    ConfiguredDeviceList = devices.ToDictionary(d => d.Description, d => d.Name),
                    IsAutosamplerInUse = devices.Any(d => d.IsAutosampler),
                    NamedInstConfgSelectedIndex = submissionSettings.SelectedStartInstrument?.Index ?? -1,
                    SelectedStartInstrumentName = submissionSettings.SelectedStartInstrumentName,
                    StartupInstrumentMethod = submissionSettings.StartupInstrumentMethod,
                    ShutdownInstrumentMethod = submissionSettings.ShutdownInstrumentMethod,
                    SystemPowerScheme = submissionSettings.SystemPowerScheme,
                    Priority = submissionSettings.Priority,
                    UserName = submissionSettings.UserName,
                    StartRowNumber = 1,
                    EndRowNumber = experiment.Injections.Count
                }
            };

            foreach (var group in experiment.GroupParametersDictionary)
            {
                result.GroupParametersDictionary[group.Key] = new GroupParameters
                {
                    FullScanMethod = group.Value.FullScanMethod,
                    MsnTemplateMethod = group.Value.MsnTemplateMethod
                };
            }

            for (var i = 0; i < experiment.Injections.Count; i++)
            {
                var injection = experiment.Injections[i];
                var groupId = string.IsNullOrWhiteSpace(injection.GroupId) ? ConstantStrings.Ungrouped : injection.GroupId;
                if (!actions.TryGetValue($"{experiment.ExperimentType}.{injection.SampleType}", out var method))
                {
                    throw new InvalidDataException($"No AcquireX action for {injection.SampleType} injections of {experiment.ExperimentType} experiments.");
                }

                if (!experiment.GroupParametersDictionary.TryGetValue(groupId, out var groupParameters))
                {
                    throw new InvalidDataException($"Injection {i + 1} belongs to the unknown group {groupId}.");
                }

                var name = string.IsNullOrWhiteSpace(injection.Name) ? $"{experiment.ExperimentName}_{i + 1:00}" : injection.Name;
                result.Injections.Add(new Injection
                {
                    VialPosition = injection.VialPosition,
                    InjectionVolume = injection.InjectionVolume,
                    InstrumentMethodFile = string.Equals(method, "FullScan", StringComparison.OrdinalIgnoreCase)
                        ? groupParameters.FullScanMethod
                        : groupParameters.MsnTemplateMethod,
                    Path = folder,
                    RawFileNameWithoutExtension = name,
                    RawFileNameWithExtension = name + ".raw"
                });
            }

            return result;
        }

        /// <inheritdoc />
        public Tuple<string[], string[]> GetExperimentTemplates(string experimentFolderPath, string sharedFolderPath, string studyName, string workflowTemplateName)
        {
            var files = new List<string>();
            if (Directory.Exists(experimentFolderPath))
            {
                files.AddRange(Directory.GetFiles(experimentFolderPath, "*.xsld").OrderBy(f => f, StringComparer.OrdinalIgnoreCase));
            }

            var workflowTemplate = Path.Combine(sharedFolderPath ?? string.Empty, workflowTemplateName ?? string.Empty);
            if (!string.IsNullOrWhiteSpace(workflowTemplateName) && File.Exists(workflowTemplate))
            {
                files.Add(workflowTemplate);
            }

            return Tuple.Create(files.Select(Path.GetFileName).ToArray(), files.Select(File.ReadAllText).ToArray());
        }
    }
}
