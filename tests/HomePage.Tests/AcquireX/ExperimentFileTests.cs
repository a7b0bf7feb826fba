/*
 * Checks the AcquireX experiment from page text to queued job. A schema-1 JSON string is upgraded
 * by XsldHelper, saved as an .xsld file and reopened, exported to CSV and read back, and built
 * into the experiment the acquisition service queues. xUnit creates a new instance for each test,
 * so each test gets its own composition container and temporary folder, and Dispose removes both.
 * Experiments are compared by their default JSON serializations, so every serialized property has
 * to match.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.Experiment;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;
using BrimerelFisher.Xcalibur.AcquireX.Parts.Helpers;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Experiment;
using BrimerelFisher.Xcalibur.Service.ImplAcquisition;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Xunit;

namespace HomePage.Tests.AcquireX
{
    /// <summary>
    /// The AcquireX experiment as the screen handles it: the page's experiment text, its .xsld file,
    /// its CSV export and import, the templates and the experiment built for submission, through
    /// the parts the program composes.
    /// </summary>
    public class ExperimentFileTests : IDisposable
    {
        /// <summary>
        /// An experiment of schema 1, as older pages and files hold it: one group's methods at the top.
        /// </summary>
        private const string LegacyExperiment = @"{ ""ExperimentName"": ""Liver, \""QC\"""", ""experimentType"": ""DeepScan"",
            ""storageFolder"": ""/data"", ""selectedTrayName"": ""Tray1"", ""selectPycoTemplate"": true,
            ""fullScanMethod"": ""/m/full.meth"", ""msnTemplateMethod"": ""/m/msn.meth"",
            ""injections"": [ { ""sampleType"": ""Blank"", ""vialPosition"": ""A1"", ""injectionVolume"": 2.5 },
                              { ""name"": ""liver1"", ""sampleType"": ""Sample"", ""vialPosition"": ""A2"", ""injectionVolume"": 5 } ] }";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly System.ComponentModel.Composition.Hosting.CompositionContainer _container = Composition.Create();
        private readonly XsldHelper _xsldHelper;

        public ExperimentFileTests()
        {
            Directory.CreateDirectory(_folder);
            _xsldHelper = new XsldHelper(_container.GetExportedValue<ILogger>());
        }

        public void Dispose()
        {
            _container.Dispose();
            // Deletes recursively, since a non-recursive delete throws IOException on a folder
            // that still holds the files the test wrote.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ExperimentTextIsUpgradedToTheLatestSchemaAndSavedAsIs()
        {
            // The legacy text keeps fullScanMethod and msnTemplateMethod at the top level; the
            // upgrade moves them into one group keyed Ungrouped and gives every injection that
            // group id.
            var experiment = _xsldHelper.DeserializeLatestSchemaString(LegacyExperiment);
            var group = Assert.Single(experiment.GroupParametersDictionary);
            Assert.Equal(ConstantStrings.Ungrouped, group.Key);
            Assert.Equal(new[] { "/m/full.meth", "/m/msn.meth" }, new[] { group.Value.FullScanMethod, group.Value.MsnTemplateMethod });
            Assert.All(experiment.Injections, i => Assert.Equal(ConstantStrings.Ungrouped, i.GroupId));

            var file = Path.Combine(_folder, "liver.xsld");
            // The last argument allows overwriting; the same call with false at the end of this
            // test throws IOException because the file now exists.
            _xsldHelper.Persist(experiment, file, true);
            Assert.Contains("\"schemaVersion\": \"" + _xsldHelper.GetLatestExperimentSchemaVersion() + "\"", File.ReadAllText(file));
            Assert.Contains("\"experimentType\": \"DeepScan\"", File.ReadAllText(file));
            Assert.Equal(JsonConvert.SerializeObject(experiment), JsonConvert.SerializeObject(_xsldHelper.OpenFileToLatestSchema(file)));

            // The screen hands the page an imported experiment as camel-cased JSON without a schema version.
            var page = JsonConvert.SerializeObject(experiment, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
            // A camel-cased string without schemaVersion is still read as the latest schema, so
            // the group dictionary survives the trip.
            Assert.Equal("/m/msn.meth", _xsldHelper.DeserializeLatestSchemaString(page).GroupParametersDictionary[ConstantStrings.Ungrouped].MsnTemplateMethod);

            Assert.Throws<IOException>(() => _xsldHelper.Persist(experiment, file, false));
            Assert.Throws<InvalidDataException>(() => _xsldHelper.DeserializeLatestSchemaString("{ \"schemaVersion\": \"99\" }"));
        }

        [Fact]
        public void CsvExportImportsBackAsTheSameExperimentOfThatTypeOnly()
        {
            var csv = _container.GetExportedValue<IExportImportFactory>().GetAcquireXExportManager(ExportFormat.Excel);
            var experiment = _xsldHelper.DeserializeLatestSchemaString(LegacyExperiment);
            var file = Path.Combine(_folder, "liver.csv");

            // ExportExperiment reports its result as a string instead of throwing; ExportSuccess
            // is the value checked as success.
            Assert.Equal("ExportSuccess", csv.ExportExperiment(file, experiment));
            // Import takes the experiment type the caller expects; on success the message is empty
            // and the result serializes exactly like the exported experiment.
            var imported = csv.ImportExperiment(AcquireXExperimentType.DeepScan, file, out var message);
            Assert.Equal(string.Empty, message);
            Assert.Equal(JsonConvert.SerializeObject(experiment), JsonConvert.SerializeObject(imported));

            // Importing the DeepScan file as an IPE experiment returns null, and the message names
            // the type the file holds.
            Assert.Null(csv.ImportExperiment(AcquireXExperimentType.IPE, file, out message));
            Assert.Contains("DeepScan", message);
            // Replacing the file with two plain columns makes even the right type fail: null with
            // a non-empty message.
            File.WriteAllText(file, "Name,Vial\nliver1,A2\n");
            Assert.Null(csv.ImportExperiment(AcquireXExperimentType.DeepScan, file, out message));
            Assert.NotEmpty(message);
            Assert.NotEqual("ExportSuccess", csv.ExportExperiment(Path.Combine(_folder, "missing", "x.csv"), experiment));
        }

        [Fact]
        public void TemplatesAreTheTemplateFolderExperimentsAndTheWorkflowTemplate()
        {
            var manager = _container.GetExportedValue<IXsldFileManager>();
            var experiments = Directory.CreateDirectory(Path.Combine(_folder, "ExperimentFolder")).FullName;
            // b.xsld is written before a.xsld, so the expected order shows the list is sorted by
            // name rather than by creation.
            File.WriteAllText(Path.Combine(experiments, "b.xsld"), "B");
            File.WriteAllText(Path.Combine(experiments, "a.xsld"), "A");
            File.WriteAllText(Path.Combine(experiments, "notes.txt"), "N");
            File.WriteAllText(Path.Combine(_folder, "Acqx.wfdt"), "W");

            // Item1 holds the file names and Item2 the matching contents in the same order: the
            // sorted .xsld files, then the workflow template found in the second folder; notes.txt
            // is left out.
            var templates = manager.GetExperimentTemplates(experiments, _folder, "AcquireX", "Acqx.wfdt");
            Assert.Equal(new[] { "a.xsld", "b.xsld", "Acqx.wfdt" }, templates.Item1);
            Assert.Equal(new[] { "A", "B", "W" }, templates.Item2);
            // With neither the experiment folder nor the named workflow template present, the
            // result is an empty list, not an exception.
            Assert.Empty(manager.GetExperimentTemplates(Path.Combine(_folder, "none"), _folder, "AcquireX", "Gsh.wfdt").Item1);
        }

        /// <summary>
        /// The page's experiment and submission settings become the experiment the acquisition
        /// service runs, with the shipped action configuration: blanks run the full-scan method,
        /// samples the MSn template.
        /// </summary>
        [Fact]
        public async Task SubmittedExperimentRunsEachInjectionWithItsSampleTypesMethod()
        {
            // The action configuration is read from the copy under the test output's
            // Resources/Templates/Shared folder.
            var actions = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Templates", "Shared", "aqxConfig.atn"));
            // Two devices are configured but only the first has an instrument settings model in
            // use; the second is marked as the autosampler.
            var settings = JsonConvert.DeserializeObject<AcquireXSubmissionSettings>(@"{ ""userName"": ""ann"", ""priority"": true,
                ""configuredDeviceInfos"": [ { ""name"": ""MS"", ""description"": ""Orbitrap"" }, { ""name"": ""AS"", ""description"": ""Sampler"", ""isAutosampler"": true } ],
                ""availableInstrumentSettingsModels"": [ { ""name"": ""Orbitrap"", ""inUse"": true }, { ""name"": ""Sampler"", ""inUse"": false } ],
                ""selectedStartInstrument"": { ""name"": ""Orbitrap"", ""index"": 0 } }");
            var manager = _container.GetExportedValue<IXsldFileManager>();
            var experiment = _xsldHelper.DeserializeLatestSchemaString(LegacyExperiment);

            var built = manager.BuildExperimentForSubmit(experiment, settings, "Calcium", "TNG-Calcium", "Orbitrap", actions);
            Assert.Equal(new[] { "/m/full.meth", "/m/msn.meth" }, built.Injections.Cast<Injection>().Select(i => i.InstrumentMethodFile));
            // The unnamed blank takes the experiment name with _01 appended, while the named
            // sample keeps liver1; the quotes and comma in the name are kept as they are.
            Assert.Equal(new[] { "Liver, \"QC\"_01.raw", "liver1.raw" }, built.Injections.Select(i => i.RawFileNameWithExtension));
            Assert.All(built.Injections.Cast<Injection>(), i => Assert.Equal(Path.Combine("/data", "Liver, \"QC\""), i.Path));
            // Only the device whose settings model is in use is kept, so the autosampler is
            // dropped and IsAutosamplerInUse is false.
            Assert.Equal("Orbitrap", Assert.Single(built.Settings.ConfiguredDeviceList).Key);
            Assert.False(built.Settings.IsAutosamplerInUse);
            Assert.Equal(("ann", true, 0), (built.Settings.UserName, built.Settings.Priority, built.Settings.NamedInstConfgSelectedIndex));

            var acquisition = (AcquisitionManager)_container.GetExportedValue<IAcquisitionManager>();
            // The concrete AcquisitionManager is needed to set the active configuration; with it
            // set, Validate returns an empty string.
            acquisition.ActiveNamedInstrumentConfiguration = "LC-MS";
            var experimentManager = _container.GetExportedValue<IExperimentManager>();
            Assert.Equal(string.Empty, experimentManager.Validate());
            var jobId = await experimentManager.SubmitExperiment(built);
            var job = _container.GetExportedValue<AcquisitionService>().GetJob(jobId).Experiment;
            Assert.Equal(new[] { "A1", "A2" }, job.Injections.Select(i => i.VialPosition));

            experiment.Injections[1].SampleType = "QC";
            Assert.Throws<InvalidDataException>(() => manager.BuildExperimentForSubmit(experiment, settings, "Calcium", "TNG-Calcium", "Orbitrap", actions));
            experiment.Injections[1].SampleType = "Sample";
            experiment.Injections[1].GroupId = "G2";
            // Both a sample type of QC and an injection moved to G2, a group with no entry in
            // GroupParametersDictionary, make the build throw InvalidDataException.
            Assert.Throws<InvalidDataException>(() => manager.BuildExperimentForSubmit(experiment, settings, "Calcium", "TNG-Calcium", "Orbitrap", actions));
        }
    }
}
