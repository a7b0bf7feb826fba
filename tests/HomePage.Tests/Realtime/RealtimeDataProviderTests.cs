using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.HomePage.Models.DisplayOptions;
using Newtonsoft.Json;
using Xunit;

namespace HomePage.Tests.Realtime
{
    /// <summary>
    /// The real time display's data, read through the composed provider from raw-data files the
    /// tests write. MS scans (masses 150 and 250): 0.1 min full ms 10/30, 0.2 ms2 of 500 5/1,
    /// 0.3 full ms 20/40, 0.4 ms2 2/8. PDA (200, 250, 300 nm): 0.1 min 1/4/2, 0.2 min 3/1/5.
    /// UV channels A/B at 0.1..0.5 min: 7/8, 9/10 ... 15/16. A/D card "Pump": 0.5, 0.6.
    /// MS status log: spray current 1.25, 1.5, 1.75 at 0.1, 0.3, 0.5 min.
    /// </summary>
    public class RealtimeDataProviderTests : IDisposable
    {
        private const string FullMs = "FTMS + p ESI Full ms [100.00-1000.00]";
        private const string Ms2 = "FTMS + c ESI d Full ms2 500.00@cid35.00 [100.00-600.00]";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly CompositionContainer _container = Composition.Create();

        public RealtimeDataProviderTests()
        {
            Directory.CreateDirectory(_folder);
        }

        /// <summary>
        /// The container is left undisposed: disposing it releases the metrics provider after MEF
        /// has marked itself disposed, which throws.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void OpeningAnAcquiringFileStartsTheMetricsAndTakesTheLongestRunTime()
        {
            var provider = _container.GetExportedValue<IRealtimeDataProvider>();

            Assert.True(provider.OpenAcquisitionFile(WriteRun()));
            Assert.True(provider.IsOpen && !provider.IsError);
            Assert.Equal(5, provider.ExpectedRunTime);
            var metric = provider.GetStatusLogHeaderInfo(1).Single();
            Assert.Equal(("Spray Current (μA)", 1), (metric.DisplayName, metric.Index));

            provider.CloseAcquisitionFile();
            Assert.False(provider.IsOpen);

            // Without a declared run time one minute is taken; a file that cannot be read fails.
            Assert.True(provider.OpenAcquisitionFile(WriteRun(inAcquisition: false, instruments: 1)));
            Assert.Equal(1, provider.ExpectedRunTime);
            provider.CloseAcquisitionFile();
            Assert.False(provider.OpenAcquisitionFile(Path.Combine(_folder, "missing.raw")));
        }

        [Fact]
        public void WithoutTracesEachDetectorOfTheFileGetsItsDefaultTrace()
        {
            var data = OpenAndRead(WriteRun(), new RealTimeDisplaySettingsModel()).AccessChromatogramData();

            Assert.Equal(new[] { "MS TIC", "PDA", "UV A", "UV B", "AD Card Pump" }, data.Traces.Select(t => t.TopTitle));
            AssertTrace(data.Traces[0], new[] { 0.1, 0.2, 0.3, 0.4 }, new[] { 40.0, 6, 60, 10 });
            AssertTrace(data.Traces[1], new[] { 0.1, 0.2 }, new[] { 4.0, 5 });
            AssertTrace(data.Traces[2], new[] { 0.1, 0.2, 0.3, 0.4, 0.5 }, new[] { 7.0, 9, 11, 13, 15 });
            AssertTrace(data.Traces[3], new[] { 0.1, 0.2, 0.3, 0.4, 0.5 }, new[] { 8.0, 10, 12, 14, 16 });
            AssertTrace(data.Traces[4], new[] { 0.1, 0.2 }, new[] { 0.5, 0.6 });
            Assert.Equal(new[] { "counts", "mAU" }, data.Traces.Take(2).Select(t => t.DataUnits));
        }

        [Fact]
        public void UserDefinedTracesAreComputedOverTheScansTheirFilterMatches()
        {
            var settings = UserTraces(
                Definition(Device.MS, TraceType.MassRange, FullMs, new Range(100, 200)),
                Definition(Device.MS, TraceType.Fragment, fragmentMass: 500),
                Definition(Device.MS, TraceType.BasePeak),
                Definition(Device.Pda, TraceType.WavelengthRange, range: new Range(200, 250)));

            var traces = OpenAndRead(WriteRun(), settings).AccessChromatogramData().Traces;

            AssertTrace(traces[0], new[] { 0.1, 0.3 }, new[] { 10.0, 20 });
            AssertTrace(traces[1], new[] { 0.2, 0.4 }, new[] { 6.0, 10 });
            AssertTrace(traces[2], new[] { 0.1, 0.2, 0.3, 0.4 }, new[] { 30.0, 5, 40, 8 });
            AssertTrace(traces[3], new[] { 0.1, 0.2 }, new[] { 5.0, 4 });
        }

        [Fact]
        public void MethodComponentsGiveTracesInRetentionTimeOrderUpToTheLimit()
        {
            var method = Path.Combine(_folder, "quan.pmd");
            File.WriteAllText(method, JsonConvert.SerializeObject(new
            {
                Components = new object[]
                {
                    new { Name = "Late", Location = new { UserEnteredRT = 0.3 }, AllChromatogramSettings = new { Instrument = "MS", ChroSettings = new { Trace = "MassRange", MassRanges = new[] { new { Low = 240.0, High = 260.0 } }, MassRangeCount = 1 } } },
                    new { Name = "Early", Location = new { UserEnteredRT = 0.1 }, AllChromatogramSettings = new { Instrument = "MS", ChroSettings = new { Trace = "TIC" } } }
                }
            }));
            var settings = new RealTimeDisplaySettingsModel();
            settings.PlotOptionsData.UseMethodDefinedTraces = true;
            settings.PlotOptionsData.MaximumNumberOfComponentTracesToAdd = 2;
            var provider = _container.GetExportedValue<IRealtimeDataProvider>();
            Assert.True(provider.OpenAcquisitionFile(WriteRun()));

            provider.GetChromatogramSettings(settings, method, true);
            Assert.True(provider.ReadChromatogramData(null, false));
            var traces = provider.AccessChromatogramData().Traces;
            AssertTrace(traces[0], new[] { 0.1, 0.2, 0.3, 0.4 }, new[] { 40.0, 6, 60, 10 });
            AssertTrace(traces[1], new[] { 0.1, 0.2, 0.3, 0.4 }, new[] { 30.0, 1, 40, 8 });

            provider.CloseAcquisitionFile();
            settings.PlotOptionsData.MaximumNumberOfComponentTracesToAdd = 1;
            Assert.True(provider.OpenAcquisitionFile(WriteRun()));
            provider.GetChromatogramSettings(settings, method, false);
            Assert.True(provider.ReadChromatogramData(null, false));
            AssertTrace(provider.AccessChromatogramData().Traces.Single(), new[] { 0.1, 0.2, 0.3, 0.4 }, new[] { 30.0, 1, 40, 8 });
        }

        [Fact]
        public void TraceOperatorCombinesTwoChromatogramsIntoOneTrace()
        {
            var difference = Definition(Device.MS, TraceType.TIC);
            difference.ComponentChroSettings.TraceOperator = TraceOperator.Minus;
            difference.ComponentChroSettings.ChroSettings2 = Definition(Device.MS, TraceType.MassRange, range: new Range(200, 300)).ComponentChroSettings.ChroSettings;

            var traces = OpenAndRead(WriteRun(), UserTraces(Definition(Device.MS, TraceType.BasePeak), difference)).AccessChromatogramData().Traces;

            Assert.Equal(2, traces.Length);
            AssertTrace(traces[0], new[] { 0.1, 0.2, 0.3, 0.4 }, new[] { 30.0, 5, 40, 8 });
            AssertTrace(traces[1], new[] { 0.1, 0.2, 0.3, 0.4 }, new[] { 10.0, 5, 20, 2 });
        }

        [Fact]
        public void SmoothingIsAppliedToEachDrawnCopyOnly()
        {
            var gaussian = Definition(Device.MS, TraceType.TIC);
            gaussian.SmoothSettings = new SmoothingSettings { SmoothMethod = SmoothMethod.Gaussian, SmoothingPoints = 3 };
            var movingMean = Definition(Device.MS, TraceType.TIC);
            movingMean.SmoothSettings = new SmoothingSettings { SmoothMethod = SmoothMethod.MovingMean, SmoothingPoints = 2, SmoothRepeat = 2 };
            var provider = OpenAndRead(WriteRun(), UserTraces(gaussian, movingMean));

            for (int draw = 0; draw < 2; draw++)
            {
                var traces = provider.AccessChromatogramData().Traces;
                // TIC 40, 6, 60, 10: weights 1 2 1, cut at the ends; means of i and i + 1, twice.
                AssertTrace(traces[0], new[] { 0.1, 0.2, 0.3, 0.4 }, new[] { 28.667, 28, 34, 26.667 });
                AssertTrace(traces[1], new[] { 0.1, 0.2, 0.3, 0.4 }, new[] { 28.0, 34, 22.5, 10 });
            }
        }

        [Fact]
        public void AGrowingFileIsReadOnwardAndANewDetectorRebuildsTheTraces()
        {
            var path = WriteRun(instruments: 1, msScans: 2);
            var provider = OpenAndRead(path, new RealTimeDisplaySettingsModel());
            AssertTrace(provider.AccessChromatogramData().Traces.Single(), new[] { 0.1, 0.2 }, new[] { 40.0, 6 });

            WriteRun(instruments: 1);
            Assert.True(provider.ReadChromatogramData(null, false));
            var data = provider.AccessChromatogramData();
            AssertTrace(data.Traces.Single(), new[] { 0.1, 0.2, 0.3, 0.4 }, new[] { 40.0, 6, 60, 10 });
            Assert.Equal(0.4, data.RecentRetentionTime);

            WriteRun(instruments: 2);
            Assert.True(provider.ReadChromatogramData(null, false));
            var traces = provider.AccessChromatogramData().Traces;
            Assert.Equal(new[] { "MS TIC", "PDA" }, traces.Select(t => t.TopTitle));
            AssertTrace(traces[0], new[] { 0.1, 0.2, 0.3, 0.4 }, new[] { 40.0, 6, 60, 10 });
        }

        [Fact]
        public void AUserTraceDefinedDuringTheRunStaysWhenADetectorIsAdded()
        {
            var provider = OpenAndRead(WriteRun(instruments: 1), new RealTimeDisplaySettingsModel());
            provider.ClearDisplay();
            Assert.Null(provider.AccessChromatogramData());
            provider.GetChromatogramSettings(UserTraces(Definition(Device.MS, TraceType.BasePeak)), null, false);

            WriteRun(instruments: 2);
            Assert.True(provider.ReadChromatogramData(null, false));
            AssertTrace(provider.AccessChromatogramData().Traces.Single(), new[] { 0.1, 0.2, 0.3, 0.4 }, new[] { 30.0, 5, 40, 8 });
        }

        [Fact]
        public void AnIdlePollAddsNoPoint()
        {
            // One detector is read over a common scan window, several detector by detector.
            foreach (var instruments in new[] { 1, 5 })
            {
                var provider = OpenAndRead(WriteRun(instruments: instruments), new RealTimeDisplaySettingsModel());
                Assert.True(provider.ReadChromatogramData(null, false));
                AssertTrace(provider.AccessChromatogramData().Traces[0], new[] { 0.1, 0.2, 0.3, 0.4 }, new[] { 40.0, 6, 60, 10 });
                provider.CloseAcquisitionFile();
            }
        }

        [Fact]
        public void AUvOnlyFileThatGrowsShowsEveryScan()
        {
            var path = Path.Combine(_folder, "uv.raw");
            IRealtimeDataProvider provider = null;
            foreach (var scans in new[] { 2, 4, 5 })
            {
                var uv = new { Device = "UV", Scans = Enumerable.Range(1, scans).Select(i => Scan(0.2 * i, new[] { (double)i })) };
                File.WriteAllText(path, JsonConvert.SerializeObject(new { InAcquisition = true, Instruments = new[] { uv } }));
                if (provider == null)
                {
                    provider = OpenAndRead(path, new RealTimeDisplaySettingsModel());
                }
                else
                {
                    Assert.True(provider.ReadChromatogramData(null, false));
                }
            }

            AssertTrace(provider.AccessChromatogramData().Traces.Single(), new[] { 0.2, 0.4, 0.6, 0.8, 1.0 }, new[] { 1.0, 2, 3, 4, 5 });
        }

        [Fact]
        public void AFinishedFileOpenedAfterAnAcquiringOneListsOnlyItsOwnDetectors()
        {
            var provider = _container.GetExportedValue<IRealtimeDataProvider>();
            Assert.True(provider.OpenAcquisitionFile(WriteRun()));
            provider.CloseAcquisitionFile();

            Assert.True(provider.OpenAcquisitionFile(WriteRun(inAcquisition: false)));
            Assert.Equal(new[] { "MS", "A/D card ", "UV ", "PDA " }, provider.GetDetectorNames().Select(d => d.Item2));
        }

        [Fact]
        public void MetricTracesReadTheStatusLogRecordsAsTheyArrive()
        {
            var metric = Definition(Device.Other, (TraceType)ChromTraceType.MetricsSprayCurrent);
            metric.MetricType = "Spray Current";
            var provider = OpenAndRead(WriteRun(statusRecords: 2), UserTraces(metric));
            var trace = provider.AccessChromatogramData().Traces.Single();
            AssertTrace(trace, new[] { 0.1, 0.3 }, new[] { 1.25, 1.5 });
            Assert.Equal("Spray Current Acquisition Metrics ", trace.Title);

            WriteRun(statusRecords: 3);
            Assert.True(provider.ReadChromatogramData(null, false));
            AssertTrace(provider.AccessChromatogramData().Traces.Single(), new[] { 0.1, 0.3, 0.5 }, new[] { 1.25, 1.5, 1.75 });
        }

        [Fact]
        public void SpectraAreMadeAtATimeAndSteppedWithinTheTraceFilterOrTheirDetector()
        {
            var provider = OpenAndRead(WriteRun(), UserTraces(Definition(Device.MS, TraceType.TIC, Ms2), Definition(Device.Pda, TraceType.TotalAbsorbance)));
            AssertTrace(provider.AccessChromatogramData().Traces[1], new[] { 0.1, 0.2 }, new[] { 7.0, 9 });

            Assert.True(provider.CreateSpectrumAtTime(0, 0.21));
            var ms = provider.AccessSpectrumData().Single(s => s.DeviceType == Device.MS);
            Assert.Equal((2, Ms2, FilterMode.Filter, 0.2), (ms.ScanNumber, ms.FilterForHeading, ms.FilterStyle, ms.RtForHeading));
            Assert.Equal(new[] { 5.0, 1 }, ms.Scan.Intensities);

            // Stepping from a chromatogram keeps to the scans its filter matches.
            Assert.Equal(Tuple.Create(true, 0.4), provider.CreateSpectrumAtOffset(LastSelectedPlot.ChromatogramSelected, 0, 1));
            Assert.Equal(Tuple.Create(false, 0.0), provider.CreateSpectrumAtOffset(LastSelectedPlot.ChromatogramSelected, 0, 1));
            Assert.Equal(Tuple.Create(true, 0.2), provider.CreateSpectrumAtOffset(LastSelectedPlot.ChromatogramSelected, 0, -1));

            Assert.True(provider.CreateSpectrumAtTime(1, 0.1));
            var pda = provider.AccessSpectrumData().Single(s => s.DeviceType == Device.Pda);
            Assert.Equal(new[] { 1.0, 4, 2 }, pda.Scan.Intensities);

            // Stepping a spectrum goes scan by scan, checked against its own detector's scans.
            Assert.Equal(Tuple.Create(true, 0.3), provider.CreateSpectrumAtOffset(LastSelectedPlot.MassSpectrumSelected, 0, 1));
            Assert.Equal(FullMs, provider.AccessSpectrumData().Single(s => s.DeviceType == Device.MS).FilterForHeading);
            Assert.Equal(Tuple.Create(false, 0.0), provider.CreateSpectrumAtOffset(LastSelectedPlot.PdaSpectrumSelected, 1, 2));
            Assert.Equal(Tuple.Create(true, 0.2), provider.CreateSpectrumAtOffset(LastSelectedPlot.PdaSpectrumSelected, 1, 1));
        }

        [Fact]
        public void DetectorInformationComesFromTheFile()
        {
            var provider = _container.GetExportedValue<IRealtimeDataProvider>();
            provider.OpenAcquisitionFile(WriteRun());

            Assert.Equal(new[] { "MS", "A/D card ", "UV ", "PDA ", "Acquisition Metrics " }, provider.GetDetectorNames().Select(d => d.Item2));
            Assert.Equal((2, 1, 0), (provider.GetNumberOfChannels(Device.UV, 1), provider.GetNumberOfChannels(Device.Analog, 1), provider.GetNumberOfChannels(Device.UV, 2)));
            var range = provider.GetRunHeaderMassRangeByDevice(Device.MS, 1);
            Assert.Equal((100.0, 1000.0), (range.Low, range.High));
            Assert.Null(provider.GetRunHeaderMassRangeByDevice(Device.Pda, 2));
            Assert.Equal(new[] { FullMs, Ms2 }, provider.GetAutoFilters());
        }

        private static void AssertTrace(Trace trace, double[] times, double[] intensities)
        {
            Assert.Equal(times, trace.TraceArray.Times.Select(t => Math.Round(t, 6)));
            Assert.Equal(intensities, trace.TraceArray.Intensities.Select(i => Math.Round(i, 3)));
        }

        private static RealTimeDisplaySettingsModel UserTraces(params ChromatogramDefinition[] definitions)
        {
            var settings = new RealTimeDisplaySettingsModel();
            settings.PlotOptionsData.UseUserDefinedTraces = true;
            settings.TraceData.SetChromatogramDefinitions(definitions);
            return settings;
        }

        private static ChromatogramDefinition Definition(Device device, TraceType trace, string filter = "", Range range = null, double fragmentMass = 0)
        {
            var settings = new ChromatogramTraceSettings(trace) { Filter = filter, FragmentMass = fragmentMass };
            if (range != null)
            {
                settings.MassRanges = new[] { range };
                settings.MassRangeCount = 1;
            }

            return new ChromatogramDefinition
            {
                DrawChromatogram = true,
                Title = trace.ToString(),
                ComponentChroSettings = new PeakChromatogramSettings { Instrument = device, ChroSettings = settings }
            };
        }

        private IRealtimeDataProvider OpenAndRead(string path, RealTimeDisplaySettingsModel settings)
        {
            var provider = _container.GetExportedValue<IRealtimeDataProvider>();
            Assert.True(provider.OpenAcquisitionFile(path));
            provider.GetChromatogramSettings(settings, null, false);
            Assert.True(provider.ReadChromatogramData(null, false));
            return provider;
        }

        /// <summary>
        /// Writes the run described on the class: the first <paramref name="instruments"/> of MS,
        /// PDA, UV, A/D card and a metrics device, with the first scans and status records.
        /// </summary>
        private string WriteRun(bool inAcquisition = true, int instruments = 5, int msScans = 4, int statusRecords = 2)
        {
            var masses = new[] { 150.0, 250 };
            var wavelengths = new[] { 200.0, 250, 300 };
            var run = new
            {
                InAcquisition = inAcquisition,
                Instruments = new object[]
                {
                    new
                    {
                        Device = "MS", LowMass = 100, HighMass = 1000, AxisLabelY = "counts", MassAnalyzer = "FTMS",
                        Scans = new[] { Scan(0.1, new[] { 10.0, 30 }, masses, FullMs), Scan(0.2, new[] { 5.0, 1 }, masses, Ms2),
                            Scan(0.3, new[] { 20.0, 40 }, masses, FullMs), Scan(0.4, new[] { 2.0, 8 }, masses, Ms2) }.Take(msScans),
                        StatusLogLabels = new[] { "Spray Voltage (kV)", "Spray Current (μA)" },
                        StatusLog = new[] { 1.25, 1.5, 1.75 }.Select((v, i) => new { Time = 0.1 + 0.2 * i, Values = new[] { 3.5, v } }).Take(statusRecords)
                    },
                    new { Device = "Pda", ExpectedRuntime = 5, AxisLabelY = "mAU", Scans = new[] { Scan(0.1, new[] { 1.0, 4, 2 }, wavelengths), Scan(0.2, new[] { 3.0, 1, 5 }, wavelengths) } },
                    new { Device = "UV", Scans = Enumerable.Range(0, 5).Select(i => Scan(0.1 * (i + 1), new[] { 7.0 + 2 * i, 8.0 + 2 * i })) },
                    new { Device = "Analog", ChannelLabels = new[] { "Pump" }, Scans = new[] { Scan(0.1, new[] { 0.5 }), Scan(0.2, new[] { 0.6 }) } },
                    new { Device = "Other" }
                }.Take(instruments)
            };
            var path = Path.Combine(_folder, "run.raw");
            File.WriteAllText(path, JsonConvert.SerializeObject(run));
            return path;
        }

        private static object Scan(double time, double[] intensities, double[] positions = null, string filter = "")
        {
            return new { Time = time, Filter = filter, Positions = positions ?? new double[0], Intensities = intensities };
        }
    }
}
