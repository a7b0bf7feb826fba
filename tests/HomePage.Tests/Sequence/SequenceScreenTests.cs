/*
 * Tests the dialogs and services behind the sequence setup screen through the composed container.
 * They cover the saved new-sequence template and its validation, grid checks, most-recent files,
 * run options and instrument choice, processing submissions, and the fill-down, column, row,
 * import and label dialogs. Each test works on its own SequenceTestFiles folder and container.
 * Dispose removes the Home Page registry subtree, so settings saved by one test do not reach the
 * next. The Registry collection keeps these tests from running alongside others in that
 * collection.
 */
using System;
using System.IO;
using System.Linq;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.Framework.UI.Dialog;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.HomePage.Utilities;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Sequence.ViewModels;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Constants;
using BrimerelFisher.Xcalibur.Service.Contract.Vial;
using BrimerelFisher.Xcalibur.Service.ImplAcquisition;
using BrimerelFisher.Xcalibur.Service.ImplAuditing;
using LegacyRpcConnect;
using Microsoft.Win32;
using Xunit;

namespace HomePage.Tests.Sequence
{
    /// <summary>
    /// The dialogs and services of the sequence setup screen that compose under Mono (the screen's
    /// own view model imports the application controller, which does not).
    /// </summary>
    [Collection("Registry")]
    public class SequenceScreenTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets a fresh folder and container.
        /// </summary>
        private readonly SequenceTestFiles _files = new SequenceTestFiles();

        public void Dispose()
        {
            // The false argument keeps the delete from throwing when a test wrote nothing under
            // the key.
            Registry.CurrentUser.DeleteSubKeyTree(RegistryConstants.XcaliburRootSection + @"\Home Page", false);
            _files.Dispose();
        }

        /// <summary>
        /// Dialogs come from the container's view model factory, the same way the screen obtains
        /// them.
        /// </summary>
        private T Dialog<T>() where T : class => _files.Get<IViewModelFactory>().GetOrCreateViewModel<T>();

        [Fact]
        public void TheNewSequenceDialogStartsFromTheSavedTemplateAndReportsItsProblems()
        {
            ((AutosamplerProvider)_files.Get<IAutosamplerProvider>())
                .Configure(VirtualAutosamplerType.None, 5, 1, 100, new TrayLayout("Tray1", 2, 5), new TrayLayout("Tray2", 2, 5));
            // A path that does not exist, so validation of the loaded template fails.
            var missing = Path.Combine(_files.Folder, "missing");
            // Tray index 1 picks the second tray, "Tray2", from the two trays configured just
            // above.
            _files.Get<ILegacyRegistryProvider>().WriteDefaultNewSequenceSettingsToRegistry(new NewSequenceModel
            {
                BaseFileName = "run", DataPathName = missing, InitialVialPosition = "A1", SelectedTrayIndex = 1, SelectedBracketType = BracketType.None, NumSamples = 3
            });

            var dialog = Dialog<NewSequenceViewModel>();
            Assert.Equal("Tray2", dialog.SelectedTrayName);
            Assert.Equal("Tray2", dialog.FirstInitialTrayName);
            Assert.Equal(BracketType.None, dialog.SelectedBracketType);
            // TrimEnd removes the whitespace after the message, so the one path error is compared
            // exactly.
            Assert.Equal(string.Format(ErrorStrings.NewSequencePathNotExistError, missing), dialog.PreCreateValidate().TrimEnd());

            dialog.DataPathName = _files.Folder;
            dialog.SelectedTrayName = "Tray1";
            dialog.NumSamples = 4;
            Assert.Empty(dialog.PreCreateValidate());
            // Saving as default writes the edited tray and sample count, and the next dialog
            // starts from them.
            dialog.SaveAsDefaultCommand.Execute(null);
            var again = Dialog<NewSequenceViewModel>();
            Assert.Equal(("Tray1", 4), (again.SelectedTrayName, again.NumSamples));

            // The sequence has no file name because it has not been saved yet.
            var sequence = _files.Get<ISequenceProvider>().CreateSequenceData(dialog.NewSequenceModel, "A1").SequenceData;
            Assert.Equal(4, sequence.Samples.Count);
            Assert.Null(sequence.SequenceFileName);
            Assert.Equal("Tray1", sequence.Info.TrayConfiguration);
            Assert.Equal(BracketType.None, sequence.Info.Bracket);
        }

        [Fact]
        public void TheGridFlagsVialsOutsideTheTrayAndVolumesOutsideTheLimits()
        {
            // Z9 lies outside the 2 x 5 tray, and the second row's 500 is above the volume limit
            // of 100.
            var sequence = SequenceFactory.Instance.CreateSequenceData();
            sequence.Samples.AddRange(new[] { "A1", "A1", "Z9" }.Select(vial => new SampleInformation { Vial = vial, InjectionVolume = 5 }));
            sequence.Samples[1].InjectionVolume = 500;
            var editor = _files.Get<ISequenceEditorViewModel>();
            editor.SetSequence(sequence, true);
            editor.SelectedTrayName = "Tray1";

            // Only the Z9 row has a position error and only the 500 row has a volume error.
            Assert.Equal(new[] { false, false, true }, editor.Items.Select(row => row.HasError("Position", out _)));
            Assert.Equal(new[] { false, true, false }, editor.Items.Select(row => row.HasError("InjVol", out _)));
            // The inserted row becomes row 0. A volume of "101", one above the limit, is flagged
            // straight away.
            editor.InsertCommand.Execute(0);
            editor.Items[0].InjVol = "101";
            Assert.True(editor.Items[0].HasError("InjVol", out _));
        }

        [Fact]
        public void TheRecentFilesKeepTheLastFourMostRecentFirst()
        {
            var key = HomePageConstants.DefaultMostRecentSldsRegistryKey;
            var recent = new MruHelper(key);
            // Trace: the list holds four entries. After a, b, c, d it is d, c, b, a. Adding e
            // drops a. B.SLD matches b.sld regardless of case and moves it to the top with the new
            // spelling: B.SLD, e, d, c.
            foreach (var file in new[] { "a.sld", "b.sld", "c.sld", "d.sld", "e.sld", "B.SLD" })
            {
                recent.InsertFile(file);
            }

            recent.RemoveFile("d.sld");
            // A new helper on the same key reads the list back, so this checks the stored entries.
            // Removing d renumbers the remaining three from 1.
            var files = new MruHelper(key).RecentFiles;
            Assert.Equal(new[] { "B.SLD", "e.sld", "c.sld" }, files.Select(f => f.Filepath));
            Assert.Equal(new[] { 1, 2, 3 }, files.Select(f => f.Number));
        }

        [Fact]
        public void TheRunOptionsAreKeptWithTheInstrumentsChosenForTheRun()
        {
            var acquisition = (AcquisitionManager)_files.Get<IAcquisitionManager>();
            // Two devices; only the sampler gets true as its last argument.
            acquisition.AddDevice("Pump", "LC pump", false);
            acquisition.AddDevice("Sampler", "Autosampler", true);
            ((ModalDialogService)_files.Get<IModalDialogService>()).Responder = (viewModel, options) =>
            {
                // The responder answers the change-instruments dialog as the user would: the first
                // row (the pump) is marked not in use, the second is selected, and true confirms.
                var instruments = ((ChangeInstrumentsViewModel)viewModel).InstrumentInUseViewModels;
                instruments[0].InUse = false;
                instruments[1].Selected = true;
                return true;
            };

            // The dialog's OK checks the rows and writes its settings; the check shows a message box,
            // which Mono cannot load, so the settings are written here as OK writes them.
            var dialog = Dialog<ExperimentSettingsViewModel>();
            dialog.InitializeDefaults().Wait();
            // No instruments are listed until the user picks them.
            Assert.Empty(dialog.CurrentInstrumentSettingsViewModels);
            dialog.ChangeInstrumentsCommand.Execute(null);
            Assert.Equal(new[] { "Autosampler" }, dialog.CurrentInstrumentSettingsViewModels.Select(i => i.Name));
            Assert.Equal("Autosampler", dialog.SelectedStartInstrument.Name);
            dialog.Priority = true;
            dialog.UseQuan = true;
            var settings = dialog.ExperimentSettingsModel;
            Assert.True(settings.IsAutosamplerInUse);
            // ConfiguredDeviceList maps the instrument type to the device name chosen for the run.
            Assert.Equal("Sampler", settings.ConfiguredDeviceList["Autosampler"]);
            _files.Get<IExperimentSettingsProvider>().Write(settings, true);

            // A second dialog loads what Write saved: the same instrument, start instrument and
            // options, with reports enabled as well.
            var next = Dialog<ExperimentSettingsViewModel>();
            next.InitializeDefaults().Wait();
            Assert.Equal(new[] { "Autosampler" }, next.CurrentInstrumentSettingsViewModels.Select(i => i.Name));
            Assert.Equal("Autosampler", next.SelectedStartInstrument.Name);
            Assert.True(next.Priority && next.UseQuan && next.IsReportsEnabled);
        }

        [Fact]
        public void ANewDeviceLeavesTheSavedStartDeviceSelected()
        {
            var acquisition = (AcquisitionManager)_files.Get<IAcquisitionManager>();
            acquisition.AddDevice("Pump", "LC pump", false);
            acquisition.AddDevice("Sampler", "Autosampler", true);
            var provider = _files.Get<IExperimentSettingsProvider>();
            var settings = provider.Load(true).Result;
            // RegistryDevices holds pairs of device type and a "Yes" answer.
            settings.RegistryDevices = new[] { "LC pump", "Yes", "Autosampler", "Yes" };
            settings.SelectedStartInstrumentName = "Autosampler";
            provider.Write(settings, true);

            // A device added after the save marks new devices as available, but the saved start
            // device stays the only one selected.
            acquisition.AddDevice("UV", "UV detector", false);
            var instruments = provider.Load(true).Result.ExperimentInstrumentSettingsModel;
            Assert.True(instruments.NewDevicesAvailable);
            Assert.Equal("Autosampler", instruments.AvailableInstrumentSettingsModels.Single(i => i.Selected).Name);
        }

        [Fact]
        public void ABatchReprocessQueuesTheChosenRows()
        {
            // Three rows written to the test folder, then saved as batch.sld so that reprocessing
            // has a file to read.
            var sequence = _files.Get<ISequenceProvider>().CreateSequenceData(new NewSequenceModel { NumSamples = 3, DataPathName = _files.Folder, BaseFileName = "raw", InitialVialPosition = "A1", SelectedTrayName = "Tray1" }, "A1").SequenceData;
            sequence.SetSequenceFileName(Path.Combine(_files.Folder, "batch.sld"));
            _files.Get<ISequenceManager>().SaveSequence(sequence);

            // The dialog hands its settings to the processing manager (its submit also shows a
            // message box when the audit fails, so it cannot run under Mono).
            var dialog = Dialog<BatchReprocessSetupViewModel>();
            // Rows 2 to 3 of 3 are chosen.
            dialog.Initialize(new SubmitRowSettings { StartRowNumber = 2, EndRowNumber = 3, MaximumRowNumber = 3 }, true);
            Assert.False(dialog.IsQuanSummaryEnabled);
            Assert.True(dialog.OkayCommand.CanExecute(null));
            dialog.UseQuan = false;
            dialog.UseQual = false;
            // With neither quan nor qual chosen, OK cannot run.
            Assert.False(dialog.OkayCommand.CanExecute(null));
            // The same choice the dialog holds, built directly because its submit cannot run here.
            var settings = new BatchReprocessSettings { StartRowNumber = 2, EndRowNumber = 3, UseQuanChecked = false, UseQualChecked = true, IsQualLibrarySearchChecked = true };

            // Jobs is a shared static list, so the lock keeps other tests from clearing or filling
            // it meanwhile.
            lock (RpcConnect.SyncRoot)
            {
                RpcConnect.Jobs.Clear();
                // The queue manager is started once the jobs are queued; under Mono its failure
                // cannot be shown (no WinForms message box), so only the queued jobs are checked.
                Record.Exception(() => _files.Get<IDataProcessingManager>().SubmitBatchReprocess(sequence, settings.ToDataReprocessSettings()));
                var jobs = RpcConnect.Jobs.ToList();
                // Rows 2 and 3 are the samples after the first, queued in row order.
                Assert.Equal(sequence.Samples.Skip(1).Select(s => s.RawFileName), jobs.Select(j => j.RawFileName));
                Assert.True(jobs.All(j => j.IsBatchReprocess && j.QualPeakDetect && j.QualLibrarySearch && !j.QuanPeakDetect && j.OutFileGroup == sequence.SequenceFileName));
                // Only the last queued job is marked last.
                Assert.Equal(new[] { false, true }, jobs.Select(j => j.IsLast));
                // The temporary file of the chosen rows sits beside the user's file, which stays whole.
                Assert.Equal(_files.Folder, Path.GetDirectoryName(jobs[0].SequenceFileName));
                Assert.NotEqual(sequence.SequenceFileName, jobs[0].SequenceFileName);
                // The user's file still holds all 3 rows.
                Assert.Equal(3, _files.Get<ISequenceManager>().ReadSequenceFile(sequence.SequenceFileName).Samples.Count);
            }
        }

        [Fact]
        public void ASampleIsQueuedForTheProcessingItsRowAsks()
        {
            lock (RpcConnect.SyncRoot)
            {
                RpcConnect.Jobs.Clear();
                // Reports are left out while the user may not make them.
                ((SecurityCheckProvider)_files.Get<ISecurityCheckProvider>()).Forbid(57607);
                // Quan and reports are checked for row 3 of a single-row run.
                _files.Get<IDataProcessingManager>().SubmitSampleProcess(new DataProcessSettings
                {
                    RawFileNameFull = "run3.raw", IsQuantitativeProcessChecked = true, IsReportsChecked = true, CurrentRowNumber = 3, EndRowNumber = 3,
                    WorkingSequenceFileName = "work.sld", OriginalSequenceFileName = "run.sld"
                });
                var job = RpcConnect.Jobs.Single();
                // Row 3 is queued with sort order 2, one less than the row number. The working
                // file is the sequence, and the original file names the output group.
                Assert.Equal(("run3.raw", 2, "work.sld", "run.sld"), (job.RawFileName, job.SortOrder, job.SequenceFileName, job.OutFileGroup));
                // Quan checked turns on quan peak detection and quantitation but not qual. A
                // single submitted row is also the last.
                Assert.True(job.IsLast && job.QuanPeakDetect && job.QuanQuantitation && !job.QualPeakDetect && !job.IsBatchReprocess);
                Assert.False(job.SampleReports || job.SummaryReports);
            }
        }

        [Fact]
        public void FillDownOffersOnlyTheColumnsItMayHandOn()
        {
            var dialog = Dialog<FillDownDialogViewModel>();
            // Only the first label has text; the others fall back to the default column labels, as
            // UserLabel2 shows.
            dialog.SetSettingUserLabels(new[] { "Lot", "", "", "", "" });
            dialog.IsGatesHeadConfig = true;
            dialog.SetSelectedFillDownFields(new[] { "Level", "UserLabel1", "GhCardPosition" });
            dialog.IsLevelEnabled = false;
            // Level is dropped because it is disabled, and the card position column stays while
            // the card configuration is on.
            Assert.Equal(new[] { "UserLabel1", "GhCardPosition" }, dialog.GetFillDownList());
            Assert.Equal("Lot", dialog.Fields.Single(f => f.Name == "UserLabel1").Label);
            Assert.Equal(SampleColumns.UserLabel2, dialog.Fields.Single(f => f.Name == "UserLabel2").Label);

            dialog.StartRow = 4;
            // An end row before the start row blocks OK; the same row is accepted.
            dialog.EndRow = 3;
            Assert.False(dialog.OkCommand.CanExecute(null));
            dialog.EndRow = 4;
            Assert.True(dialog.OkCommand.CanExecute(null));
            dialog.IsGatesHeadConfig = false;
            // Turning the card configuration off also removes GhCardPosition from the list.
            Assert.Equal(new[] { "UserLabel1" }, dialog.GetFillDownList());
        }

        [Fact]
        public void TheColumnArrangementKeepsNamesLabelsAndWidthsTogether()
        {
            var dialog = Dialog<ColumnArrangementDialogViewModel>();
            dialog.SetColumnsInfo(new[] { "Comment" }, new[] { "Sample Type", "File Name" }, new[] { "SampleType", "FileName" }, new[] { "Comment" }, new[] { 80, 120 });

            dialog.SelectedAvailableColumn = dialog.AvailableColumns[0];
            // Comment goes to the end of the displayed columns and gets the width 100.
            dialog.AddCommand.Execute(null);
            dialog.SelectedDisplayedColumn = dialog.DisplayedColumns[0];
            // Moving the first column down swaps the first two columns; names, labels and widths
            // move together, so 80 follows Sample Type.
            dialog.MoveDownCommand.Execute(null);
            Assert.Equal(new[] { "FileName", "SampleType", "Comment" }, dialog.GetDisplayColumnNames());
            Assert.Equal(new[] { "File Name", "Sample Type", "Comment" }, dialog.GetDisplayColumnLabels());
            Assert.Equal(new[] { 120, 80, 100 }, dialog.GetDisplayColumnWidths());

            // The two removals put SampleType and then FileName back among the available columns,
            // leaving Comment alone on display. After that, Remove is disabled.
            dialog.RemoveCommand.Execute(null);
            dialog.SelectedDisplayedColumn = dialog.DisplayedColumns[0];
            dialog.RemoveCommand.Execute(null);
            Assert.False(dialog.RemoveCommand.CanExecute(null));
            Assert.Equal(new[] { "SampleType", "FileName" }, dialog.GetAvailableColumnNames());
        }

        [Fact]
        public void TheSmallDialogsCloseOnlyWithAUsableAnswer()
        {
            var goTo = Dialog<GotoRowViewModel>();
            goTo.MaxRowNumber = 3;
            // Row 4 is past the maximum of 3, so OK is disabled until a row within range is set.
            goTo.RowNumber = 4;
            Assert.False(goTo.OkCommand.CanExecute(null));
            goTo.RowNumber = 3;
            Assert.True(goTo.OkCommand.CanExecute(null));

            var csv = Dialog<ImportExportSequenceDialogViewModel>();
            // OK needs a file name.
            Assert.False(csv.OkCommand.CanExecute(null));
            csv.ImportExportFile = "run.csv";
            Assert.True(csv.OkCommand.CanExecute(null));

            var labels = Dialog<UserLabelsViewModel>();
            // An array of four labels is rejected; the labels run up to UserLabel5.
            Assert.Throws<ArgumentException>(() => labels.SetSettingUserLabels(new string[4]));
            labels.ResetDefaultsCommand.Execute(null);
            // Reset restores the default labels, and OK marks them as changed.
            labels.OkCommand.Execute(null);
            Assert.Equal(SampleColumns.UserLabel5, labels.UserLabel5);
            Assert.True(labels.UserLabelsDirty);
        }

        [Fact]
        public void TheCardPositionColumnOffersThePositionsCardMethodsAreKeptUnder()
        {
            var gh = _files.Get<BrimerelFisher.Xcalibur.Gateshead.Contracts.IGhSequenceController>();
            // Card positions "1" and "2" map to method1 and method2.
            gh.SetCardMethodInfo(new[] { 1, 2 }.ToDictionary(position => position.ToString(), position => "method" + position));
            // The column offers exactly the card positions, in order, and each one maps back to
            // its method.
            Assert.Equal(new[] { "method1", "method2" }, _files.Get<IExtraColumnValueProvider>().GetAvailableOptions().Select(gh.GetMethodForCard));
        }
    }
}
