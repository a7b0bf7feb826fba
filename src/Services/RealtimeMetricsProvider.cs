using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Trace = System.Diagnostics.Trace;
using System.Linq;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.Contract.Services;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    /// <summary>
    ///     The RealtimeMetricsProvider.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IRealtimeMetricsProvider))]
    internal class RealtimeMetricsProvider : IRealtimeMetricsProvider, IDisposable
    {
        /// <summary>
        /// The metric name spray current.
        /// </summary>
        private const string MetricNameSprayCurrent = "Spray Current";

        /// <summary>
        /// The metric name spray current with unit.
        /// </summary>
        private const string MetricNameSprayCurrentWithUnit = "Spray Current (μA)";

        /// <summary>
        /// The logger.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// The ms metric names.
        /// </summary>
        private readonly Dictionary<string, string> _msMetricNames = new Dictionary<string, string>();

        /// <summary>
        /// The default metric names.
        /// </summary>
        private readonly Dictionary<string, string> _defaultMetricNames = new Dictionary<string, string> { 
                    { MetricNameSprayCurrentWithUnit, DisplayOptionsStrings.SprayCurrentWithUnit }, 
                    { MetricNameSprayCurrent, DisplayOptionsStrings.SprayCurrent }
        };

        /// <summary>
        /// The log header list.
        /// </summary>
        private List<LogItem> _logHeaderList;

        /// <summary>
        /// The raw data plus.
        /// </summary>
        private IRawDataPlus _rawDataPlus;

        /// <summary>
        /// The analytic access.
        /// </summary>
        private Analytics _analyticAccess;

        /// <summary>
        /// Initializes a new instance of the <see cref="RealtimeMetricsProvider" /> class.
        /// </summary>
        /// <param name="serviceClientFactory">
        /// The service client factory.
        /// </param>
        /// <param name="logger">
        /// The logger.
        /// </param>
        [ImportingConstructor]
        public RealtimeMetricsProvider(IServiceClientFactory serviceClientFactory, ILogger logger)
        {
            _logger = logger;
            _logHeaderList = new List<LogItem>();
        }

        /// <summary>
        /// The initialize.
        /// </summary>
        /// <param name="rawDataPlus">
        /// The raw data plus.
        /// </param>
        public void Initialize(IRawDataPlus rawDataPlus)
        {
            _logger?.LogInformation("RealtimeMetricsProvider - Initialize - " + rawDataPlus?.FileName);
            _rawDataPlus = rawDataPlus;
            // Built before the null check, so a null file still gets an Analytics instance; the
            // later calls that use it first require a matching status log, which needs an open
            // file.
            _analyticAccess = new Analytics(rawDataPlus);
            if (_rawDataPlus != null)
            {
                _logHeaderList = new List<LogItem>();
                // Fills the lookup only once per instance, so calling Initialize again with
                // another file does not add duplicate keys.
                if (_msMetricNames.Count <= 0)
                {
                    foreach (var defaultMetricName in _defaultMetricNames)
                    {
                        _msMetricNames.Add(defaultMetricName.Key, defaultMetricName.Value);
                    }
                }

                //// get index of current mass spec
                var msDetectors = _rawDataPlus.GetInstrumentCountOfType(Device.MS);
                _logger?.LogInformation("RealtimeMetricsProvider - Initialize - msDetectors=" + msDetectors);
                // Detector indexes are 1-based, so the loop runs from 1 to the count inclusive; a
                // count of zero leaves the header list empty.
                for (var index = 1; index <= msDetectors; index++)
                {
                    // The returned list is ignored; the call updates _logHeaderList as a side
                    // effect.
                    GetMetricsLogHeaderInformation(index);
                }
            }

            if (_logHeaderList == null)
            {
                _logger.LogInformation("RealtimeMetricsProvider - Initialize - _logHeaderList is empty ");
            }
            else
            {
                _logger.LogInformation("RealtimeMetricsProvider - Initialize - _logHeaderList.Count = " + _logHeaderList.Count);
                foreach (var logItem in _logHeaderList)
                {
                    _logger.LogInformation("metric = " + logItem.DeviceType + ", displayName=" + logItem.DisplayName + ", label=" + logItem.Header.Label);
                }
            }
        }

        /// <summary>
        /// The dispose.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// The get total record count for metric.
        /// </summary>
        /// <param name="detectorNumber">
        /// The detector number.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public int GetTotalRecordCountForMetric(int detectorNumber)
        {
            // The MS detector is checked here, and the count returned is the file-wide status
            // log count from the run header, not a per-device count.
            return HasStatusLog(Device.MS, detectorNumber) ? _rawDataPlus.RunHeaderEx.StatusLogCount : 0;
        }

        /// <summary>
        /// The get metrics log header information.
        /// </summary>
        /// <param name="deviceIndexNumber">
        /// The device index number.
        /// </param>
        /// <returns>
        /// A list of status log headers.
        /// </returns>
        public List<LogItem> GetMetricsLogHeaderInformation(int deviceIndexNumber)
        {
            if (_rawDataPlus == null)
            {
                _logger?.LogError("RealtimeMetricsProvider - GetMetricsLogHeaderInfo - deviceNumber " + deviceIndexNumber +
                    " - raw file handle invalid");
                return _logHeaderList;
            }

            // Captured before any SelectInstrument call so the file's selected instrument can be
            // put back once the headers are read.
            var curSelectedInst = GetCurrentSelectedInst(_rawDataPlus);
            _logger?.LogInformation("RealtimeMetricsProvider - GetMetricsLogHeaderInfo");
            // Acts as a cache: if any entry already belongs to this device, the stored entries of
            // this device are returned and nothing is reread.
            if (_logHeaderList?.Find(x => x.DeviceIndexNumber == deviceIndexNumber) != null)
            {
                _logger?.LogInformation("RealtimeMetricsProvider - GetStatusLogHeader cache - device = " +
                    Device.Other + ", deviceNum = " + deviceIndexNumber);
                return _logHeaderList.FindAll(x => x.DeviceIndexNumber == deviceIndexNumber);
            }

            var msMetrics = GetMetricsLogHeaderInformation(Device.MS, _msMetricNames, deviceIndexNumber);

            var metrics = new List<LogItem>();

            if (msMetrics != null)
            {
                metrics.AddRange(msMetrics);
            }

            // The helper and HasStatusLog switch the selected instrument, so it is restored here
            // before the caller reads from the file again.
            SetCurrentSelectedInst(_rawDataPlus, curSelectedInst);

            // An empty result keeps the earlier list instead of clearing it, so metrics found for
            // one detector are not lost when a later detector has none.
            if (metrics.Count > 0)
            {
                // This device's metrics are added to the list, sorted by display name, so
                // entries from earlier devices are kept.
                _logHeaderList =
                    _logHeaderList.Concat(metrics).OrderBy(x => x.DisplayName).ToList();
            }

            return _logHeaderList.FindAll(x => x.DeviceIndexNumber == deviceIndexNumber);
        }

        /// <summary>
        /// The get current selected inst.
        /// </summary>
        /// <param name="rawDataPlus">
        /// The raw data plus.
        /// </param>
        /// <returns>
        /// The selected instrument iterator.
        /// </returns>
        private InstrumentSelection GetCurrentSelectedInst(IRawDataPlus rawDataPlus)
        {
            // With no selection on the file, MS detector 1 is used as the default when MS data
            // exists; otherwise the result is null and nothing is restored later.
            return rawDataPlus.SelectedInstrument ?? (rawDataPlus.HasMsData ? new InstrumentSelection(1, Device.MS) : null);
        }

        /// <summary>
        /// The set current selected inst.
        /// </summary>
        /// <param name="rawDataPlus">
        /// The raw data plus.
        /// </param>
        /// <param name="curSelectedInst">
        /// The current selected instrument.
        /// </param>
        private void SetCurrentSelectedInst(IRawDataPlus rawDataPlus, InstrumentSelection curSelectedInst)
        {
            // Restores only a real, 1-based selection; null, Device.None or index 0 leaves the
            // current selection unchanged.
            if (curSelectedInst != null && curSelectedInst.DeviceType != Device.None && curSelectedInst.InstrumentIndex >= 1)
            {
                rawDataPlus.SelectInstrument(curSelectedInst.DeviceType, curSelectedInst.InstrumentIndex);
            }
        }

        /// <summary>
        /// The is valid raw file.
        /// </summary>
        /// <param name="rawFile">
        /// The raw file.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private static bool IsValidRawFile(IRawDataPlus rawFile)
        {
            return rawFile != null && rawFile.IsOpen && !rawFile.IsError;
        }

        /// <summary>
        /// The get metrics log header information.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="metricNames">
        /// The metric names.
        /// </param>
        /// <param name="deviceIndexNumber">
        /// The device number.
        /// </param>
        /// <returns>
        /// The list of status log headers.
        /// </returns>
        private List<LogItem> GetMetricsLogHeaderInformation(Device device, Dictionary<string, string> metricNames, int deviceIndexNumber)
        {
            if (!HasStatusLog(device, deviceIndexNumber))
            {
                return null;
            }

            // HasStatusLog already selected this device, but selecting it again makes sure the
            // header read below uses it.
            _rawDataPlus.SelectInstrument(device, deviceIndexNumber);
            _logger?.LogInformation("RealtimeMetricsProvider - GetStatusLogHeader retrieve - device = " + device + ", deviceNum = " + deviceIndexNumber);
            var headers = _rawDataPlus.GetStatusLogHeaderInformation();
            var metrics = new List<LogItem>();
            // i is the header's position in the status log, and it advances for every header,
            // matched or not, because Index is later used as the status value key.
            var i = 0;
            foreach (var header in headers)
            {
                // Dictionary order matters: "Spray Current (μA)" comes before "Spray Current", so
                // a header containing the unit text is taken by the unit key first.
                foreach (var name in metricNames)
                { 
                    //// Label names may be abbreviated in some instruments
                    if (header.Label.ToLower().Contains(name.Key.ToLower()) && metrics.FindIndex(x => x.Header.Label.ToLower().Contains(name.Key.ToLower()) && x.DeviceType.Equals(device)) < 0) 
                    {
                        var metric = new LogItem { Index = i, Header = header, IsTrailer = false, DisplayName = name.Value, DeviceType = device, DeviceIndexNumber = deviceIndexNumber };
                        metrics.Add(metric);
                    }
                }

                i++;
            }

            return metrics;
        }

        /// <summary>
        /// The has status log.
        /// </summary>
        /// <param name="deviceType">
        /// The device type.
        /// </param>
        /// <param name="deviceIndexNumber">
        /// The device index number.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool HasStatusLog(Device deviceType, int deviceIndexNumber)
        {
            Trace.WriteLine("RealtimeMetricsProvider - checkingStatusLog");
            try
            {
                if (IsValidRawFile(_rawDataPlus))
                {
                    Trace.WriteLine("RealtimeMetricsProvider - IsValidRawFile ");
                    var count = _rawDataPlus.GetInstrumentCountOfType(deviceType);
                    Trace.WriteLine("RealtimeMetricsProvider - device = " + deviceType + ", total =" + count);
                    if (count > 0)
                    {
                        Trace.WriteLine("RealtimeMetricsProvider - device = (" + deviceType + "," + deviceIndexNumber + ")");
                        _rawDataPlus.SelectInstrument(deviceType, deviceIndexNumber);
                        var statusLogCount = _rawDataPlus.GetStatusLogEntriesCount();
                        Trace.WriteLine("RealtimeMetricsProvider - statusLogCount = " + statusLogCount);
                        var headers = _rawDataPlus.GetStatusLogHeaderInformation();
                        Trace.WriteLine("RealtimeMetricsProvider - statusLogHeaderCount = " + headers.Length);
                        // Either headers or entries are enough. A file that is still being
                        // acquired can have headers before it has any entries.
                        return headers.Length > 0 || statusLogCount > 0;
                    }
                    else
                    {
                        _logger?.LogError("RealtimeMetricsProvider - valid raw file but no detector");
                    }
                }
            }
            catch (ArgumentOutOfRangeException ex)
            {
                _logger?.LogError("RealtimeMetricsProvider - HasStatusLog - ex" + ex.Message);
                return false;
            }

            return false;
        }

        /// <summary>
        /// The get metric data.
        /// </summary>
        /// <param name="setting">
        /// The setting.
        /// </param>
        /// <param name="endRecord">
        /// The end record.
        /// </param>
        /// <returns>
        /// The metric data and new end record.
        /// </returns>
        public Tuple<MetricData, int> GetMetricData(RealTimePlotChromatogramSettingsModel setting, int endRecord)
        {
            var currentMetricType = setting.TraceMetricType;
            var currentDeviceIndexNumber = setting.TraceDetectorNumber;
            // Holds one trace, slot 0, which is filled below. Returning early leaves that slot
            // empty and endRecord unchanged.
            var metricData = new MetricData(1);
            if (currentMetricType == null || currentDeviceIndexNumber < 1)
            {
                return Tuple.Create(metricData, endRecord);
            }

            // This is a substring match on the display name, so a short type such as "Spray
            // Current" can match the "(μA)" entry if that entry comes first in the list.
            var metric = _logHeaderList.Find(x => x.DisplayName.Contains(currentMetricType) && x.DeviceIndexNumber == currentDeviceIndexNumber);
            if (metric == null)
            { 
                return Tuple.Create(metricData, endRecord);
            }

            if (!HasStatusLog(metric.DeviceType, setting.TraceDetectorNumber))
            {
                return Tuple.Create(metricData, endRecord);
            }

            var previousRecord = endRecord;
            // endRecord is passed in as the last record already read and comes back advanced. Only
            // the records in between are copied. Example: 40 in and 55 out gives
            // newRecordCount = 15.
            var statusSignal = _analyticAccess.StatusValueSignalFromKey(metric.Index, DataFilter.NoFilter, ref endRecord);
            Trace.WriteLine("previousRecord=" + previousRecord + " endRecord=" + endRecord);
            var newRecordCount = endRecord - previousRecord;
            var i = 0;
            metricData.PositionsArray[i] = new double[newRecordCount];
            metricData.IntensitiesArray[i] = new double[newRecordCount];
            metricData.ScanNumbersArray[i] = new int[newRecordCount];
            metricData.DataUnits[i] = metric.DisplayName;
            for (var j = 0; j < newRecordCount; j++)
            {
                metricData.PositionsArray[i][j] = statusSignal.Times[j];
                metricData.IntensitiesArray[i][j] = statusSignal.Intensities[j];
                // Status records are not tied to scans, so every point gets the placeholder scan
                // number 1.
                metricData.ScanNumbersArray[i][j] = 1;
            }

            return Tuple.Create(metricData, endRecord);
        }

        /// <summary>
        /// The has any metric.
        /// </summary>
        /// <param name="deviceIndexNumber">Some device evaluated</param>
        /// <returns>
        /// the return value
        /// </returns>
        public bool HasAnyMetric(int deviceIndexNumber)
        {
            // Returns true only after Initialize or a header lookup has stored at least one metric
            // for this detector.
            return _logHeaderList != null && _logHeaderList.Count>0 && _logHeaderList.Any(x => x.DeviceIndexNumber == deviceIndexNumber);
        }
    }
}
