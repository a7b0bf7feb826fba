// Stand-in for the raw-file reading interfaces of the instrument data library (not available
// here); see README.md.
using System;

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
        /// The reason the file could not be read, or an empty text.
        /// </summary>
        string FileError { get; }

        /// <summary>
        /// True while the instrument is still writing the file.
        /// </summary>
        bool InAcquisition { get; }
    }

    /// <summary>
    /// A raw data file with the extended read methods.
    /// </summary>
    public interface IRawDataPlus : IRawData
    {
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
    /// How one scan was recorded.
    /// </summary>
    public interface IScanEvent
    {
        BrimerelFisher.CommonCore.Data.FilterEnums.MassAnalyzerType MassAnalyzer { get; }
    }
}
