using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence;
using Microsoft.Win32;
using Newtonsoft.Json;
using Xunit;

namespace HomePage.Tests.Services
{
    /// <summary>
    /// The settings kept in the registry (Mono keeps it in files); the keys the tests write are
    /// deleted afterwards. Tests of other classes that use these keys join the "Registry" collection,
    /// so that they do not run at the same time.
    /// </summary>
    [Collection("Registry")]
    public class RegistryTests : IDisposable
    {
        private const string MachineXcalibur = @"SOFTWARE\Wow6432Node\Daltelix\XCalibur";
        private readonly CompositionContainer _container = Composition.Create();

        private ILegacyRegistryProvider Provider => _container.GetExportedValue<ILegacyRegistryProvider>();

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(RegistryConstants.XcaliburRootSection + @"\Home Page", false);
            Registry.CurrentUser.DeleteSubKeyTree(RegistryConstants.XcaliburRootSection + @"\DefaultFolders", false);
            Registry.LocalMachine.DeleteSubKeyTree(MachineXcalibur + @"\DataSetList", false);
            Registry.LocalMachine.DeleteSubKeyTree(RegistryConstants.DevicesKey + @"\Pump", false);
            Registry.LocalMachine.DeleteSubKeyTree(RegistryConstants.DevicesKey + @"\TNG-Calcium", false);
            _container.Dispose();
        }

        [Fact]
        public void EverySettingReadsBackAsWritten()
        {
            var provider = Provider;
            var last = new ExperimentLastSettingsModel
            {
                RegistryDevices = new[] { "LC", "MS" }, SelectedStartInstrumentName = "MS", StartupInstrumentMethod = "up",
                ShutdownInstrumentMethod = "down", PreAcquisitionProgram = "pre.exe", PostAcquisitionProgram = "post.exe",
                SystemPowerScheme = SystemOption.Standby, StartWhenReady = true, PostAcquisitionSynchronous = true,
                UseQuantitativeProcess = true, CreateSummary = true, Priority = true
            };
            provider.WriteExperimentLastSettingsToRegistry(last, true);
            AssertSame(last, provider.RetrieveExperimentLastSettingsFromRegistry(true));

            var layout = new HomePageLayoutModel
            {
                ColumnHeaders = new[] { "Sample Type", "File Name" },
                Arrangement = Enumerable.Range(0, 21).Reverse().Select(i => (short)i).ToArray(),
                Grid = Enumerable.Repeat((short)80, 21).ToArray()
            };
            provider.WriteHomePageLayoutToRegistry(layout);
            provider.WriteSequenceEditorColumnsAndWidthsToRegistry(layout);
            Assert.Equal(layout.ColumnHeaders, provider.RetrieveHomePageLayoutFromRegistry().ColumnHeaders);
            var columns = provider.RetrieveSequenceEditorColumnsAndWidthsFromRegistry();
            Assert.Equal(layout.Arrangement, columns.Arrangement);
            Assert.Equal(layout.Grid, columns.Grid);

            var folders = new DefaultFoldersSettingsModel(null) { DataFolders = "/data", MethodsFolders = "/methods", ReportTemplatesFolders = "/templates" };
            provider.WriteDefaultFoldersSettingsToRegistry(folders);
            AssertSame(folders, provider.RetrieveDefaultFoldersSettingsFromRegistry());
            Assert.Equal("/data", provider.GetDefaultDataFolder());

            var newSequence = new NewSequenceModel
            {
                BaseFileName = "run", StartNumber = 3, DataPathName = "/data", InstrumentMethod = "m", ProcessingMethod = "p",
                CalibrationFile = "c", SelectedTrayIndex = 1, SelectedBracketType = BracketType.Open, CalibAddStandards = true,
                CalibNumBrackets = 2, CalibNumCalibSets = 2, CalibInjectionsPerLevel = 2, QualityAddQCs = true,
                QualityAddQcSetting = AddQcSettingType.AfterEveryCalibration, QualityFillInSampleIdForQCs = true, NumSamples = 7,
                InjectionsPerSample = 2, BaseSampleId = "S", InitialVialPosition = "A1", ReuseVialPosition = true
            };
            provider.WriteDefaultNewSequenceSettingsToRegistry(newSequence);
            AssertSame(newSequence, provider.RetrieveNewSequenceSettingsFromRegistry());

            var batch = new BatchReprocessSettings { UseQuanChecked = false, UseQualChecked = true, IsQualLibrarySearchChecked = true, IsAdvOptReplaceSampleInfoChecked = true };
            provider.WriteBatchReprocessSettingsToRegistry(batch);
            AssertSame(batch, provider.RetrieveBatchReprocessSettingsFromRegistry());

            Assert.False(provider.RetrieveDevicesAutomaticOnFromRegistry());
            provider.WriteDevicesAutomaticOnToRegistry(true);
            provider.WriteSaveSequenceWithValidationErrorsOnToRegistry(true);
            Assert.True(provider.RetrieveDevicesAutomaticOnFromRegistry());
            Assert.True(provider.RetrieveSaveSequenceWithValidationErrorsOnFromRegistry());
        }

        [Fact]
        public void StudyNamesAndTuneFilesComeFromTheMachineKeys()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(MachineXcalibur + @"\DataSetList\DataSetVals"))
            {
                key.SetValue("Display Name", "Project");
                key.SetValue("BlankJob", "1");
                key.SetValue("NumberOfJobs", "5");
            }

            using (var key = Registry.LocalMachine.CreateSubKey(MachineXcalibur + @"\DataSetList\DataSetListDlg"))
            {
                key.SetValue("TotalCount", "10");
                key.SetValue("DataSetName01", "Alpha");
                key.SetValue("DataSetName10", "Kappa");
            }

            using (var key = Registry.LocalMachine.CreateSubKey(RegistryConstants.DevicesKey + @"\Pump"))
            {
                key.SetValue("TuneFileName", "tune.exe");
                key.SetValue("TuneClassName", "Pump.Tune");
            }

            var provider = Provider;
            AssertSame(new DataSetValsModel { DisplayName = "Project", IsBlankJobValidSelection = true, MaximumNumberOfJobsToDisplay = 5 },
                provider.RetrieveStudyDisplayName());
            provider.UpdateSelectedDataSetName("Kappa");
            var list = provider.RetrieveDataSetList();
            Assert.Equal(new[] { "Alpha", "Kappa" }, list.ItemList);
            Assert.Equal("Kappa", list.SelectedName);

            Assert.True(provider.RetrieveTuneFileInfoFromRegistry("Pump", out var fileName, out var className));
            Assert.Equal(("tune.exe", "Pump.Tune"), (fileName, className));
            Assert.False(provider.RetrieveTuneFileInfoFromRegistry("Detector", out _, out _));

            using (var key = Registry.LocalMachine.CreateSubKey(RegistryConstants.DevicesKey + @"\TNG-Calcium"))
            {
                key.SetValue("Version", "4.0");
            }

            Assert.True(provider.IsAcquireXDriverInstalled());
        }

        [Fact]
        public void BlankStoredFoldersKeepTheDefaults()
        {
            var provider = Provider;
            provider.WriteDefaultFoldersSettingsToRegistry(new DefaultFoldersSettingsModel(null) { DataFolders = " ", MethodsFolders = "", ReportTemplatesFolders = "" });
            AssertSame(new DefaultFoldersSettingsModel(provider.GetXcaliburRootPath()), provider.RetrieveDefaultFoldersSettingsFromRegistry());
        }

        [Fact]
        public void StudyNamesHaveADisplayNameAndALimitWithoutMachineKeys()
        {
            var study = Provider.RetrieveStudyDisplayName();
            Assert.False(string.IsNullOrWhiteSpace(study.DisplayName));
            Assert.True(study.MaximumNumberOfJobsToDisplay > 0);
        }

        [Fact]
        public void UserLabelsAreSavedOnlyWhenMarked()
        {
            var settings = new UserSettings(Provider);
            settings.UserLabels[0] = "Study";
            settings.Save();
            settings.SaveUserLabels = true;
            settings.Save(false);

            var loaded = new UserSettings(Provider);
            loaded.Load(null);
            Assert.Equal(string.Empty, loaded.UserLabels[0]);
            Assert.True(loaded.ShowLargeIcons);

            settings.Save();
            loaded.Load(null);
            Assert.Equal("Study", loaded.UserLabels[0]);
            Assert.False(settings.SaveUserLabels);
        }

        private static void AssertSame(object expected, object actual)
        {
            Assert.Equal(JsonConvert.SerializeObject(expected), JsonConvert.SerializeObject(actual));
        }
    }
}
