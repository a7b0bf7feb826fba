// Stand-in for the raw-file reader, chromatogram, filter and smoothing helpers of the instrument
// data library (not available here); see README.md. It reads a raw-data file format of its own,
// plain JSON, and computes every trace and spectrum from it:
//
// { "InAcquisition": true,                 true while the instrument still writes the file
//   "Instruments": [                       in file order
//     { "Device": "MS",                    MS, MSAnalog (analog inputs), Analog (A/D card), UV, Pda, Other
//       "ExpectedRuntime": 5.0,            minutes the method runs; 0 when unknown
//       "LowMass": 100, "HighMass": 1000,  the mass (or wavelength) range of the run header
//       "AxisLabelY": "counts",            the intensity unit
//       "ChannelLabels": ["A", "B"],       names of the channels of UV and analog detectors, optional
//       "MassAnalyzer": "FTMS",            the analyzer of MS scans (ITMS, TQMS, SQMS, TOFMS, FTMS, Sector)
//       "Scans": [                         scan n is entry n-1
//         { "Time": 0.1,                   retention time, minutes
//           "Filter": "FTMS + p ESI Full ms [100.00-1000.00]",   MS scans only
//           "Positions": [150.1, 250.2],   masses (MS) or wavelengths (PDA)
//           "Intensities": [10, 20] } ],   intensities, absorbances, or one value per channel (UV, analog)
//       "StatusLogLabels": ["Spray Current (uA)"],               the labels of the status-log values
//       "StatusLog": [ { "Time": 0.1, "Values": [1.5] } ] } ] }  the status-log records
//
// The run header is worked out from this: first scan 1, last scan the number of scans, end time
// the time of the last scan. A scan filter is a list of words separated by blanks, with mass
// ranges in brackets; a scan matches a filter when the scan's filter holds every word of it
// (letter case aside), and a parent mass is the number before "@" in a word.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.FilterEnums;
using BrimerelFisher.CommonCore.Data.Interfaces;
using Newtonsoft.Json;

namespace BrimerelFisher.CommonCore.Data.Business
{
    /// <summary>
    /// Opens raw files.
    /// </summary>
    public static class RawFileReaderFactory
    {
        /// <summary>
        /// Opens the file and returns a manager that hands out accessors to it.
        /// </summary>
        public static IRawFileThreadManager CreateThreadManager(string fileName)
        {
            return new RawFileThreadManager(fileName);
        }
    }

    /// <summary>
    /// Hands out accessors to one file; each accessor reads the file itself.
    /// </summary>
    internal class RawFileThreadManager : IRawFileThreadManager
    {
        private readonly string _fileName;

        public RawFileThreadManager(string fileName)
        {
            _fileName = fileName;
        }

        public IRawDataPlus CreateThreadAccessor()
        {
            return new RawFileAccessor(_fileName);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The content of a raw-data file, as described at the top of this file.
    /// </summary>
    internal class RawFileContent
    {
        public bool InAcquisition { get; set; }

        public List<RawInstrument> Instruments { get; set; } = new List<RawInstrument>();
    }

    /// <summary>
    /// One instrument (detector) of a raw-data file.
    /// </summary>
    internal class RawInstrument
    {
        public Device Device { get; set; }

        public double ExpectedRuntime { get; set; }

        public double LowMass { get; set; }

        public double HighMass { get; set; }

        public string AxisLabelY { get; set; }

        public string[] ChannelLabels { get; set; }

        public string MassAnalyzer { get; set; }

        public List<RawScan> Scans { get; set; } = new List<RawScan>();

        public string[] StatusLogLabels { get; set; } = new string[0];

        public List<RawStatusRecord> StatusLog { get; set; } = new List<RawStatusRecord>();
    }

    /// <summary>
    /// One scan: a spectrum, or one value per channel.
    /// </summary>
    internal class RawScan
    {
        public double Time { get; set; }

        public string Filter { get; set; } = string.Empty;

        public double[] Positions { get; set; } = new double[0];

        public double[] Intensities { get; set; } = new double[0];
    }

    /// <summary>
    /// One status-log record: a value per status-log label.
    /// </summary>
    internal class RawStatusRecord
    {
        public double Time { get; set; }

        public double[] Values { get; set; } = new double[0];
    }

    /// <summary>
    /// The error and warning state of an accessor.
    /// </summary>
    internal class RawFileError : IFileError
    {
        public bool HasError => ErrorMessage != null;

        public bool HasWarning => WarningMessage != null;

        public int ErrorCode => HasError ? 1 : 0;

        public string ErrorMessage { get; set; }

        public string WarningMessage { get; set; }
    }

    /// <summary>
    /// The computed chromatogram traces.
    /// </summary>
    internal class RawChromatogramData : IChromatogramData
    {
        public RawChromatogramData(int length)
        {
            PositionsArray = new double[length][];
            ScanNumbersArray = new int[length][];
            IntensitiesArray = new double[length][];
        }

        public double[][] PositionsArray { get; }

        public int[][] ScanNumbersArray { get; }

        public double[][] IntensitiesArray { get; }

        public int Length => IntensitiesArray.Length;
    }

    /// <summary>
    /// The scan event of an MS scan.
    /// </summary>
    internal class RawScanEvent : IScanEvent
    {
        public MassAnalyzerType MassAnalyzer { get; set; }
    }

    /// <summary>
    /// A parsed scan filter: its words in lower case, bracketed ranges without blanks.
    /// </summary>
    internal class ScanFilter : IScanFilter
    {
        private readonly string[] _words;

        private ScanFilter(string[] words)
        {
            _words = words;
        }

        /// <summary>
        /// The filter, or null when the text is empty, has an unmatched bracket, or a bracket that
        /// does not hold ranges of numbers such as [100.00-200.00, 300.00].
        /// </summary>
        public static ScanFilter Parse(string text)
        {
            var words = new List<string>();
            foreach (Match match in Regex.Matches(text ?? string.Empty, @"\[([^\[\]]*)\]|[^\s\[\]]+|\S"))
            {
                if (match.Value == "[" || match.Value == "]"
                    || (match.Groups[1].Success && !match.Groups[1].Value.Split(',').All(IsRange)))
                {
                    return null;
                }

                words.Add(Regex.Replace(match.Value, @"\s", string.Empty).ToLowerInvariant());
            }

            return words.Count == 0 ? null : new ScanFilter(words.ToArray());
        }

        /// <summary>
        /// True when the scan's filter holds every word of this one.
        /// </summary>
        public bool Matches(string scanFilter)
        {
            var scan = Parse(scanFilter);
            return scan != null && _words.All(scan._words.Contains);
        }

        /// <summary>
        /// The parent masses the words name, e.g. 500.00 in "500.00@cid35.00".
        /// </summary>
        public IEnumerable<double> ParentMasses()
        {
            foreach (var word in _words.Where(w => w.IndexOf('@') > 0))
            {
                if (double.TryParse(word.Substring(0, word.IndexOf('@')), NumberStyles.Float, CultureInfo.InvariantCulture, out double mass))
                {
                    yield return mass;
                }
            }
        }

        private static bool IsRange(string text)
        {
            var ends = text.Split('-');
            return ends.Length <= 2 && ends.All(e => double.TryParse(e, NumberStyles.Float, CultureInfo.InvariantCulture, out _));
        }
    }

    /// <summary>
    /// Steps through the scans of one instrument that match a filter.
    /// </summary>
    internal class FilteredScanIterator : IFilteredScanIterator
    {
        private readonly List<RawScan> _scans;
        private readonly ScanFilter _filter;

        public FilteredScanIterator(List<RawScan> scans, ScanFilter filter)
        {
            _scans = scans;
            _filter = filter;
        }

        public int SpectrumPosition { get; set; }

        public int NextScan => Enumerable.Range(SpectrumPosition + 1, Math.Max(0, _scans.Count - SpectrumPosition)).FirstOrDefault(Matches);

        public int PreviousScan => Enumerable.Range(1, Math.Max(0, Math.Min(_scans.Count, SpectrumPosition - 1))).LastOrDefault(Matches);

        private bool Matches(int scanNumber)
        {
            return scanNumber >= 1 && _filter.Matches(_scans[scanNumber - 1].Filter);
        }
    }

    /// <summary>
    /// An open raw-data file. The file is read when the accessor is made and again on each
    /// <see cref="RefreshViewOfFile"/>; calls about scans work on the selected instrument.
    /// </summary>
    internal class RawFileAccessor : IRawDataPlus
    {
        /// <summary>
        /// How far a parent mass may be from a fragment trace's mass.
        /// </summary>
        private static readonly double ParentMassTolerance = new MassOptions().Tolerance;

        private readonly RawFileError _fileError = new RawFileError();
        private RawFileContent _content;

        public RawFileAccessor(string fileName)
        {
            FileName = fileName;
            try
            {
                _content = Read();
                IsOpen = true;
            }
            catch (Exception exception)
            {
                _fileError.ErrorMessage = exception.Message;
            }
        }

        public string FileName { get; }

        public bool IsOpen { get; private set; }

        public bool IsError => _fileError.HasError;

        public IFileError FileError => _fileError;

        public bool InAcquisition => _content?.InAcquisition ?? false;

        public int InstrumentCount => _content?.Instruments.Count ?? 0;

        public InstrumentSelection SelectedInstrument { get; private set; }

        public bool HasMsData => GetInstrumentCountOfType(Device.MS) > 0;

        public RunHeader RunHeader => RunHeaderEx;

        public RunHeaderEx RunHeaderEx
        {
            get
            {
                var instrument = Instrument;
                return new RunHeaderEx
                {
                    FirstSpectrum = Math.Min(1, instrument.Scans.Count),
                    LastSpectrum = instrument.Scans.Count,
                    EndTime = instrument.Scans.LastOrDefault()?.Time ?? 0,
                    ExpectedRuntime = instrument.ExpectedRuntime,
                    LowMass = instrument.LowMass,
                    HighMass = instrument.HighMass,
                    StatusLogCount = instrument.StatusLog.Count
                };
            }
        }

        /// <summary>
        /// The status-log records of the selected instrument.
        /// </summary>
        internal List<RawStatusRecord> StatusLog => Instrument.StatusLog;

        private RawInstrument Instrument
        {
            get
            {
                if (SelectedInstrument == null)
                {
                    throw new InvalidOperationException("No instrument is selected.");
                }

                return Find(SelectedInstrument.DeviceType, SelectedInstrument.InstrumentIndex);
            }
        }

        public Device GetInstrumentType(int index)
        {
            return _content.Instruments[index].Device;
        }

        public int GetInstrumentCountOfType(Device type)
        {
            return _content?.Instruments.Count(i => i.Device == type) ?? 0;
        }

        public void SelectInstrument(Device instrumentType, int instrumentIndex)
        {
            if (Find(instrumentType, instrumentIndex) != null)
            {
                SelectedInstrument = new InstrumentSelection(instrumentIndex, instrumentType);
            }
        }

        public bool SelectMsData()
        {
            SelectInstrument(Device.MS, 1);
            return HasMsData;
        }

        /// <summary>
        /// Reads the file again. When that fails (e.g. while it is being written) the view read
        /// before is kept and the failure is reported as a warning.
        /// </summary>
        public bool RefreshViewOfFile()
        {
            try
            {
                _content = Read();
                _fileError.WarningMessage = null;
                return true;
            }
            catch (Exception exception)
            {
                _fileError.WarningMessage = exception.Message;
                return false;
            }
        }

        /// <summary>
        /// The scan whose retention time is nearest to the time; 0 when there are no scans.
        /// </summary>
        public int ScanNumberFromRetentionTime(double time)
        {
            var scans = Instrument.Scans;
            return Enumerable.Range(1, scans.Count).OrderBy(n => Math.Abs(scans[n - 1].Time - time)).FirstOrDefault();
        }

        public double RetentionTimeFromScanNumber(int scanNumber)
        {
            return Scan(scanNumber)?.Time ?? -1;
        }

        /// <summary>
        /// The statistics of a scan, or null when there is no such scan.
        /// </summary>
        public ScanStatistics GetScanStatsForScanNumber(int scanNumber)
        {
            var scan = Scan(scanNumber);
            return scan == null ? null : new ScanStatistics { ScanNumber = scanNumber, NumberOfChannels = IsChannelDevice ? scan.Intensities.Length : 0 };
        }

        public SegmentedScan GetSegmentedScanFromScanNumber(int scanNumber, ScanStatistics stats)
        {
            var scan = Scan(scanNumber);
            if (scan == null)
            {
                return null;
            }

            stats.ScanNumber = scanNumber;
            stats.NumberOfChannels = IsChannelDevice ? scan.Intensities.Length : 0;
            return new SegmentedScan { Positions = scan.Positions.ToArray(), Intensities = scan.Intensities.ToArray() };
        }

        /// <summary>
        /// The points of an MS scan; the file holds one list of peaks per scan.
        /// </summary>
        public CentroidStream GetCentroidStream(int scanNumber, bool includeReferenceAndExceptionPeaks)
        {
            var scan = Scan(scanNumber);
            return scan == null ? null : new CentroidStream { Masses = scan.Positions.ToArray(), Intensities = scan.Intensities.ToArray() };
        }

        /// <summary>
        /// The distinct scan filters of the selected mass spectrometer, in the order they first occur.
        /// </summary>
        public string[] GetAutoFilters()
        {
            if (SelectedInstrument?.DeviceType != Device.MS)
            {
                throw new NoSelectedMsDeviceException("The selected instrument is not a mass spectrometer.");
            }

            return Instrument.Scans.Select(s => s.Filter).Where(f => !string.IsNullOrWhiteSpace(f)).Distinct().ToArray();
        }

        public InstrumentData GetInstrumentData()
        {
            var instrument = Instrument;
            return new InstrumentData { ChannelLabels = instrument.ChannelLabels, AxisLabelY = instrument.AxisLabelY };
        }

        public string GetScanType(int scanNumber)
        {
            return Scan(scanNumber)?.Filter;
        }

        /// <summary>
        /// The scan event, with the analyzer the file names for the instrument.
        /// </summary>
        public IScanEvent GetScanEventForScanNumber(int scanNumber)
        {
            bool known = Enum.TryParse("MassAnalyzer" + Instrument.MassAnalyzer, true, out MassAnalyzerType analyzer);
            return new RawScanEvent { MassAnalyzer = known ? analyzer : MassAnalyzerType.Any };
        }

        public IScanFilter GetFilterFromString(string filter)
        {
            return ScanFilter.Parse(filter);
        }

        public IFilteredScanIterator GetFilteredScanIterator(IScanFilter filter)
        {
            return new FilteredScanIterator(Instrument.Scans, (ScanFilter)filter);
        }

        /// <summary>
        /// One trace per settings entry over the scans from startScan to endScan that match the
        /// entry's filter (a fragment trace also needs the parent mass); a point per scan, at its
        /// retention time.
        /// </summary>
        public IChromatogramData GetChromatogramData(IChromatogramSettings[] settings, int startScan, int endScan)
        {
            var scans = Instrument.Scans;
            int first = startScan == -1 ? 1 : Math.Max(1, startScan);
            int last = endScan == -1 ? scans.Count : Math.Min(scans.Count, endScan);
            var data = new RawChromatogramData(settings.Length);
            for (int i = 0; i < settings.Length; i++)
            {
                var filter = string.IsNullOrWhiteSpace(settings[i].Filter) ? null : ScanFilter.Parse(settings[i].Filter);
                var numbers = Enumerable.Range(first, Math.Max(0, last - first + 1))
                    .Where(n => Includes(settings[i], filter, scans[n - 1])).ToArray();
                data.ScanNumbersArray[i] = numbers;
                data.PositionsArray[i] = numbers.Select(n => scans[n - 1].Time).ToArray();
                data.IntensitiesArray[i] = numbers.Select(n => TraceValue(settings[i], scans[n - 1])).ToArray();
            }

            return data;
        }

        public HeaderItem[] GetStatusLogHeaderInformation()
        {
            return Instrument.StatusLogLabels.Select(l => new HeaderItem { Label = l }).ToArray();
        }

        public int GetStatusLogEntriesCount()
        {
            return Instrument.StatusLog.Count;
        }

        public MassOptions DefaultMassOptions()
        {
            return new MassOptions();
        }

        public void Dispose()
        {
            IsOpen = false;
        }

        private bool IsChannelDevice => SelectedInstrument.DeviceType == Device.UV
            || SelectedInstrument.DeviceType == Device.Analog || SelectedInstrument.DeviceType == Device.MSAnalog;

        private static bool Includes(IChromatogramSettings settings, ScanFilter filter, RawScan scan)
        {
            if (filter != null && !filter.Matches(scan.Filter))
            {
                return false;
            }

            return settings.Trace != TraceType.Fragment
                || (ScanFilter.Parse(scan.Filter)?.ParentMasses().Any(m => Math.Abs(m - settings.FragmentMass) <= ParentMassTolerance) ?? false);
        }

        /// <summary>
        /// TIC and total absorbance sum the scan, range traces sum the points in the ranges, base
        /// peak and spectrum maximum take the highest point (in the ranges, if any), a fragment
        /// trace sums the scan, and channel traces take their channel's value.
        /// </summary>
        private static double TraceValue(IChromatogramSettings settings, RawScan scan)
        {
            var ranges = (settings.MassRanges ?? new Range[0]).Take(settings.MassRangeCount).ToArray();
            var inRanges = scan.Positions.Zip(scan.Intensities, (p, v) => ranges.Any(r => r.Includes(p)) ? v : 0);
            switch (settings.Trace)
            {
                case TraceType.TIC:
                case TraceType.TotalAbsorbance:
                case TraceType.Fragment:
                    return scan.Intensities.Sum();
                case TraceType.MassRange:
                case TraceType.WavelengthRange:
                    return inRanges.Sum();
                case TraceType.BasePeak:
                case TraceType.SpectrumMax:
                    return (ranges.Length == 0 ? scan.Intensities : inRanges).DefaultIfEmpty(0).Max();
            }

            int channel = ChannelIndex(settings.Trace);
            return channel >= 0 && channel < scan.Intensities.Length ? scan.Intensities[channel] : 0;
        }

        /// <summary>
        /// The 0-based channel of an analog, A/D card or UV trace type; -1 for other types.
        /// </summary>
        private static int ChannelIndex(TraceType trace)
        {
            foreach (var firstChannel in new[] { TraceType.Analog1, TraceType.A2DChannel1, TraceType.ChannelA })
            {
                if (trace >= firstChannel && trace < firstChannel + 8)
                {
                    return trace - firstChannel;
                }
            }

            return -1;
        }

        private RawFileContent Read()
        {
            return JsonConvert.DeserializeObject<RawFileContent>(File.ReadAllText(FileName))
                ?? throw new InvalidDataException("The raw-data file is empty.");
        }

        private RawInstrument Find(Device type, int index)
        {
            return _content?.Instruments.Where(i => i.Device == type).Skip(index - 1).FirstOrDefault();
        }

        private RawScan Scan(int scanNumber)
        {
            var scans = Instrument.Scans;
            return scanNumber >= 1 && scanNumber <= scans.Count ? scans[scanNumber - 1] : null;
        }
    }

    /// <summary>
    /// Turns trace settings into the list of chromatograms to read, and combines read traces.
    /// </summary>
    public static class ChromatogramReader
    {
        /// <summary>
        /// The chromatograms a trace needs: the first settings alone, or, when the trace joins two
        /// chromatograms with an operator, the first and the second. Null when there are no settings.
        /// The scan filter of the trace, when it has one, applies to each chromatogram.
        /// </summary>
        public static ChromatogramTraceSettings[] CreateChromatogramSettingsList(PeakChromatogramSettings settings)
        {
            if (settings?.ChroSettings == null)
            {
                return null;
            }

            bool hasSecond = settings.ChroSettings2 != null
                && (settings.TraceOperator == TraceOperator.Plus || settings.TraceOperator == TraceOperator.Minus);
            var list = hasSecond
                ? new[] { settings.ChroSettings, settings.ChroSettings2 }
                : new[] { settings.ChroSettings };
            return string.IsNullOrEmpty(settings.Filter)
                ? list
                : list.Select(s => new ChromatogramTraceSettings(s) { Filter = settings.Filter }).ToArray();
        }

        /// <summary>
        /// Adds the second trace's intensities to the first, or subtracts them, point by point in
        /// place. Points beyond the end of the second trace are left as they are.
        /// </summary>
        public static void ApplyTraceOperator(IList<double> intensities, double[] otherIntensities, TraceOperator traceOperator)
        {
            if (intensities == null || otherIntensities == null)
            {
                return;
            }

            int count = Math.Min(intensities.Count, otherIntensities.Length);
            for (int i = 0; i < count; i++)
            {
                switch (traceOperator)
                {
                    case TraceOperator.Plus:
                        intensities[i] += otherIntensities[i];
                        break;
                    case TraceOperator.Minus:
                        intensities[i] -= otherIntensities[i];
                        break;
                }
            }
        }
    }
}

namespace BrimerelFisher.CommonCore.PeakDetect
{
    /// <summary>
    /// Smooths traces.
    /// </summary>
    public static class Smoother
    {
        /// <summary>
        /// The smoothed copy of the intensities.
        /// </summary>
        public static double[] Smooth(SmoothingSettings settings, double[] intensities)
        {
            // Each point becomes the weighted mean of a window of SmoothingPoints points around it
            // (the extra point of an even window on the right), cut at the ends of the trace.
            // Moving mean weighs all alike; Gaussian uses the binomial weights 1 2 1, 1 4 6 4 1...
            int points = settings.SmoothingPoints;
            var weights = new double[Math.Max(1, points)];
            weights[0] = 1;
            for (int k = 1; k < points; k++)
            {
                weights[k] = settings.SmoothMethod == SmoothMethod.Gaussian ? weights[k - 1] * (points - k) / k : 1;
            }

            var result = intensities.ToArray();
            for (int repeat = 0; points > 1 && repeat < settings.SmoothRepeat; repeat++)
            {
                var source = result;
                result = new double[source.Length];
                for (int i = 0; i < source.Length; i++)
                {
                    double sum = 0;
                    double weight = 0;
                    for (int k = 0, j = i - (points - 1) / 2; k < points; k++, j++)
                    {
                        if (j >= 0 && j < source.Length)
                        {
                            sum += weights[k] * source[j];
                            weight += weights[k];
                        }
                    }

                    result[i] = sum / weight;
                }
            }

            return result;
        }
    }
}

namespace BrimerelFisher.CommonCore.RawFileReader
{
    /// <summary>
    /// Parses scan filter texts.
    /// </summary>
    public interface IFilterParser
    {
        /// <summary>
        /// The parsed filter, or null when the text is not a valid scan filter.
        /// </summary>
        IScanFilter GetFilterFromString(string filter);
    }

    /// <summary>
    /// Makes scan filter parsers.
    /// </summary>
    public static class FilterParserFactory
    {
        public static IFilterParser CreateFilterParser()
        {
            return new FilterParser();
        }

        /// <summary>
        /// Parses filters as the raw-file reader does.
        /// </summary>
        private class FilterParser : IFilterParser
        {
            public IScanFilter GetFilterFromString(string filter)
            {
                return ScanFilter.Parse(filter);
            }
        }
    }
}
