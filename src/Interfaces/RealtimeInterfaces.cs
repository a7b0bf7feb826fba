/*
 * Declares the data sources of the real-time display. These are a disposable raw file reader, a
 * provider of chromatogram and spectrum data for an opened acquisition file, and a metrics
 * provider initialized from an IRawDataPlus. The data provider exposes DataAccessLock, an object
 * for lock statements around its data. LastSelectedPlot identifies which plot a spectrum offset
 * applies to.
 */
using System;
using System.Collections.Generic;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.HomePage.Services;

namespace BrimerelFisher.Xcalibur.HomePage.Interfaces
{
    /// <summary>
    /// Reads raw files.
    /// </summary>
    internal interface IRawFileProvider : IDisposable
    {
        /// <summary>
        /// The interface inherits IDisposable, so its owner should dispose it, for example with a
        /// using block, once the files are no longer needed.
        /// </summary>
        IRawDataPlus ReadFile(string fileName);
    }

    /// <summary>
    /// Provides the data of the real time display.
    /// </summary>
    internal interface IRealtimeDataProvider
    {
        object DataAccessLock { get; }

        bool ReadChromatogramData(List<RealTimePlotChromatogramSettingsModel> settings, bool fileDropped);

        void GetChromatogramSettings(RealTimeDisplaySettingsModel realTimeDisplaySettings, string processingMethodFileName, bool sortByRetentionTime);

        ChroDisplayModel AccessChromatogramData();

        SpectrumDisplayModel[] AccessSpectrumData();

        bool OpenAcquisitionFile(string inAcquisitionFileName);

        bool CreateSpectrumAtTime(int selectedTraceId, double time);

        /// <summary>
        /// Returns a Tuple&lt;bool, double&gt;, read as Item1 and Item2. The offset is an int,
        /// while CreateSpectrumAtTime takes a double time.
        /// </summary>
        Tuple<bool, double> CreateSpectrumAtOffset(LastSelectedPlot plot, int selectedTraceId, int offset);

        void CloseAcquisitionFile();

        string[] GetAutoFilters();

        Range GetRunHeaderMassRangeByDevice(Device device, int deviceNumber);

        int GetNumberOfChannels(Device deviceType, int deviceNumber);

        Tuple<Device, string, int>[] GetDetectorNames();

        RealTimeDisplaySettingsModel GetRealtimeDisplaySettings();

        bool IsError { get; }

        bool IsOpen { get; }

        /// <summary>
        /// Set-only, like AutoUpdateSpectrum. The current settings are read through
        /// GetRealtimeDisplaySettings instead.
        /// </summary>
        RealTimeDisplaySettingsModel RealTimeDisplaySettings { set; }

        bool AutoUpdateSpectrum { set; }

        void ClearDisplay();

        double ExpectedRunTime { get; }

        List<LogItem> GetStatusLogHeaderInfo(int deviceIndexNumber);
    }

    /// <summary>
    /// Provides the metrics of the real time display.
    /// </summary>
    internal interface IRealtimeMetricsProvider
    {
        /// <summary>
        /// Takes the IRawDataPlus type that IRawFileProvider.ReadFile returns, so a file opened by
        /// that reader can be passed here.
        /// </summary>
        void Initialize(IRawDataPlus rawDataPlus);

        List<LogItem> GetMetricsLogHeaderInformation(int deviceIndexNumber);

        Tuple<MetricData, int> GetMetricData(RealTimePlotChromatogramSettingsModel setting, int endRecord);

        bool HasAnyMetric(int deviceIndexNumber);
    }

    /// <summary>
    /// The plot that was selected last.
    /// </summary>
    public enum LastSelectedPlot
    {
        /// <summary>
        /// Unknown is 0, so it is the default value of LastSelectedPlot.
        /// </summary>
        Unknown,
        ChromatogramSelected,
        MassSpectrumSelected,
        PdaSpectrumSelected
    }
}
