/*
 * Tests the experiment manager against the composed acquisition manager and service. Validate
 * turns the instrument configuration and device states into error text. Submit queues the chosen
 * rows as a sequence until InitNonCritical receives a full Gateshead configuration; after that,
 * the same call runs an experiment job, read back from the service.
 */
using System.Linq;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Application;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;
using BrimerelFisher.Xcalibur.Service.Contract.Experiment;
using BrimerelFisher.Xcalibur.Service.ImplAcquisition;
using Newtonsoft.Json;
using Xunit;

namespace HomePage.Tests.Services
{
    public class ExperimentManagerTests
    {
        [Fact]
        public void ValidateNamesWhatKeepsTheInstrumentsFromRunning()
        {
            using (var container = Composition.Create())
            {
                var acquisition = (AcquisitionManager)container.GetExportedValue<IAcquisitionManager>();
                var manager = container.GetExportedValue<IExperimentManager>();
                // Without an active instrument configuration, the missing-name error is returned.
                Assert.Equal(ErrorStrings.RunSequenceMissInstrumentNameError, manager.Validate());

                acquisition.ActiveNamedInstrumentConfiguration = "LC-MS";
                acquisition.AddDevice("LC", "Pump", false);
                acquisition.AddDevice("MS", "Orbitrap", false);
                // A named configuration with idle devices gives an empty string.
                Assert.Equal(string.Empty, manager.Validate());

                acquisition.SetDeviceState("LC", DeviceAndRunStateInfoStrings.Busy, false, false);
                var busy = manager.Validate();
                // The busy device is named by its second AddDevice argument, "Pump", and both the
                // busy and not-ready errors are added.
                Assert.Contains("Pump - " + DeviceAndRunStateInfoStrings.Busy, busy);
                Assert.Contains(ErrorStrings.InstrumentIsBusyError, busy);
                Assert.Contains(ErrorStrings.InstrumentIsNotReadyError, busy);

                acquisition.SetDeviceState("MS", DeviceAndRunStateInfoStrings.Error, false, true);
                // A device in the error state adds the broken-instrument error.
                Assert.Contains(ErrorStrings.InstrumentIsBrokenError, manager.Validate());
            }
        }

        [Fact]
        public async Task SubmitQueuesTheSequenceOrRunsTheGatesheadExperiment()
        {
            using (var container = Composition.Create())
            {
                var acquisition = (AcquisitionManager)container.GetExportedValue<IAcquisitionManager>();
                var service = container.GetExportedValue<AcquisitionService>();
                var manager = container.GetExportedValue<IExperimentManager>();
                var settings = new ExperimentSettingsModel { StartRowNumber = 2, EndRowNumber = 3 };
                var sequence = SequenceFactory.Instance.CreateSequenceData();
                foreach (var name in new[] { "a", "b", "c" })
                {
                    sequence.Samples.Add(new SampleInformation { RawFileName = name, Path = "/data", Vial = "A1" });
                }

                // Before the manager connects to the acquisition service, submission fails with
                // the submission error.
                Assert.Equal(ErrorStrings.RunSequenceSubmissionFalseError, (await manager.Submit(settings, sequence, "Tray")).Item2);

                acquisition.ActiveNamedInstrumentConfiguration = "LC-MS";
                acquisition.ConnectToAcquisitionService(System.TimeSpan.Zero);
                Assert.Equal(string.Empty, (await manager.Submit(settings, sequence, "Tray")).Item2);
                var queued = service.GetSequence(service.GetSequenceIds("LC-MS").Single());
                // Rows 2 to 3 are queued under the active configuration, keeping their display row
                // numbers.
                Assert.Equal(new[] { 2, 3 }, queued.AcquisitionSamples.Select(s => s.DisplayRowNumber));

                // A full Gateshead configuration switches Submit to running an experiment.
                await ((IApplicationInit)manager).InitNonCritical(new SystemModel
                {
                    GatesheadConfiguration = new GatesheadConfigurationModel { IsFullGatesheadConfiguration = true }
                });
                // The extension info is stored in private label 14 with type names included, so
                // the manager can read its types back.
                sequence.Info.UserPrivateLabel[14] = JsonConvert.SerializeObject(manager.CreateSequenceExtensionInfo(CapabilityTypes.ExtraColumns),
                    new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects });
                var result = await manager.Submit(settings, sequence, "Tray");

                Assert.Equal(string.Empty, result.Item2);
                var experiment = service.GetJob(result.Item1).Experiment;
                // The injections are rows 2 and 3, "b" and "c", named without an extension, and
                // the experiment keeps the tray passed to Submit.
                Assert.Equal(new[] { "b", "c" }, experiment.Injections.Select(i => i.RawFileNameWithoutExtension));
                Assert.Equal("Tray", experiment.SelectedTrayName);
            }
        }
    }
}
