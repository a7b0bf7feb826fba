// Stand-in for the raw-file data types of the instrument data library (not available here); see
// README.md. Plain data filled by the raw-file reader (RawFileReading.cs).
using System;
using System.Linq;
using BrimerelFisher.CommonCore.Data.Interfaces;

namespace BrimerelFisher.CommonCore.Data.Business
{
    /// <summary>
    /// An instrument of a raw file: its type and its 1-based number among instruments of that type.
    /// </summary>
    public class InstrumentSelection
    {
        public InstrumentSelection(int instrumentIndex, Device deviceType)
        {
            InstrumentIndex = instrumentIndex;
            DeviceType = deviceType;
        }

        public int InstrumentIndex { get; }

        public Device DeviceType { get; }
    }

    /// <summary>
    /// The summary of one instrument's data in a raw file.
    /// </summary>
    public class RunHeader
    {
        public int FirstSpectrum { get; set; }

        public int LastSpectrum { get; set; }

        /// <summary>
        /// The retention time of the last scan, in minutes.
        /// </summary>
        public double EndTime { get; set; }

        /// <summary>
        /// The run time the method expects, in minutes; 0 when not known.
        /// </summary>
        public double ExpectedRuntime { get; set; }

        public double LowMass { get; set; }

        public double HighMass { get; set; }
    }

    /// <summary>
    /// The run header with the counts of the instrument's logs.
    /// </summary>
    public class RunHeaderEx : RunHeader
    {
        public int StatusLogCount { get; set; }
    }

    /// <summary>
    /// The statistics of one scan.
    /// </summary>
    public class ScanStatistics
    {
        public int ScanNumber { get; set; }

        /// <summary>
        /// The number of channels of a multi-channel detector (UV, A/D card).
        /// </summary>
        public int NumberOfChannels { get; set; }
    }

    /// <summary>
    /// The profile points of a scan.
    /// </summary>
    public class SegmentedScan
    {
        public SegmentedScan()
        {
            Positions = new double[0];
            Intensities = new double[0];
        }

        /// <summary>
        /// Masses or wavelengths, ascending.
        /// </summary>
        public double[] Positions { get; set; }

        public double[] Intensities { get; set; }
    }

    /// <summary>
    /// The centroid peaks of a scan.
    /// </summary>
    public class CentroidStream
    {
        public CentroidStream()
        {
            Masses = new double[0];
            Intensities = new double[0];
        }

        public double[] Masses { get; set; }

        public double[] Intensities { get; set; }
    }

    /// <summary>
    /// What the instrument says about its data.
    /// </summary>
    public class InstrumentData
    {
        /// <summary>
        /// The names of the channels of a multi-channel detector, or null.
        /// </summary>
        public string[] ChannelLabels { get; set; }

        /// <summary>
        /// The unit of the instrument's intensities, e.g. "mAU".
        /// </summary>
        public string AxisLabelY { get; set; }
    }

    /// <summary>
    /// Thrown by a raw-file call that needs a mass spectrometer when the file has none.
    /// </summary>
    public class NoSelectedMsDeviceException : Exception
    {
        public NoSelectedMsDeviceException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Which status-log records are read.
    /// </summary>
    public enum DataFilter
    {
        NoFilter
    }

    /// <summary>
    /// A status-log value over time.
    /// </summary>
    public class StatusValueSignal
    {
        public StatusValueSignal(double[] times, double[] intensities)
        {
            Times = times;
            Intensities = intensities;
        }

        /// <summary>
        /// The retention times of the records, in minutes.
        /// </summary>
        public double[] Times { get; }

        public double[] Intensities { get; }
    }

    /// <summary>
    /// Reads values of the status log of a raw file's selected instrument.
    /// </summary>
    public class Analytics
    {
        private readonly IRawDataPlus _rawData;

        public Analytics(IRawDataPlus rawData)
        {
            _rawData = rawData;
        }

        /// <summary>
        /// The value at position <paramref name="key"/> of each status-log record not read yet:
        /// <paramref name="endRecord"/> is the number of records read before, and comes back as
        /// the number read now (the record count).
        /// </summary>
        public StatusValueSignal StatusValueSignalFromKey(int key, DataFilter filter, ref int endRecord)
        {
            var records = ((RawFileAccessor)_rawData).StatusLog.Skip(endRecord).ToArray();
            endRecord += records.Length;
            return new StatusValueSignal(records.Select(r => r.Time).ToArray(),
                records.Select(r => key < r.Values.Length ? r.Values[key] : 0).ToArray());
        }
    }
}
