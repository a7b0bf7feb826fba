// Stand-in for the raw-file reading interfaces of the instrument data library (not available
// here); see README.md. RawFileReading.cs implements them on a file format of its own.
using System;
using BrimerelFisher.CommonCore.Data.Business;

namespace BrimerelFisher.CommonCore.Data.Interfaces
{
    /// <summary>
    /// An open raw data file.
    /// </summary>
    public interface IRawData : IDisposable
    {
        string FileName { get; }

        bool IsOpen { get; }

        /// <summary>
        /// True when the file could not be opened or read; <see cref="FileError"/> tells why.
        /// </summary>
        bool IsError { get; }

        /// <summary>
        /// The error and warning state of the file.
        /// </summary>
        IFileError FileError { get; }

        /// <summary>
        /// True while the instrument is still writing the file.
        /// </summary>
        bool InAcquisition { get; }

        /// <summary>
        /// The centroid peaks of a scan of the selected instrument.
        /// </summary>
        CentroidStream GetCentroidStream(int scanNumber, bool includeReferenceAndExceptionPeaks);

        /// <summary>
        /// The profile points of a scan of the selected instrument; fills <paramref name="stats"/>
        /// with the scan's statistics.
        /// </summary>
        SegmentedScan GetSegmentedScanFromScanNumber(int scanNumber, ScanStatistics stats);
    }

    /// <summary>
    /// A raw data file with the extended read methods. Most calls work on the instrument chosen
    /// with <see cref="SelectInstrument"/>.
    /// </summary>
    public interface IRawDataPlus : IRawData
    {
        /// <summary>
        /// The number of instruments (detectors) recorded in the file.
        /// </summary>
        int InstrumentCount { get; }

        /// <summary>
        /// The instrument the scan and run-header calls use, or null when none is selected.
        /// </summary>
        InstrumentSelection SelectedInstrument { get; }

        bool HasMsData { get; }

        /// <summary>
        /// The run header of the selected instrument.
        /// </summary>
        RunHeader RunHeader { get; }

        /// <summary>
        /// The extended run header of the selected instrument.
        /// </summary>
        RunHeaderEx RunHeaderEx { get; }

        /// <summary>
        /// The type of the instrument at the given 0-based position in the file.
        /// </summary>
        Device GetInstrumentType(int index);

        int GetInstrumentCountOfType(Device type);

        /// <summary>
        /// Selects an instrument by type and 1-based number among instruments of that type; an
        /// instrument not in the file leaves the selection as it was.
        /// </summary>
        void SelectInstrument(Device instrumentType, int instrumentIndex);

        /// <summary>
        /// Selects the first mass spectrometer; false when the file has none.
        /// </summary>
        bool SelectMsData();

        /// <summary>
        /// Rereads what the instrument has written so far; false when that failed.
        /// </summary>
        bool RefreshViewOfFile();

        int ScanNumberFromRetentionTime(double time);

        /// <summary>
        /// The retention time of a scan in minutes, or -1 when the scan is not known.
        /// </summary>
        double RetentionTimeFromScanNumber(int scanNumber);

        ScanStatistics GetScanStatsForScanNumber(int scanNumber);

        /// <summary>
        /// The scan filters that occur in the file, as text.
        /// </summary>
        string[] GetAutoFilters();

        InstrumentData GetInstrumentData();

        /// <summary>
        /// The scan filter of a scan, as text.
        /// </summary>
        string GetScanType(int scanNumber);

        IScanEvent GetScanEventForScanNumber(int scanNumber);

        /// <summary>
        /// Parses a scan filter text; null when the text is not a valid filter.
        /// </summary>
        IScanFilter GetFilterFromString(string filter);

        IFilteredScanIterator GetFilteredScanIterator(IScanFilter filter);

        /// <summary>
        /// Computes one chromatogram per settings entry over the scans from startScan to endScan
        /// of the selected instrument; -1 for either end means the first or last scan.
        /// </summary>
        IChromatogramData GetChromatogramData(IChromatogramSettings[] settings, int startScan, int endScan);

        /// <summary>
        /// The labels of the values in a status-log record of the selected instrument.
        /// </summary>
        HeaderItem[] GetStatusLogHeaderInformation();

        int GetStatusLogEntriesCount();

        /// <summary>
        /// The mass tolerance and precision suited to the file's mass analyzer.
        /// </summary>
        MassOptions DefaultMassOptions();
    }

    /// <summary>
    /// The error and warning state of a file.
    /// </summary>
    public interface IFileError
    {
        bool HasError { get; }

        bool HasWarning { get; }

        int ErrorCode { get; }

        string ErrorMessage { get; }

        string WarningMessage { get; }
    }

    /// <summary>
    /// Chromatogram traces as parallel arrays, one inner array per trace.
    /// </summary>
    public interface IChromatogramData
    {
        double[][] PositionsArray { get; }

        int[][] ScanNumbersArray { get; }

        double[][] IntensitiesArray { get; }

        /// <summary>
        /// The number of traces.
        /// </summary>
        int Length { get; }
    }

    /// <summary>
    /// How one chromatogram trace is computed from the scans of a raw file.
    /// </summary>
    public interface IChromatogramSettings
    {
        TraceType Trace { get; }

        /// <summary>
        /// The scan filter the scans must match; empty matches every scan.
        /// </summary>
        string Filter { get; }

        Business.Range[] MassRanges { get; }

        int MassRangeCount { get; }

        double FragmentMass { get; }
    }

    /// <summary>
    /// How one scan was recorded.
    /// </summary>
    public interface IScanEvent
    {
        BrimerelFisher.CommonCore.Data.FilterEnums.MassAnalyzerType MassAnalyzer { get; }
    }

    /// <summary>
    /// A parsed scan filter, as made by <see cref="IRawDataPlus.GetFilterFromString"/> or a
    /// filter parser.
    /// </summary>
    public interface IScanFilter
    {
    }

    /// <summary>
    /// Steps through the scans that match a filter.
    /// </summary>
    public interface IFilteredScanIterator
    {
        /// <summary>
        /// The scan the iterator stands on.
        /// </summary>
        int SpectrumPosition { get; set; }

        /// <summary>
        /// The next matching scan after <see cref="SpectrumPosition"/>, or 0 when there is none.
        /// </summary>
        int NextScan { get; }

        /// <summary>
        /// The previous matching scan before <see cref="SpectrumPosition"/>, or 0 when there is none.
        /// </summary>
        int PreviousScan { get; }
    }

    /// <summary>
    /// Keeps a raw file open and hands out accessors to it, one per thread.
    /// </summary>
    public interface IRawFileThreadManager : IDisposable
    {
        /// <summary>
        /// A new accessor on the file; dispose it when done.
        /// </summary>
        IRawDataPlus CreateThreadAccessor();
    }
}
