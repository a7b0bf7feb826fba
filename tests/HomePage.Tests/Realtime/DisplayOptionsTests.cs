/*
 * Exercises the real time display's option editing against a small raw-data file. Each test
 * instance writes a JSON run into its own temporary folder, opens it through the container's data
 * provider and takes the user-defined trace editor from the same container. Tests load a
 * RealTimeDisplaySettingsModel into the editor, change fields, select rows and save back. They
 * then check the saved chromatogram definitions, the rows' display texts or the error Save
 * returns. One test hands the saved settings to the provider to draw, and the last drives the
 * whole dialog through its OK command to the display controller.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Client;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.HomePage.Models.DisplayOptions;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.DisplayOptions;
using BrimerelFisher.Xcalibur.Localization;
using Newtonsoft.Json;
using Xunit;

namespace HomePage.Tests.Realtime
{
    /// <summary>
    /// The display options of the real time display: the user-defined trace editor and the dialog,
    /// composed as the program composes them, over a raw-data file the tests write and the
    /// provider opens. MS (header 100-1000): 0.1 min full ms, 0.2 ms2, 0.3 full ms; UV channels A/B.
    /// </summary>
    public class DisplayOptionsTests : IDisposable
    {
        /// <summary>
        /// The filter of the run's first and third MS scans. A saved trace carrying it draws only
        /// those two scans, and the saved definition must keep it unchanged.
        /// </summary>
        private const string FullMs = "FTMS + p ESI Full ms [100.00-1000.00]";

        /// <summary>
        /// A fresh folder name per test instance, so no two instances share a run file. Dispose
        /// deletes the folder recursively.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own container,
        /// provider and editor.
        /// </summary>
        private readonly CompositionContainer _container = Composition.Create();
        private readonly IRealtimeDataProvider _provider;
        private readonly UserDefinedTraceViewModel _editor;

        public DisplayOptionsTests()
        {
            // The folder must exist before WriteRun writes into it.
            Directory.CreateDirectory(_folder);
            _provider = _container.GetExportedValue<IRealtimeDataProvider>();
            // The run is opened before the editor is taken, and the tests expect the editor's
            // detectors and default mass range to reflect this run.
            Assert.True(_provider.OpenAcquisitionFile(WriteRun()));
            _editor = _container.GetExportedValue<UserDefinedTraceViewModel>();
        }

        public void Dispose()
        {
            // Closing comes before the delete, so the run is no longer open when its folder is
            // removed.
            _provider.CloseAcquisitionFile();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ARowTakesTheEditorsTraceWhichIsSavedDrawnAndLoadedBack()
        {
            // An empty settings model holds no definitions, so loading it gives new rows and the
            // file's defaults.
            var settings = new RealTimeDisplaySettingsModel();
            _editor.LoadUserDefinedTraceSettings(settings);
            // The detectors come from the open run, which has only MS and UV. The UV name keeps
            // the trailing space it is reported with.
            Assert.Equal(new[] { "MS", "UV " }, _editor.Detectors.Select(d => d.Item2));
            // For MS the editor starts on a mass range trace spanning the run header's 100 to
            // 1000, written with two decimals.
            Assert.Equal((ChromTraceType.MassRange, "100.00-1000.00"), (_editor.SelectedChroPlotType, _editor.MassRange));

            // These edits are made before any row is selected. The row selected afterwards takes
            // them, as the saved definition shows.
            _editor.MassRange = "150-250";
            _editor.ScanFilterString = FullMs;
            _editor.SelectedSmoothMethod = SmoothMethodType.Gaussian;
            _editor.TraceTitle = "Low masses";
            var row = _editor.ListOfUserDefinedTraces[0];
            _editor.SelectedRowTrace = new object[] { row };
            // Save returns null when every row passes. On failure it returns the failing row and a
            // message, as the next test shows.
            Assert.Null(_editor.SaveUserDefinedTraceSettings(settings));

            // Only the selected row becomes a definition, so exactly one is saved.
            var saved = settings.TraceData.ChromatogramDefinitions.Single();
            var chro = saved.ComponentChroSettings;
            Assert.Equal((Device.MS, TraceType.MassRange, FullMs, "Low masses"), (chro.Instrument, chro.ChroSettings.Trace, chro.Filter, saved.Title));
            // The text 150-250 is parsed into one range with Low 150 and High 250.
            Assert.Equal((150.0, 250.0), (chro.ChroSettings.MassRanges.Single().Low, chro.ChroSettings.MassRanges.Single().High));
            // Only the Gaussian method was chosen; the 7 points and 1 repeat are supplied by the
            // editor itself.
            Assert.Equal((SmoothMethod.Gaussian, 7, 1), (saved.SmoothSettings.SmoothMethod, saved.SmoothSettings.SmoothingPoints, saved.SmoothSettings.SmoothRepeat));
            // MetricType holds the localized mass range label even for this non-metric trace.
            Assert.Equal(DisplayOptionsStrings.MassRange, saved.MetricType);

            // The display draws the saved trace over the full scans its filter names.
            settings.PlotOptionsData.UseUserDefinedTraces = true;
            // No method path is passed, so the drawn traces come from the settings' user
            // definitions alone.
            _provider.GetChromatogramSettings(settings, null, false);
            Assert.True(_provider.ReadChromatogramData(null, false));
            // The ms2 scan at 0.2 fails the filter, leaving 0.1 and 0.3. Times are rounded to 6
            // places to drop floating-point noise.
            Assert.Equal(new[] { 0.1, 0.3 }, _provider.AccessChromatogramData().Traces.Single().TraceArray.Times.Select(t => Math.Round(t, 6)));

            // Loading the saved settings again rebuilds the row from its definition, checking the
            // round trip.
            _editor.LoadUserDefinedTraceSettings(settings);
            row = _editor.ListOfUserDefinedTraces[0];
            // A row rebuilt from a definition counts as selected and is no longer new.
            Assert.True(row.IsSelected && !row.IsNew);
            // The displays format the range with two decimals, 150.00-250.00, and show the
            // smoothing by its localized name.
            Assert.Equal(("MS", "150.00-250.00", DisplayOptionsStrings.SmoothMethodGaussian), (row.DeviceNameDisplay, row.MassRangeDisplay, row.SmoothingMethodDisplay));
            Assert.Equal(("150.00-250.00", FullMs, SmoothMethodType.Gaussian, "Low masses"), (_editor.MassRange, _editor.ScanFilterString, _editor.SelectedSmoothMethod, _editor.TraceTitle));
        }

        [Fact]
        public void SavingStopsAtTheFirstTraceWhoseRangesDoNotSuitItsType()
        {
            var settings = new RealTimeDisplaySettingsModel();
            _editor.LoadUserDefinedTraceSettings(settings);
            // An empty mass range is invalid for a MassRange trace.
            _editor.MassRange = string.Empty;
            // Row 1 is selected after the edit, so it takes the empty range and is the row the
            // error names.
            _editor.SelectedRowTrace = new object[] { _editor.ListOfUserDefinedTraces[1] };

            var error = _editor.SaveUserDefinedTraceSettings(settings);
            // Item1 is the failing row object itself.
            Assert.Same(_editor.ListOfUserDefinedTraces[1], error.Item1);
            // The message is the localized empty-range text with the limits 0.00 and 5000.00
            // filled in.
            Assert.Equal(string.Format(ErrorStrings.DisplayOptionsEmptyRangeError, "0.00", "5000.00"), error.Item2);
            // On failure nothing is written, so the definitions stay null.
            Assert.Null(settings.TraceData.ChromatogramDefinitions);

            // The second trace of an operator is checked too.
            _editor.MassRange = "150-250";
            // A minus operator adds a second trace, whose own mass range must pass the same check.
            _editor.SelectedChroTraceOperator = TraceOperator.Minus;
            _editor.SecondMassRange = string.Empty;
            // The first range is valid now, so the error can only come from the empty second
            // range.
            Assert.Equal(error.Item2, _editor.SaveUserDefinedTraceSettings(settings).Item2);

            // A TIC trace may not keep a mass range.
            var tic = new ChromatogramDefinition
            {
                ComponentChroSettings = new PeakChromatogramSettings
                {
                    Instrument = Device.MS,
                    ChroSettings = new ChromatogramTraceSettings(TraceType.TIC) { MassRanges = new[] { new Range(100, 200) }, MassRangeCount = 1 }
                }
            };
            // Stored directly, this definition reaches the editor as a TIC trace still holding a
            // range of 100 to 200.
            settings.TraceData.SetChromatogramDefinitions(new[] { tic });
            _editor.LoadUserDefinedTraceSettings(settings);
            // Save rejects it with the TIC-specific message rather than the range message.
            Assert.Equal(ErrorStrings.DisplayOptionsTICEmptyError, _editor.SaveUserDefinedTraceSettings(settings).Item2);
        }

        [Fact]
        public void ADetectorWithoutMassesClearsTheRowsRangesFilterAndOperator()
        {
            _editor.LoadUserDefinedTraceSettings(new RealTimeDisplaySettingsModel());
            _editor.ScanFilterString = FullMs;
            _editor.SelectedRowTrace = new object[] { _editor.ListOfUserDefinedTraces[0] };
            // Choosing an operator gives the row a second trace of the same MassRange type, while
            // the first trace keeps its one range.
            _editor.SelectedChroTraceOperator = TraceOperator.Plus;
            var chro = _editor.ListOfUserDefinedTraces[0].Trace.ComponentChroSettings;
            Assert.Equal((TraceType.MassRange, 1), (chro.ChroSettings2.Trace, chro.ChroSettings.MassRangeCount));

            // Detector 1 is UV, which has no masses.
            _editor.SelectedDetectorItem = _editor.Detectors[1];

            // The row's trace object is changed in place: the same settings instance now reads UV,
            // no operator and an empty filter.
            Assert.Equal((Device.UV, TraceOperator.None, string.Empty), (chro.Instrument, chro.TraceOperator, chro.Filter));
            // The second trace is reset to the end marker and the range count to 0.
            Assert.Equal((TraceType.EndAllChromatogramTraces, 0), (chro.ChroSettings2.Trace, chro.ChroSettings.MassRangeCount));
            Assert.Null(chro.ChroSettings.MassRanges);
            // The editor moves to UV's first channel.
            Assert.Equal(ChromTraceType.ChannelA, _editor.SelectedChroPlotType);
        }

        [Fact]
        public void ReopenedRowsKeepTheirRangeAndOperatorAndAMassRangeIsStoredAgain()
        {
            // An MS mass range trace over 0 to 500 on detector 1.
            var lowMasses = new ChromatogramDefinition
            {
                TraceDetectorNumber = 1,
                ComponentChroSettings = new PeakChromatogramSettings
                {
                    Instrument = Device.MS,
                    ChroSettings = new ChromatogramTraceSettings(TraceType.MassRange) { MassRanges = new[] { new Range(0, 500) }, MassRangeCount = 1 }
                }
            };
            // A UV difference of channel A minus channel B, left unedited before saving.
            var difference = new ChromatogramDefinition
            {
                TraceDetectorNumber = 1,
                ComponentChroSettings = new PeakChromatogramSettings
                {
                    Instrument = Device.UV,
                    TraceOperator = TraceOperator.Minus,
                    ChroSettings = new ChromatogramTraceSettings(TraceType.ChannelA),
                    ChroSettings2 = new ChromatogramTraceSettings(TraceType.ChannelB)
                }
            };
            var settings = new RealTimeDisplaySettingsModel();
            settings.TraceData.SetChromatogramDefinitions(new[] { lowMasses, difference });

            _editor.LoadUserDefinedTraceSettings(settings);
            // The first row is the one shown after loading, with its stored range formatted to two
            // decimals.
            Assert.Equal("0.00-500.00", _editor.MassRange);
            _editor.SelectedChroPlotType = ChromTraceType.Fragment;
            // Passing through Fragment and back to MassRange must not wipe the stored range, as
            // the save below checks.
            _editor.SelectedChroPlotType = ChromTraceType.MassRange;
            // SelectedRowTrace picks the row being edited. Rows loaded from definitions already
            // count as selected, so both rows are saved.
            _editor.SelectedRowTrace = new object[] { _editor.ListOfUserDefinedTraces[1] };

            Assert.Null(_editor.SaveUserDefinedTraceSettings(settings));
            // The saved definitions keep the order in which they were stored.
            var saved = settings.TraceData.ChromatogramDefinitions.Select(d => d.ComponentChroSettings).ToArray();
            Assert.Equal((0.0, 500.0), (saved[0].ChroSettings.MassRanges.Single().Low, saved[0].ChroSettings.MassRanges.Single().High));
            // The UV row keeps its operator and its second channel.
            Assert.Equal((TraceOperator.Minus, TraceType.ChannelB), (saved[1].TraceOperator, saved[1].ChroSettings2.Trace));
        }

        [Fact]
        public void RowsMoveUpAndDownAndUnusedRowsAreEmptied()
        {
            _editor.LoadUserDefinedTraceSettings(new RealTimeDisplaySettingsModel());
            var rows = _editor.ListOfUserDefinedTraces;
            // Smoothing is set first, so the row selected next has settings for the later None to
            // drop.
            _editor.SelectedSmoothMethod = SmoothMethodType.MovingMean;
            _editor.SelectedRowTrace = new object[] { rows[0] };
            // Kept to check that moving shifts the same definition object between rows.
            var trace = rows[0].Trace;

            // Down moves the selected trace one row down and leaves its old place as a new, empty,
            // unselected row.
            _editor.DownCommand.Execute(null);
            Assert.Same(trace, rows[1].Trace);
            Assert.True(rows[1].IsSelected && rows[0].IsNew && !rows[0].IsSelected);
            Assert.Null(rows[0].Trace);

            // Row 1 is now the edited one: smoothing off drops its settings.
            _editor.SelectedSmoothMethod = SmoothMethodType.None;
            Assert.Null(trace.SmoothSettings);

            // Up brings the same trace back to row 0.
            _editor.UpCommand.Execute(null);
            Assert.Same(trace, rows[0].Trace);
            // Unchecking the row marks it as new again.
            rows[0].IsSelected = false;
            Assert.True(rows[0].IsNew);
            // An unchecked row is not saved, so the saved list is empty rather than null.
            Assert.Empty(SavedTraces());
        }

        [Fact]
        public void AMetricRowIsLabelledAsAMetric()
        {
            // A stored metric trace: device Other with a metrics trace type cast into TraceType.
            var metric = new ChromatogramDefinition
            {
                MetricType = "Spray Current",
                TraceDetectorNumber = 1,
                ComponentChroSettings = new PeakChromatogramSettings { Instrument = Device.Other, ChroSettings = new ChromatogramTraceSettings((TraceType)ChromTraceType.MetricsSprayCurrent) }
            };
            var settings = new RealTimeDisplaySettingsModel();
            settings.TraceData.SetChromatogramDefinitions(new[] { metric });

            _editor.LoadUserDefinedTraceSettings(settings);
            // The row shows the metrics device name, with its trailing space, instead of Other.
            Assert.Equal("Acquisition Metrics ", _editor.ListOfUserDefinedTraces[0].DeviceNameDisplay);
        }

        [Fact]
        public void TheDialogAppliesCheckedSettingsToTheDisplayController()
        {
            // The dialog and the controller come from the test's container, so OK reaches this
            // controller.
            var dialog = _container.GetExportedValue<RealtimeDisplayOptionsViewModel>();
            var controller = _container.GetExportedValue<IRealTimeDisplayController>();
            // The change may be raised off the test thread, so the handler sets an event that the
            // test waits on.
            var applied = new ManualResetEventSlim();
            RealTimeDisplaySettingsModel appliedSettings = null;
            controller.RealTimeDisplaySettingsChanged += (s, e) =>
            {
                appliedSettings = e;
                applied.Set();
            };
            bool? closedWith = null;
            // closedWith stays null until the dialog asks to close.
            dialog.CloseWindowRequested += (s, e) => closedWith = e.DialogResult;

            dialog.LoadRealTimeDisplaySettings();
            dialog.PlotOptions.UseUserDefinedTraces = true;
            // An empty range on the selected row makes OK fail.
            dialog.UserDefinedTrace.MassRange = string.Empty;
            dialog.UserDefinedTrace.SelectedRowTrace = new object[] { dialog.UserDefinedTrace.ListOfUserDefinedTraces[0] };
            dialog.OkCommand.Execute(null);
            // A failed save shows its message, keeps the dialog open and leaves the controller's
            // definitions null.
            Assert.NotNull(dialog.ErrorMessage);
            Assert.Null(closedWith);
            Assert.Null(controller.RealTimeDisplaySettings.TraceData.ChromatogramDefinitions);

            // With a valid range, OK saves, closes the dialog with true and raises the change.
            dialog.UserDefinedTrace.MassRange = "150-250";
            dialog.OkCommand.Execute(null);
            Assert.True(closedWith);
            // Waits up to five seconds for the handler to run.
            Assert.True(applied.Wait(5000));
            // The event carries the controller's own settings object.
            Assert.Same(controller.RealTimeDisplaySettings, appliedSettings);
            Assert.True(appliedSettings.PlotOptionsData.UseUserDefinedTraces);
            Assert.Equal(TraceType.MassRange, appliedSettings.TraceData.ChromatogramDefinitions.Single().ComponentChroSettings.ChroSettings.Trace);
            // The settings in use stay as they were until the display takes the new ones.
            Assert.False(_provider.GetRealtimeDisplaySettings().PlotOptionsData.UseUserDefinedTraces);
        }

        /// <summary>
        /// Saves the editor into a fresh model and returns its definitions. If the save fails they
        /// stay null, and ToArray throws.
        /// </summary>
        private ChromatogramDefinition[] SavedTraces()
        {
            var settings = new RealTimeDisplaySettingsModel();
            _editor.SaveUserDefinedTraceSettings(settings);
            return settings.TraceData.ChromatogramDefinitions.ToArray();
        }

        /// <summary>
        /// Writes a two-detector JSON run. MS has three scans, of which only those at 0.1 and 0.3
        /// are full ms; UV has two scans of two channels each.
        /// </summary>
        private string WriteRun()
        {
            var masses = new[] { 150.0, 250 };
            var run = new
            {
                InAcquisition = true,
                Instruments = new object[]
                {
                    new
                    {
                        // The header's 100 to 1000 becomes the editor's default mass range.
                        Device = "MS", LowMass = 100, HighMass = 1000, ExpectedRuntime = 1,
                        Scans = new[] { Scan(0.1, new[] { 10.0, 30 }, masses, FullMs), Scan(0.2, new[] { 5.0, 1 }, masses, "FTMS + c ESI d Full ms2 500.00@cid35.00 [100.00-600.00]"),
                            Scan(0.3, new[] { 20.0, 40 }, masses, FullMs) }
                    },
                    new { Device = "UV", Scans = new[] { Scan(0.1, new[] { 7.0, 8 }), Scan(0.2, new[] { 9.0, 10 }) } }
                }
            };
            // Each test has its own folder, so the fixed name run.raw cannot clash.
            var path = Path.Combine(_folder, "run.raw");
            File.WriteAllText(path, JsonConvert.SerializeObject(run));
            return path;
        }

        /// <summary>
        /// Builds one scan for serialization. Without positions it writes an empty array, and the
        /// filter defaults to empty.
        /// </summary>
        private static object Scan(double time, double[] intensities, double[] positions = null, string filter = "")
        {
            return new { Time = time, Filter = filter, Positions = positions ?? new double[0], Intensities = intensities };
        }
    }
}
