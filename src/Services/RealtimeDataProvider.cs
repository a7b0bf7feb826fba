using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.CommonCore.PeakDetect;
using BrimerelFisher.CommonCore.PlotCore;
using BrimerelFisher.CommonCore.PlotCore.Models;
using BrimerelFisher.CommonCore.WpfPlot;
using BrimerelFisher.CommonCore.XcaliburQuantitation;
using BrimerelFisher.Xcalibur.Framework.Extensions;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Extensions;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.HomePage.Models.DisplayOptions;
using BrimerelFisher.Xcalibur.Service.Contract.Extensions;
using BrimerelFisher.UXLibrary.Common.Logging;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    /// <summary>
    /// Provide access to Raw file data
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IRealtimeDataProvider))]
    internal class RealtimeDataProvider : IRealtimeDataProvider, IDisposable
    {
        private const int UndefinedScanNumber = -1;
        private const int UndefinedRecordNumber = -1;
        private const int FirstRecordNumber = 0;

        private readonly IProcessingMethodProvider _processingMethodProvider;
        private readonly List<Device> _detectedDevices;
        private readonly List<SpectrumGraphItems> _spectrumItems;
        private readonly IRawFileProvider _rawFileReader;
	    private readonly List<Tuple<int, int>> _commonDetectorTraceOperationsLookUp;
		private readonly List<IChromatogramSettings> _commonDetectorChroSettings;
		private readonly List<Tuple<int, int>> _multiDetectorTraceOperationsLookUp;
		private readonly List<IChromatogramSettings> _multiDetectorChroSettings;
		private readonly ILogger _logger;

		private readonly object _dataAccessLock = new object();

        private IRawDataPlus _rawDataPlus;
        private RealTimeDisplaySettingsModel _realTimeDisplaySettingsModel;
        private List<RealTimePlotChromatogramSettingsModel> _chroSettings;
        private MyChromatogram _chromData;

        private IRealtimeMetricsProvider _realtimeMetricsProvider;
        private ExportFactory<IRealtimeMetricsProvider> _realtimeMetricsFactory;
        private ExportLifetimeContext<IRealtimeMetricsProvider> _realtimeMetricsProviderLifetime;

        private bool _autoUpdateSpectrum;
        private double _expectedRunTime;
        private int _lastMsScanNumber;
        private int[] _pdaLastScan = new int[] { };
        //chro:保存每个device的开始位置
        private int[] _allDetectorStartScans;
        private int[] _allMetricStartRecords;
        /// <summary>
        /// chro:多个device的保存方式: 先存储录入List,再转换成数组，方便输出
        /// </summary>
        private List<double>[] _chroTimes;
        private List<double>[] _chroIntensities;
        /// <summary>
        /// chro:由于有多个device的情况,相邻采集device读出的chro,级联在原来的基础上
        /// </summary>
        private List<int>[] _chroScans;

        private string[] _dataUnits;
        private int _startScan;
        private int _endScan;
        private bool _runTimeUnknown;
        private bool _isDisposed;

        private bool _detectorsFromRawFile;

        [ImportingConstructor]
        public RealtimeDataProvider(
            ExportFactory<IRealtimeMetricsProvider> realtimeMetricsFactory,
            IProcessingMethodProvider processingMethodProvider,
            IRawFileProvider rawFileReader,
            ILogger logger)
        {
            _realtimeMetricsFactory = realtimeMetricsFactory;
            _rawFileReader = rawFileReader;
            _processingMethodProvider = processingMethodProvider;
		    _logger = logger;

			_autoUpdateSpectrum = true;
            _spectrumItems = new List<SpectrumGraphItems>();
            _detectedDevices = new List<Device>();

            _chroSettings = new List<RealTimePlotChromatogramSettingsModel>();
            _commonDetectorTraceOperationsLookUp = new List<Tuple<int, int>>();
		    _commonDetectorChroSettings = new List<IChromatogramSettings>();

			_multiDetectorTraceOperationsLookUp = new List<Tuple<int, int>>();
			_multiDetectorChroSettings = new List<IChromatogramSettings>();

			_startScan = UndefinedScanNumber;
            _endScan = UndefinedScanNumber;
        }

        /// <summary>
        /// The same lock guards every read of the file and the buffered data. Callers that use the
        /// file directly must hold it too.
        /// </summary>
        public object DataAccessLock
        {
            get { return _dataAccessLock; }
        }

        /// <summary>
        /// chro: 为chro的control 填充PDA/UV/MS信息
        /// </summary>
        /// <param name="rawFile"></param>
        /// <returns></returns>
        public static List<RealTimePlotChromatogramSettingsModel> FindDetectorsInRawFile(IRawDataPlus rawFile)
        {
            var outList = new List<RealTimePlotChromatogramSettingsModel>();

            var count = rawFile.InstrumentCount;
            var instruments = new List<Device>();

            for (var i = 0; i < count; i++)
            {
	            instruments.Add(rawFile.GetInstrumentType(i));
            }

            int uvOccurrences = 0;
            int uvTraces = 0;
            int a2DCardOccurrences = 0;
            int a2DCardTraces = 0;
            int analogOccurrences = 0;
            int analogTraces = 0;
            int pdaCount = 0;
            int msCount = 0;

            foreach (Device device in instruments)
            {
                switch (device)
                {
                    case Device.Pda:
                        {
                            // Only the first PDA and the first MS detector get a trace, as PDA max
                            // and TIC.
                            if (pdaCount == 0)
                            {
                                var traceSettings = new ChromatogramTraceSettings { Trace = TraceType.SpectrumMax };
                                outList.Add(new RealTimePlotChromatogramSettingsModel { ComponentName = "PDA", TraceSettings = traceSettings, TraceDevice = Device.Pda });
                                pdaCount++;
                            }
                            break;
                        }

                    case Device.UV:
                        AddTraceForMultiChannelDetector(rawFile, outList, ref uvOccurrences, ref uvTraces,
                            DetectorTraceTypes.UvChannels, Device.UV, "UV");
                        break;

                    case Device.Analog:
                        AddTraceForMultiChannelDetector(rawFile, outList, ref a2DCardOccurrences, ref a2DCardTraces,
                            DetectorTraceTypes.A2DCardChannels, Device.Analog, "AD Card");
                        break;

                    case Device.MSAnalog:
                        AddTraceForMultiChannelDetector(rawFile, outList, ref analogOccurrences, ref analogTraces,
                            DetectorTraceTypes.AnalogChannels, Device.MSAnalog, "Analog");
                        break;

                    case Device.MS:
                        {
                            if (msCount == 0)
                            {
                                var traceSettings = new ChromatogramTraceSettings { Trace = TraceType.TIC };
                                outList.Add(new RealTimePlotChromatogramSettingsModel { ComponentName = "MS TIC", TraceSettings = traceSettings, TraceDevice = Device.MS });
                                msCount = 1;
                            }

                            break;
                        }

                    case Device.Other:
                        break;

                    default:
                        // Any device type not listed here stops detector discovery with an
                        // exception.
                        throw new ArgumentOutOfRangeException();
                }
            }

            return outList;
        }

        public ChroDisplayModel AccessChromatogramData()
        {
            lock (_dataAccessLock)
            {
                ChroDisplayModel dataToDraw = AddChroTraces(ChromatogramCount);
                RealTimePlotOptionsControlModel control = _realTimeDisplaySettingsModel?.PlotOptionsData;
                if (dataToDraw != null && control != null)
                {
                    // A user time range fixes the scale at 100 so traces stay comparable across
                    // polls.
                    if (control.UseUserDefinedTimeRange)
                    {
                        dataToDraw.FixedNormalization = true;
                        dataToDraw.FixedNormalizationValue = 100;
                        dataToDraw.DisplayTimeRange = new DoubleRange(control.MinRetentionTime, control.MaxRetentionTime);
                    }

                    dataToDraw.ShowOverlay = control.ShowOverlay;
                }

                return dataToDraw;
            }
        }

        public SpectrumDisplayModel[] AccessSpectrumData()
        {
            lock (_dataAccessLock)
            {
                return AddSpectrum(_spectrumItems);
            }
        }

        /// <summary>
        /// If the fileDropped flag is set, the settings list is used to overwrite the
        /// stored settings list.
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="fileDropped"></param>
        /// <returns></returns>
        public bool ReadChromatogramData(List<RealTimePlotChromatogramSettingsModel> settings, bool fileDropped)
        {
            // just keep a single definition for chroSettings
            if (settings == null)
            {
                settings = _chroSettings;
            }

            var spectrumUpdated = false;

            lock (_dataAccessLock)
            {
                int startScan = UndefinedScanNumber;
                int endScan = UndefinedScanNumber;
                try
                {
                    if (IsValidRawFile(_rawDataPlus))
                    {
                        if (_rawDataPlus.InAcquisition)
                        {
                            var instrumentCount = _rawDataPlus.InstrumentCount;
                            // A failed refresh with no error set is only logged, and reading goes
                            // on with the view already loaded. Only a reported error stops this
                            // poll.
                            if (!_rawDataPlus.RefreshViewOfFile())
                            {
                                var error = _rawDataPlus.FileError;
                                _logger?.LogWarning($"hasError={error.HasError}, errorCode={error.ErrorCode}, hasWarn={error.HasWarning}");
                                _logger?.LogWarning($"errorMsg={error.ErrorMessage}");
                                _logger?.LogWarning($"warnMsg={error.WarningMessage}");
                                if (error.HasError || !string.IsNullOrWhiteSpace(error.ErrorMessage))
                                {
                                    _logger?.LogError("readData - refresh false with error, return");
                                    return false;
                                }
                                _logger?.LogWarning("readData - refresh false with no error, continue");
                            }

                            // A detector can be added to the file during acquisition. When the
                            // traces came from the file's own detectors, all buffered data is
                            // dropped and the trace list is rebuilt, so trace indexes stay aligned
                            // with the new detector list.
                            if (_detectorsFromRawFile && instrumentCount != _rawDataPlus.InstrumentCount)
                            {
                                ClearAllData(); // Go and get missing data from file
                                settings = _chroSettings = FindDetectorsInRawFile(_rawDataPlus);
                            }
                        }

                        // Run header and scan calls need a selected instrument. MS is preferred;
                        // otherwise the first detector in the file is used.
                        if (_rawDataPlus.SelectedInstrument == null || _rawDataPlus.SelectedInstrument.DeviceType == Device.None)
                        {
                            _logger?.LogInformation("RealtimeDataProvider - null or none found");
                            if (_rawDataPlus.HasMsData)
                            {
                                _logger?.LogInformation("RealtimeDataProvider - select MS 1");
                                _rawDataPlus.SelectInstrument(Device.MS, 1);
                            }
                            else
                            {
                                _logger?.LogInformation("RealtimeDataProvider - instrumentCount > 0");
                                if (_rawDataPlus.InstrumentCount > 0)
                                {
                                    var type = _rawDataPlus.GetInstrumentType(0);
                                    _logger?.LogInformation("RealtimeDataProvider - type=" + type.ToString());
                                    _rawDataPlus.SelectInstrument(type, 1);
                                }
                                else // There are no detectors
                                {
                                    return false;
                                }
                            }
                        }

                        var endTime = _rawDataPlus.RunHeader.EndTime;
                        if (_runTimeUnknown)
                        {
                            // While the run length is unknown, the plotted time axis grows in
                            // steps of one minute. It grows once the run's end time comes within
                            // 0.34 min of the current guess, or passes it. For example, a guess of
                            // 3 and an end time of 2.7 gives 0.3 < 0.34, so the guess becomes 4.
                            if (_expectedRunTime - endTime < 0.34 || endTime > _expectedRunTime + 0.01)
                            {
                                _expectedRunTime = _expectedRunTime + 1; //chro:expectedTime右移
                            }
                        }

                        var commonDetector = Device.MS;
                        var commonDetectorNumber = 1;
                        if (settings == null || settings.Count == 0)
                        {
                            _logger?.LogInformation("RealtimeDataProvider - something wrong: no plots");
                            return false;
                        }

                        _spectrumItems.Clear();
                        _detectedDevices.Clear();

                        // This call also rebuilds the MS and PDA spectrum items as a side effect.
                        // Its result decides between one combined read and a read per detector.
                        // Metric traces always force the per-detector path.
                        bool useCommonDetector = GetCommonDetector(settings, ref commonDetector, ref commonDetectorNumber, ref spectrumUpdated, _rawDataPlus);

                        // Without an MS or PDA spectrum read, the common detector is selected and
                        // the scan window taken from its run header here, before it is captured.
                        if (useCommonDetector && !spectrumUpdated)
                        {
                            _rawDataPlus.SelectInstrument(commonDetector, commonDetectorNumber);
                            RunHeader runHeader = _rawDataPlus.RunHeader;
                            if (_startScan == UndefinedScanNumber)
                            {
                                _startScan = runHeader.FirstSpectrum;
                            }

                            _endScan = runHeader.LastSpectrum;
                        }

                        // A dropped file keeps the -1..-1 range, so the read starts from the
                        // beginning. The dropped settings also replace the stored trace list.
                        if (!fileDropped)
                        {
	                        // _startScan can be 0; it is then set back to _endScan. When no new
	                        // scans arrived since the last poll it stays past _endScan, and the
	                        // read returns nothing.
	                        if (_startScan == 0)
	                        {
		                        _startScan = _endScan;
	                        }
	                        // A 0..0 range means nothing has been read yet. It is reset to -1..-1,
	                        // which the read treats as undefined.
	                        if (_startScan == 0 && _endScan == 0)
	                        {
		                        _startScan = _endScan = UndefinedScanNumber;
	                        }
	                        startScan = _startScan;
	                        endScan = _endScan;
                        }
                        else
                        {
	                        _chroSettings = settings;
                        }

                        if (useCommonDetector)
                        {
							ReadChromatogramsFromCommonDetector(settings, _rawDataPlus, startScan, endScan);
						}
                        else
                        {
							//chro:不是同一器件，一个一个读，因此没有开始、结束位置概念
							ReadChromatogramsFromMultipleDetectors(_rawDataPlus, settings);
						}

						PopulateChromatogramData(_chromData, settings);

						// The next poll starts one scan past the last scan read, so no scan is
						// added to the traces twice. For example, if scans 1..120 were read, the
						// next read starts at 121.
						_startScan = _endScan + 1;
						return true;
                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogError($"Exception reading chromatograms - [{startScan} - {endScan}]{Environment.NewLine}" +
                        $"{ex.ToMessageAndCompleteStacktrace()}");

                    // Do not throw exception to client.
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// chro:提供从其他detector中读取status log metric信息
        /// </summary>
        /// <returns></returns>
        private Tuple<MyChromatogram, int> ReadStatusLogFromOtherDetector(RealTimePlotChromatogramSettingsModel setting, 
	       IRawDataPlus rawFile, Device commonDetector, int commonDetectorNumber, int endRecord)
        {
            var readData = _realtimeMetricsProvider.GetMetricData(setting, endRecord);

            return Tuple.Create(new MyChromatogram(readData.Item1), readData.Item2);
        }

        /// <summary>
        /// Should be called only after the raw file is open.
        /// </summary>
        public bool IsOpen => _rawDataPlus != null && _rawDataPlus.IsOpen;
        public bool IsError => _rawDataPlus != null && _rawDataPlus.IsError;
        public double ExpectedRunTime => _expectedRunTime;
        public double RecentRetentionTime { get; private set; }

		private string RecentDisplayingRawFileName { get; set; }
        public int DeviceCount { get; private set; }

        private int ChromatogramCount => _chroSettings?.Count ?? 0;

        public bool AutoUpdateSpectrum
        {
            set
            {
                RealTimeDisplaySettingsModel displaySettings = GetRealtimeDisplaySettings();
                _autoUpdateSpectrum = displaySettings.PlotOptionsData.AutoUpdateSpectrum = value;
            }
        }

        public RealTimeDisplaySettingsModel RealTimeDisplaySettings { set { _realTimeDisplaySettingsModel = value; } }

        public RealTimeDisplaySettingsModel GetRealtimeDisplaySettings()
        {
            if (_realTimeDisplaySettingsModel == null)
            {
                var realtimeData = new RealTimeDisplaySettingsModel();
                if (_rawDataPlus != null && _rawDataPlus.IsOpen)
                {
                    realtimeData.TraceData.SelectedRawFile = _rawDataPlus;
                }
                _realTimeDisplaySettingsModel = realtimeData;
            }

            return _realTimeDisplaySettingsModel;
        }

        /// <summary>
        /// Initializes the trace settings we are going to use, based on which radio
        /// buttons are turned on and whether traces are specified in the user-defined traces
        /// </summary>
        public void GetChromatogramSettings(RealTimeDisplaySettingsModel realTimeDisplaySettings,
            string processingMethodFileName, bool sortByRetentionTime)
        {
            _chroSettings.Clear();
            // The trace list is always cleared. Without a valid open file it stays empty.
            if (IsValidRawFile(_rawDataPlus))
            {
                // Access displaySettings on this (the ui) thread.  This way we are assured safe access.
                RealTimeDisplaySettingsModel realtimeDisplayData = GetRealtimeDisplayData(realTimeDisplaySettings,
                    processingMethodFileName, sortByRetentionTime);

                // Do this because the time range can change - we want to reset to the full run range,
                // unless user had already filtered the time range
                if (_rawDataPlus.GetInstrumentCountOfType(Device.MS) >= 1)
                {
                    _rawDataPlus.SelectInstrument(Device.MS, 1);
                }
                int defnsCount = realtimeDisplayData.TraceData.ChromatogramDefinitions.Count;
                // With no method or user traces, one default trace is made for each detector found
                // in the file. Later polls then rebuild the list when the detector count changes.
                _detectorsFromRawFile = defnsCount == 0;
                if (defnsCount == 0)
                {
                    _chroSettings = FindDetectorsInRawFile(_rawDataPlus);
                }
                else
                {
                    ChromatogramDefinition[] defns = new ChromatogramDefinition[defnsCount];
                    realtimeDisplayData.TraceData.ChromatogramDefinitions.CopyTo(defns, 0);
                    FillChromatogramList(defns, _chroSettings);
                }
            }
        }

        public bool OpenAcquisitionFile(string inAcquisitionFileName)
        {
            _detectorsFromRawFile = false;

            // Only one file can be open per instance. It must be closed before another is opened.
            if (_rawDataPlus != null && _rawDataPlus.IsOpen)
            {
                throw new InvalidOperationException("Close the opened file before opening a new file.");
            }

            if (string.IsNullOrWhiteSpace(inAcquisitionFileName))
            {
                throw new ArgumentNullException(nameof(inAcquisitionFileName), "File name cannot be null or empty.");
            }

            RecentDisplayingRawFileName = Path.GetFileNameWithoutExtension(inAcquisitionFileName);

            _rawDataPlus = _rawFileReader.ReadFile(inAcquisitionFileName);

            if (IsValidRawFile(_rawDataPlus))
            {
                if (_rawDataPlus.InAcquisition)
                {
                    _logger?.LogInformation("OpenAcquisitionFile: InAcquisition - " + inAcquisitionFileName);

                    // A metrics provider is created only for files in acquisition. The metric
                    // calls in this class depend on it.
                    _realtimeMetricsProviderLifetime = _realtimeMetricsFactory.CreateExport();
                    _realtimeMetricsProvider = _realtimeMetricsProviderLifetime.Value;
                    _realtimeMetricsProvider.Initialize(_rawDataPlus);

                    // A file that is still being acquired may not be readable yet. The refresh is
                    // tried up to 10 times, 200 ms apart, and a final failure is only logged.
                    int retries = 10;
                    int delay = 200;
                    if (!Service.Contract.Extensions.Utilities.RetryMethodIfFalse(() => _rawDataPlus.RefreshViewOfFile(),
                        retries, delay))
                    {
                        _logger?.LogWarning("OpenAcquisitionFile: Refresh failed: " +
                            GetRawFileWriterErrorAndWarningString(_rawDataPlus));
                    }
                }

                _expectedRunTime = FindLongestRunTime();
                return true;
            }

            return false;
        }

        private string GetRawFileWriterErrorAndWarningString(IRawDataPlus rawDataPlus)
        {
            string outString = string.Empty;

            try
            {
                if (rawDataPlus != null)
                {
                    IFileError fileError = rawDataPlus.FileError;

                    var errorMsg = (string.IsNullOrWhiteSpace(fileError.ErrorMessage) ? string.Empty : fileError.ErrorMessage);
                    var warningMsg = (string.IsNullOrWhiteSpace(fileError.WarningMessage) ? string.Empty : fileError.WarningMessage);

                    outString = Environment.NewLine + errorMsg + Environment.NewLine + warningMsg;
                }
            }
            catch (Exception exception)
            {
                outString = exception.Message;
            }

            return outString;
        }

        public Tuple<bool, double> CreateSpectrumAtOffset(LastSelectedPlot plot, int selectedTraceId, int offset)
        {
            lock (_dataAccessLock)
            {
                try
                {
                    if (IsValidRawFile(_rawDataPlus))
                    {
                        switch (plot)
                        {
                            case LastSelectedPlot.Unknown:
                            case LastSelectedPlot.ChromatogramSelected:
                            {                            
                                return SpectrumAtOffsetFromChromatogram(selectedTraceId, offset);
                            }

                            case LastSelectedPlot.MassSpectrumSelected:
                            {
                                // Steps through all MS scans by the raw offset, without a filter.
                                int newScanNumber = _lastMsScanNumber + offset;
                                _rawDataPlus.SelectMsData();

                                if (IsValidScanNumber(newScanNumber))
                                {
                                    _lastMsScanNumber = newScanNumber;
                                    RemoveDetectedSpectrumDevices(Device.MS);

                                    SpectrumGraphItems item = RealtimeDataProvider.CreateSpectrumItems(_rawDataPlus, _lastMsScanNumber, null, _logger);
                                    _spectrumItems.Add(item);

                                    DeviceCount = _spectrumItems.Count;
                                    _detectedDevices.Add(Device.MS);

                                    return new Tuple<bool, double>(true, item.RtForHeading);
                                }

                                break;
                            }

                            case LastSelectedPlot.PdaSpectrumSelected:
                            {
                                var traceDetectorNumber = 1;
                                int newScanNumber = LastPdaScanNumber(traceDetectorNumber) + offset;
				                _rawDataPlus.SelectInstrument(Device.Pda, traceDetectorNumber);

                                if (IsValidScanNumber(newScanNumber))
                                {
					                SetLastPdaScanNumber(traceDetectorNumber, newScanNumber);
                                    RemoveDetectedSpectrumDevices(Device.Pda);
                                    SpectrumGraphItems item = RealtimeDataProvider.CreateSpectrumItems(_rawDataPlus, LastPdaScanNumber(traceDetectorNumber), null, _logger);
                                    _spectrumItems.Add(item);

                                    DeviceCount = _spectrumItems.Count;
                                    _detectedDevices.Add(Device.Pda);

                                    return new Tuple<bool, double>(true, item.RtForHeading);
                                }

                                break;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    _logger?.LogError($"CreateSpectrumAtOffset: {plot}{Environment.NewLine}" +
                        $"{exception.ToMessageAndCompleteStacktrace()}");
                }
            }

            return new Tuple<bool, double>(false, 0);
        }

        public bool CreateSpectrumAtTime(int selectedTraceId, double time)
        {
            lock (_dataAccessLock)
            {
                try
                {
                    if (IsValidRawFile(_rawDataPlus) && _chroSettings != null && selectedTraceId >= 0 &&
                        _chroSettings.Count > selectedTraceId && _chroSettings[selectedTraceId] != null)
                    {
                        RealTimePlotChromatogramSettingsModel traceSettings = _chroSettings[selectedTraceId];
                        Device dev = traceSettings.TraceDevice;

                        if (dev == Device.MS)
                        {
                            _rawDataPlus.SelectInstrument(dev, traceSettings.TraceDetectorNumber);
                            int scanNum = _rawDataPlus.ScanNumberFromRetentionTime(time);
                            if (scanNum > 0)
                            {
                                _lastMsScanNumber = scanNum;
                                RemoveDetectedSpectrumDevices(dev);
                                _spectrumItems.Add(RealtimeDataProvider.CreateSpectrumItems(_rawDataPlus, _lastMsScanNumber, traceSettings, _logger));
                                DeviceCount = _spectrumItems.Count;
                                _detectedDevices.Add(dev);
                                return true;
                            }
                        }

                        if (dev == Device.Pda)
                        {
                            _rawDataPlus.SelectInstrument(dev, traceSettings.TraceDetectorNumber);
                            int scanNum = _rawDataPlus.ScanNumberFromRetentionTime(time);
                            if (scanNum > 0)
                            {
                                SetLastPdaScanNumber(traceSettings.TraceDetectorNumber, scanNum);
                                RemoveDetectedSpectrumDevices(dev);
                                _spectrumItems.Add(RealtimeDataProvider.CreateSpectrumItems(_rawDataPlus, LastPdaScanNumber(traceSettings.TraceDetectorNumber), traceSettings, _logger));
                                DeviceCount = _spectrumItems.Count;
                                _detectedDevices.Add(dev);
                                return true;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    _logger?.LogError(exception);
                }
            }

            return false;
        }

        /// <summary>
        /// Clears all buffered traces and spectra, then releases the file, the reader service and
        /// the metrics provider.
        /// </summary>
        public void CloseAcquisitionFile()
        {
            lock (_dataAccessLock)
            {
                // reset the arrays and chro settings
                ClearAllData();

                _rawDataPlus?.Dispose();
                _rawDataPlus = null;
                // The shared reader service is disposed here as well as the file itself.
                _rawFileReader?.Dispose();

                _realtimeMetricsProviderLifetime?.Dispose();
                _realtimeMetricsProviderLifetime = null;
                _realtimeMetricsProvider = null;
            }
        }

        public Range GetRunHeaderMassRangeByDevice(Device device, int deviceNumber)
        {
            lock (_dataAccessLock)
            {
                if (IsOpen && !IsError && device != Device.None && device != Device.Other)
                {
                    _rawDataPlus.SelectInstrument(device, deviceNumber);
                    InstrumentSelection selection = _rawDataPlus.SelectedInstrument;
                    // The selection is checked because SelectInstrument can leave a different
                    // instrument selected when the requested one is not in the file.
                    if (selection != null && selection.DeviceType == device && selection.InstrumentIndex == deviceNumber)
                    {
                        var runHeader = _rawDataPlus.RunHeader;
                        return new Range(runHeader.LowMass, runHeader.HighMass);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Note that the count is returned as an int (the GetScanStatsForScanNumber method can return 0)
        /// This way the method allows checking for both the no-data-available case and the negative case.
        /// </summary>
        public int GetNumberOfChannels(Device deviceType, int deviceNumber)
        {
            lock (_dataAccessLock)
            {
                if (IsOpen && !IsError && (deviceType == Device.MSAnalog || deviceType == Device.Analog || deviceType == Device.UV))
                {
                    _rawDataPlus.SelectInstrument(deviceType, deviceNumber);
                    InstrumentSelection selection = _rawDataPlus.SelectedInstrument;
                    // The channel count is read from scan 1 of the selected detector. Zero means
                    // the selection failed or there are no scans yet.
                    if (selection.DeviceType == deviceType && selection.InstrumentIndex == deviceNumber)
                    {
                        ScanStatistics scanStats = _rawDataPlus.GetScanStatsForScanNumber(1);
                        if (scanStats != null)
                        {
                            return scanStats.NumberOfChannels;
                        }
                    }
                }
            }

            return 0;
        }

        public string[] GetAutoFilters()
        {
            string[] autoFilters = new string[0];
            lock (_dataAccessLock)
            {
                if (IsOpen && !IsError)
                {
                    IRawDataPlus rawFile = null;
                    try
                    {
                        // A separate reader is opened on the same file and disposed afterwards.
                        // Selecting MS on it leaves the main reader's selected instrument
                        // unchanged.
                        rawFile = _rawFileReader.ReadFile(_rawDataPlus.FileName);
                        if (rawFile.SelectMsData())
                        {
                            autoFilters = rawFile.GetAutoFilters();
                        }
                    }
                    catch (NoSelectedMsDeviceException noMs)
                    {
                        InstrumentSelection selection = rawFile?.SelectedInstrument;
                        _logger?.LogError("RealtimeDataProvider - GetAutoFilters exception" + selection?.DeviceType + ", ex= " + noMs.Message);
                    }
                    finally
                    {
                        rawFile?.Dispose();
                    }
                }
            }

            return autoFilters;
        }

        /// <summary>
        /// Detector names are something like (A/D card 1, A/DCArd 2, A/D Card3, A/D Card 4, PDA, Analog 1, Analog 2)
        /// </summary>
        public Tuple<Device, string, int>[] GetDetectorNames()
        {
            lock (_dataAccessLock)
            {
                if (IsOpen && !IsError)
                {
                    var count = _rawDataPlus.InstrumentCount;
                    var outList = new List<Tuple<Device, string, int>>();
                    var a2DCardCount = 1;
                    var analogCount = 1;
                    var pdaCount = 1;
                    var uvCount = 1;
					var metricDetectorNumber = 1;

					// Metric detectors are numbered by their position among Device.Other entries,
					// even when they have no metrics and are left out. This keeps the number
					// matching the metrics provider's numbering.
					for (int i = 0; i < count; i++)
                    {
                        switch (_rawDataPlus.GetInstrumentType(i))
                        {
                            case Device.Analog:
                                outList.Add(new Tuple<Device, string, int>(Device.Analog, "A/D card " + (a2DCardCount > 1 ? a2DCardCount.ToString(CultureInfo.CurrentCulture) : string.Empty), a2DCardCount));
                                a2DCardCount++;
                                break;

                            case Device.MS:
                                outList.Add(new Tuple<Device, string, int>(Device.MS, "MS", 1));
                                break;

                            case Device.MSAnalog:
                                outList.Add(new Tuple<Device, string, int>(Device.MSAnalog, "Analog " + (analogCount > 1 ? analogCount.ToString(CultureInfo.CurrentCulture) : string.Empty), analogCount));
                                analogCount++;
                                break;

                            case Device.Pda:
                                outList.Add(new Tuple<Device, string, int>(Device.Pda, "PDA " + (pdaCount > 1 ? pdaCount.ToString(CultureInfo.CurrentCulture) : string.Empty), pdaCount));
                                pdaCount++;
                                break;

                            case Device.UV:
                                outList.Add(new Tuple<Device, string, int>(Device.UV, "UV " + (uvCount > 1 ? uvCount.ToString(CultureInfo.CurrentCulture) : string.Empty), uvCount));
                                uvCount++;
                                break;

                            case Device.Other:

                                if (_realtimeMetricsProvider != null && _realtimeMetricsProvider.HasAnyMetric(metricDetectorNumber))
                                {
                                    outList.Add(new Tuple<Device, string, int>(Device.Other, "Acquisition Metrics " + (metricDetectorNumber > 1 ? metricDetectorNumber.ToString(CultureInfo.CurrentCulture) : string.Empty), metricDetectorNumber));
                                }

                                metricDetectorNumber++;
                                break;
                        }
                    }

                    // Names are sorted by device type. Detectors of the same type keep their file
                    // order.
                    return outList.OrderBy(x => x.Item1).ToArray();
                }
            }

            return new Tuple<Device, string, int>[0];
        }

        /// <summary>
        /// Get the Metric Log Header information for the third tab of experiment methods UI(scan events tab).
        /// </summary>
        /// <returns></returns>
        public List<LogItem> GetStatusLogHeaderInfo(int deviceNumber)
        {
            return _realtimeMetricsProvider.GetMetricsLogHeaderInformation(deviceNumber);
        }

		/// <summary>
		/// Clears all settings and all data from display
		/// </summary>
		public void ClearDisplay()
		{
			lock (_dataAccessLock)
			{
				_allDetectorStartScans = null;
				_allMetricStartRecords = null;
				_chroTimes = null;
				_chroIntensities = null;
				_chroScans = null;
				_chromData = null;
				_startScan = UndefinedScanNumber;
				_chroSettings.Clear();
				_spectrumItems.Clear();
				_detectedDevices.Clear();
			}
		}

		public void Dispose()
        {
            if (!_isDisposed)
            {
                _isDisposed = true;
                CloseAcquisitionFile();
            }
        }

        /// <summary>
        /// Adds one trace for each channel of the next detector of this type, up to the number of
        /// trace types given for that device. Channel names come from the instrument labels when
        /// present. Otherwise a letter is used that continues across detectors of the same type.
        /// For example, a second UV detector after one with 2 channels starts at 'C'. Both counters
        /// are passed by ref so the caller's running totals advance.
        /// </summary>
        private static void AddTraceForMultiChannelDetector(IRawDataPlus rawFile, List<RealTimePlotChromatogramSettingsModel> chroSettings,
            ref int occurrencesOfThisDetector, ref int tracesCreatedForThisDetectorType,
            ChromTraceType[] tracesOfThisDetector, Device deviceType, string traceTypeName)
        {
            int numberOfChannels = 1;
            rawFile.SelectInstrument(deviceType, occurrencesOfThisDetector + 1);
            string[] channelLabels = rawFile.GetInstrumentData().ChannelLabels;

            RunHeader runHeader = rawFile.RunHeader;
            if (runHeader != null && runHeader.LastSpectrum >= 1)
            {
                // The channel count is taken from scan 1. With no scans yet, a single channel is
                // assumed.
                numberOfChannels = rawFile.GetScanStatsForScanNumber(1).NumberOfChannels;
            }

            for (int i = 0; i < numberOfChannels; i++)
            {
                if (i < tracesOfThisDetector.Length)
                {
                    var channel = channelLabels != null && i < channelLabels.Length ? channelLabels[i] : ((char)('A' + tracesCreatedForThisDetectorType)).ToString();
                    string name = $"{traceTypeName} {channel}";
                    var trace = new ChromatogramTraceSettings { Trace = (TraceType)tracesOfThisDetector[i] };
                    chroSettings.Add(new RealTimePlotChromatogramSettingsModel { ComponentName = name, TraceSettings = trace, TraceDevice = deviceType, TraceDetectorNumber = occurrencesOfThisDetector + 1 });
                }

                tracesCreatedForThisDetectorType++;
            }

            occurrencesOfThisDetector++;
        }

        private static void AddUserDefinedTraces(RealTimeDisplaySettingsModel realTimeDisplaySettings, ICollection<ChromatogramDefinition> definitions)
        {
            foreach (var definition in realTimeDisplaySettings.TraceData.ChromatogramDefinitions)
            {
                if (definition.DrawChromatogram)
                {
                    definitions.Add(definition);
                }
            }
        }

        private static bool IsValidRawFile(IRawDataPlus rawFile) => rawFile != null && rawFile.IsOpen && !rawFile.IsError;

        /// <summary>
        /// All three arrays must be present and non-empty before any trace is built.
        /// </summary>
        private static bool CheckData(IList<double>[] chroTimes, IList<double>[] chroIntensities, IList<int>[] chroScans)
        {
            if (chroTimes == null || chroTimes.Length == 0)
            {
                return false;
            }
            if (chroIntensities == null || chroIntensities.Length == 0)
            {
                return false;
            }
            if (chroScans == null || chroScans.Length == 0)
            {
                return false;
            }
            return true;
        }

		private static SpectrumGraphItems CreateSpectrumItems(IRawDataPlus rawFile, int scanNumber, RealTimePlotChromatogramSettingsModel chroSetting, ILogger logger)
        {
            var outItems = new SpectrumGraphItems();
            try
            {
                if (IsValidRawFile(rawFile))
                {
	                Device devType = rawFile.SelectedInstrument.DeviceType;
                    if (devType == Device.MS)
                    {
                        var filter = chroSetting?.TraceSettings.Filter;
                        outItems.ScanToPlot = GetScan(rawFile, false, scanNumber);
	                    if (string.IsNullOrWhiteSpace(filter))
	                    {
		                    outItems.FilterForHeading = rawFile.GetScanType(scanNumber);
		                    outItems.FilterStyle = FilterMode.ScanType;
	                    }
	                    else
	                    {
		                    outItems.FilterForHeading = filter;
		                    outItems.FilterStyle = FilterMode.Filter;
	                    }

	                    outItems.ScanEvent = rawFile.GetScanEventForScanNumber(scanNumber);
                    }
                    else if (devType == Device.Pda)
                    {
	                    var scanStats = new ScanStatistics();
	                    SegmentedScan segmentedScan = rawFile.GetSegmentedScanFromScanNumber(scanNumber, scanStats);
                        outItems.ScanToPlot = WpfSpectrumSupport.SegmentedScanToGraphicsScan(segmentedScan, scanStats, null, false);
                        outItems.FilterForHeading = string.Empty;
                        outItems.FilterStyle = FilterMode.None;
                    }
                    outItems.PathForHeading = Path.GetFileNameWithoutExtension(rawFile.FileName);
                    outItems.RtForHeading = rawFile.RetentionTimeFromScanNumber(scanNumber);
                    outItems.Device = devType;
                }
            }
            catch (Exception exception)
            {
                if (logger != null)
                {
                    logger.LogError(exception);
                }
            }

            return outItems;
        }

        private static GraphicsScan GetScan(IRawData rawFileItem, bool plotLabelDataOnly, int newScanNumber)
        {
            if (rawFileItem == null)
            {
                return new GraphicsScan(1);
            }

            CentroidStream centroidStream = rawFileItem.GetCentroidStream(newScanNumber, true);
            ScanStatistics stats = new ScanStatistics();
            SegmentedScan segmentedScan = rawFileItem.GetSegmentedScanFromScanNumber(newScanNumber, stats);

            if (segmentedScan == null)
            {
                return new GraphicsScan(1);
            }

            return WpfSpectrumSupport.SegmentedScanToGraphicsScan(segmentedScan, stats, centroidStream, plotLabelDataOnly);
        }

        private static void FillChromatogramList(ChromatogramDefinition[] chroDefinitions, List<RealTimePlotChromatogramSettingsModel> chroSettings)
        {
            foreach (var chroDefinition in chroDefinitions)
            {
                var chroSearchSettings = chroDefinition.ComponentChroSettings;

                ChromatogramTraceSettings[] chroSettingsArray = ChromatogramReader.CreateChromatogramSettingsList(chroSearchSettings);

                // A definition that yields no settings adds no trace. The first two settings
                // become the two operands. With a single setting the operator is forced to None.
                if (chroSettingsArray != null)
                {
	                var traceCount = chroSettingsArray.Length;
	                chroSettings.Add(new RealTimePlotChromatogramSettingsModel
	                {
		                SmoothSettings = chroDefinition.SmoothSettings,
		                TraceSettings = chroSettingsArray[0],
		                TraceSettings2 = traceCount > 1 ? chroSettingsArray[1] : null,
		                TraceOperator = traceCount == 1 ? TraceOperator.None : chroSearchSettings.TraceOperator,
		                ComponentName = chroDefinition.Title,
		                TraceDevice = chroSearchSettings.Instrument,
		                TraceDetectorNumber = chroDefinition.TraceDetectorNumber,
		                TraceMetricType = chroDefinition.MetricType
	                });
                }
            }
        }

        /// <summary>
        /// Sort failures are swallowed, and the component order is left as the method gave it.
        /// </summary>
        private static void SortMethodComponents(bool sortComponentsByRetentionTime, List<IQuanComponentAccess> methodComponents)
        {
            if (sortComponentsByRetentionTime && methodComponents.Count > 0)
            {
                try
                {
                    methodComponents.Sort(CompareTimes);
                }
                catch
                {
                    // Ignore any exceptions
                }
            }
        }

        /// <summary>
        /// Components with no location sort as retention time 0. A null component compares equal to
        /// anything.
        /// </summary>
        private static int CompareTimes(IQuanComponentAccess a, IQuanComponentAccess b)
        {
            if (ReferenceEquals(a, b))
            {
                return 0;
            }

            if (a != null && b != null)
            {
                var operand1 = a.Location?.UserEnteredRT ?? 0;
                var operand2 = b.Location?.UserEnteredRT ?? 0;

                // warning: for comparing double always use the following for now. Tune it if necessary
                if (Math.Abs(operand1 - operand2) < double.Epsilon)
                {
                    return 0;
                }

                return (operand1 > operand2) ? 1 : -1;
            }

            return 0;
        }

        private static void AddTracesForComponents(RealTimeDisplaySettingsModel realTimeDisplaySettings, List<ChromatogramDefinition> definitions, List<IQuanComponentAccess> methodComponents)
        {
            var traceCount = 0;
            foreach (var component in methodComponents)
            {
                // At most MaximumNumberOfComponentTracesToAdd components get a trace. The rest are
                // dropped in sorted order.
                if (traceCount >= realTimeDisplaySettings.PlotOptionsData.MaximumNumberOfComponentTracesToAdd)
                {
                    return;
                }

                PeakChromatogramSettings settings = new PeakChromatogramSettings(component.AllChromatogramSettings);
                var definition = new ChromatogramDefinition { ComponentChroSettings = settings, Title = component.Name, DrawChromatogram = true };

                SmoothingSettings smoothingSettings = new SmoothingSettings(component.SmoothingSettings);
                definition.SmoothSettings = smoothingSettings;

                definitions.Add(definition);
                traceCount++;
            }
        }

        private static TraceWithThreeArrays FormatTraceData(IList<double>[] chroTimes, IList<double>[] chroIntensities, IList<int>[] chroScans, int trace)
        {
			return new TraceWithThreeArrays(chroIntensities[trace].ToArray(),
                chroTimes[trace].ToArray(), chroScans[trace].ToArray());
        }

        private static string BuildTraceTitle(RealTimePlotChromatogramSettingsModel traceSettings)
        {
            switch (traceSettings.TraceDevice)
            {
                case Device.MS:
                case Device.Pda:
                    return BuildMsOrPdaTraceTitle(traceSettings);

                case Device.UV:
                case Device.Analog:
                case Device.MSAnalog:
                    return BuildUvTypeDevicesTraceTitle(traceSettings);

                case Device.Other:
                    return BuildOtherTraceTitle(traceSettings);
            }

            // Device types with no title builder fall back to the filter, or to blank padding when
            // there is no filter.
            return traceSettings.TraceSettings.Filter ?? "        ";
        }

        private static string BuildUvTypeDevicesTraceTitle(RealTimePlotChromatogramSettingsModel traceSettings)
        {
            StringBuilder sb = new StringBuilder();

            var traceDevice = traceSettings.TraceDevice;
            var traceDetectorNumber = traceSettings.TraceDetectorNumber;
            var settings1 = traceSettings.TraceSettings;
            var settings2 = traceSettings.TraceSettings2;

            if (settings1 != null)
            {
                sb.Append(settings1.Trace.ToDisplayString() + " ");
            }

            if (traceSettings.TraceOperator != TraceOperator.None)
            {
                sb.Append(traceSettings.TraceOperator.ToDisplayString() + " ");

                if (settings2 != null)
                {
                    sb.Append(settings2.Trace.ToDisplayString() + " ");
                }
            }

            sb.Append(traceDevice.ToDisplayName(traceDetectorNumber) ?? "");

            return sb.ToString();
        }

        private static string BuildMsOrPdaTraceTitle(RealTimePlotChromatogramSettingsModel traceSettings)
        {
            StringBuilder sb = new StringBuilder();

            var traceDevice = traceSettings.TraceDevice;
            var traceDetectorNumber = traceSettings.TraceDetectorNumber;
            var settings1 = traceSettings.TraceSettings;
            var settings2 = traceSettings.TraceSettings2;

            var massPrefix = (traceDevice == Device.MS ? "m/z" : "nm") + "=";

            var t1 = settings1.Trace;

            switch (t1)
            {
                case TraceType.MassRange:
                case TraceType.WavelengthRange:
                    break;
                default:
                    sb.Append(t1.ToDisplayString() + " ");
                    break;
            }

            // Fragment and ChannelD titles show one value. Range traces show a single value when
            // low and high are equal, and low-high otherwise, with 2 decimals. For example,
            // 500-500 gives "m/z= 500.00 " and 500-510 gives "m/z= 500.00-510.00 ".
            if (t1 == TraceType.Fragment || t1 == TraceType.ChannelD)
            {
                sb.Append($"{massPrefix} {settings1.FragmentMass:F2} ");
            }
            else if (settings1?.MassRangeCount > 0 && t1 != TraceType.TIC && t1 != TraceType.ChannelD && t1 != TraceType.TotalAbsorbance)
            {
                var traceMassLow = settings1.MassRanges[0].Low;
                var traceMassHigh = settings1.MassRanges[0].High;
                sb.Append(Math.Abs(traceMassLow - traceMassHigh) < double.Epsilon
                    ? $"{massPrefix} {traceMassLow:F2} "
                    : $"{massPrefix} {traceMassLow:F2}-{traceMassHigh:F2} ");
            }

            sb.Append(traceSettings.TraceSettings.Filter + " ");

            if (traceSettings.TraceOperator != TraceOperator.None && settings2 != null)
            {
                sb.Append(traceSettings.TraceOperator.ToDisplayString() + " ");

                if (settings2.MassRangeCount > 0 && settings2.Trace != TraceType.TIC && settings2.Trace != TraceType.TotalAbsorbance)
                {
                    var traceMassLow = settings2.MassRanges[0].Low;
                    var traceMassHigh = settings2.MassRanges[0].High;
                    sb.Append(Math.Abs(traceMassLow - traceMassHigh) < double.Epsilon
                        ? $"{massPrefix} {traceMassLow:F2} "
                        : $"{massPrefix} {traceMassLow:F2}-{traceMassHigh:F2} ");
                }
                else if (settings2.Trace == TraceType.BasePeak)
                {
                    sb.Append(settings2.Trace.ToDisplayString() + " ");
                }
            }

            sb.Append(traceDevice.ToDisplayName(traceDetectorNumber) ?? "");

            return sb.ToString();
        }

        private static string BuildOtherTraceTitle(RealTimePlotChromatogramSettingsModel traceSettings)
        {
            StringBuilder sb = new StringBuilder();

            var traceDevice = traceSettings.TraceDevice;
            var traceDetectorNumber = traceSettings.TraceDetectorNumber;
            var settings1 = traceSettings.TraceSettings;
            var metricType = traceSettings.TraceMetricType;

            ChromTraceType t1 = (ChromTraceType)settings1.Trace;
            if (t1.IsUserMetricMode())
            {
                sb.Append(metricType);
            }

            sb.Append(traceSettings.TraceSettings.Filter + " ");
            sb.Append(traceDevice.ToDisplayName(traceDetectorNumber, t1.IsUserMetricMode()) ?? "");

            return sb.ToString();
        }

        private int FillChroDataWithOutTraceOperator(MyChromatogram allData, int lastStartIndex, IChromatogramData chromData, int i, string label)
        {
            allData.IntensitiesArray[lastStartIndex] = chromData.IntensitiesArray[i];
            allData.PositionsArray[lastStartIndex] = chromData.PositionsArray[i];
            allData.ScanNumbersArray[lastStartIndex] = chromData.ScanNumbersArray[i];
            allData.DataUnits[lastStartIndex] = label;

            return ++lastStartIndex;
        }

        /// <summary>
        /// Combines the chromatogram at i with the one at i+1 using the trace's operator, and
        /// writes a single output trace. i is advanced past the second operand here, so callers
        /// must not step over it again. Positions and scan numbers come from the first operand
        /// only.
        /// </summary>
        private static int FillChroDataApplyTraceOperator(List<RealTimePlotChromatogramSettingsModel> settings, MyChromatogram allData,
			int lastStartIndex, IChromatogramData chromData, Tuple<int, int> lookUp, string label, ref int i)
        {
            allData.PositionsArray[lastStartIndex] = chromData.PositionsArray[i];
            allData.ScanNumbersArray[lastStartIndex] = chromData.ScanNumbersArray[i];
            allData.IntensitiesArray[lastStartIndex] = chromData.IntensitiesArray[i];

            // Iteration on i should always be handled like this
            ++i;
            var intensityArray = chromData.IntensitiesArray[i];

            ChromatogramReader.ApplyTraceOperator(allData.IntensitiesArray[lastStartIndex],
                intensityArray, settings[lookUp.Item2].TraceOperator);
            allData.DataUnits[lastStartIndex] = label;

            return ++lastStartIndex;
        }

        /// <summary>
        /// An empty read, such as when no new scans arrived, is replaced by the expected number of
        /// empty chromatograms. Later code indexes them per trace without checks. Returns the
        /// chromatogram count to loop over.
        /// </summary>
        private static int FixEmptyChroData(int expectedChromatograms, ref IChromatogramData chromData)
        {
	        int chrLength = chromData.Length;
	        if (chrLength == 0)
            {
	            chrLength = expectedChromatograms;
                chromData = new MyChromatogram(chrLength);

                for (var i = 0; i < chrLength; i++)
                {
                    chromData.IntensitiesArray[i] = new double[0];
                    chromData.PositionsArray[i] = new double[0];
                    chromData.ScanNumbersArray[i] = new int[0];
                }
            }

            return chrLength;
        }

        private void ClearAllData()
		{
			ClearDisplay();
			_lastMsScanNumber = UndefinedScanNumber;
            _pdaLastScan = new int[] { };
            _endScan = UndefinedScanNumber;
        }

        /// <summary>
        /// Get the next MS or PDA spectrum, using the last spectrum we made in that device
        /// </summary>
        /// <returns></returns>
        private Tuple<bool, double> SpectrumAtOffsetFromChromatogram(int selectedTraceId, int offset)
        {
            string context = string.Empty;
            try
            {
                if (_chroSettings != null && selectedTraceId >= 0 &&
                    _chroSettings.Count > selectedTraceId && _chroSettings[selectedTraceId] != null)
                {
                    RealTimePlotChromatogramSettingsModel traceSettings = _chroSettings[selectedTraceId];
                    Device traceDevice = traceSettings.TraceDevice;
                    if (traceDevice == Device.MS || traceDevice == Device.Pda)
                    {
                        context = "SpectrumAtOffsetFromChromatogram: either MS or PDA";
                        var traceDetectorNumber = traceSettings.TraceDetectorNumber;

                        _rawDataPlus.SelectInstrument(traceDevice, traceDetectorNumber);
                        var filter = traceSettings.TraceSettings.Filter;
                        if (traceDevice == Device.MS && !string.IsNullOrWhiteSpace(filter))
                        {
                            context = "SpectrumAtOffsetFromChromatogram: MS with filter";
                            IScanFilter scanFilter = _rawDataPlus.GetFilterFromString(filter);
                            if (scanFilter == null)
                            {
                                return new Tuple<bool, double>(false, 0);
                            }

                            IFilteredScanIterator scanIterator = _rawDataPlus.GetFilteredScanIterator(scanFilter);
                            // The iterator starts at the last shown MS scan. Only the sign of
                            // offset matters here: one step forward or back within the filter.
                            scanIterator.SpectrumPosition = _lastMsScanNumber;

                            var newScanNumber = offset > 0 ? scanIterator.NextScan : scanIterator.PreviousScan;
                            if (!IsValidScanNumber(newScanNumber))
                            {
                                return new Tuple<bool, double>(false, 0);
                            }

                            _lastMsScanNumber = newScanNumber;
                            RemoveDetectedSpectrumDevices(traceDevice);
                            SpectrumGraphItems item = RealtimeDataProvider.CreateSpectrumItems(_rawDataPlus, _lastMsScanNumber, traceSettings, _logger);
                            _spectrumItems.Add(item);

                            DeviceCount = _spectrumItems.Count;
                            _detectedDevices.Add(traceDevice);

                            return new Tuple<bool, double>(true, item.RtForHeading);
                        }
                        else
                        {
	                        if (traceDevice == Device.MS)
	                        {
		                        context = "SpectrumAtOffsetFromChromatogram: MS without filter";
		                        var newScanNumber = _lastMsScanNumber + offset;
		                        if (!IsValidScanNumber(newScanNumber))
		                        {
			                        return new Tuple<bool, double>(false, 0);
		                        }

		                        _lastMsScanNumber = newScanNumber;
		                        RemoveDetectedSpectrumDevices(traceDevice);
		                        SpectrumGraphItems item = RealtimeDataProvider.CreateSpectrumItems(_rawDataPlus, _lastMsScanNumber, null, _logger);
		                        _spectrumItems.Add(item);

		                        DeviceCount = _spectrumItems.Count;
		                        _detectedDevices.Add(traceDevice);

		                        return new Tuple<bool, double>(true, item.RtForHeading);
	                        }

							context = "SpectrumAtOffsetFromChromatogram: PDA";
							var newScanNumber2 = LastPdaScanNumber(traceDetectorNumber) + offset;
							if (IsValidScanNumber(newScanNumber2))
							{
								SetLastPdaScanNumber(traceDetectorNumber, newScanNumber2);
								RemoveDetectedSpectrumDevices(traceDevice);
								SpectrumGraphItems item = RealtimeDataProvider.CreateSpectrumItems(_rawDataPlus, LastPdaScanNumber(traceDetectorNumber), null, _logger);
								_spectrumItems.Add(item);

								DeviceCount = _spectrumItems.Count;
								_detectedDevices.Add(traceDevice);

								return new Tuple<bool, double>(true, item.RtForHeading);
							}
						}
                    }
                }
            }
            catch (Exception exception)
            {
                _logger?.LogError($"{context}, {selectedTraceId}, {offset}{Environment.NewLine}" +
                    $"{exception.ToMessageAndCompleteStacktrace()}");
            }

            return new Tuple<bool, double>(false, 0);
        }

        /// <summary>
        /// Checks against the run header of the instrument that is currently selected. Callers must
        /// select the detector before calling it.
        /// </summary>
        private bool IsValidScanNumber(int scanNum)
        {
            var runHeader = _rawDataPlus.RunHeaderEx;
            var first = runHeader.FirstSpectrum;
            var last = runHeader.LastSpectrum;
            return scanNum > 0 && scanNum >= first && scanNum <= last;
        }

        /// <summary>
        /// The expected run time is the longest run time declared by any MS, A/D, analog, PDA or UV
        /// detector. When none declares one, or an error occurs, 1 minute is used and the run time
        /// is treated as unknown, so ReadChromatogramData keeps extending it.
        /// </summary>
        private double FindLongestRunTime()
        {
            double expectedRunTime = 0.0;
            _runTimeUnknown = true;

            try
            {
                if (IsOpen && !IsError)
                {
                    var count = _rawDataPlus.InstrumentCount;

                    int msCount = 1;
                    int a2DCardCount = 1;
                    int analogCount = 1;
                    int pdaCount = 1;
                    int uvCount = 1;

                    for (int i = 0; i < count; i++)
                    {
                        Device device = _rawDataPlus.GetInstrumentType(i);
                        var include = true;
                        switch (device)
                        {
                            case Device.MS:
                                // Detector numbers count up per device type in the order the
                                // devices appear, starting at 1.
                                _rawDataPlus.SelectInstrument(device, msCount++);
                                break;
                            case Device.Analog:
                                _rawDataPlus.SelectInstrument(device, a2DCardCount++);
                                break;
                            case Device.MSAnalog:
                                _rawDataPlus.SelectInstrument(device, analogCount++);
                                break;
                            case Device.Pda:
                                _rawDataPlus.SelectInstrument(device, pdaCount++);
                                break;
                            case Device.UV:
                                _rawDataPlus.SelectInstrument(device, uvCount++);
                                break;
                            default:
                                include = false;
                                break;
                        }
                        if (include)
                        {
                            expectedRunTime = Math.Max(_rawDataPlus.RunHeader.ExpectedRuntime, expectedRunTime);
                        }
                    }

                    // If expectedRunTime is zero, read what can be read from file,
                    // Else figure out the excepted run time
                    if (expectedRunTime <= 0.0)
                    {
	                    _runTimeUnknown = true;
	                    expectedRunTime = 1;
                    }
                    else
                    {
	                    _runTimeUnknown = false;
                    }
                }
            }
            catch
            {
                _runTimeUnknown = true;
                expectedRunTime = 1;
            }

            return expectedRunTime;
        }

        /// <summary>
        /// Appends this poll's points to each trace's running list. The array of lists is rebuilt,
        /// but existing lists are extended in place by MergeLists.
        /// </summary>
        private void AddTimes(double[][] chroTimes)
        {
	        if (_chroTimes == null)
	        {
		        _chroTimes = new List<double>[chroTimes.Length];
	        }
			var newChroTimes = new List<double>[chroTimes.Length];
	        for (int i = 0; i < chroTimes.Length; i++)
	        {
		        newChroTimes[i] = MergeLists(_chroTimes[i], chroTimes[i]);
	        }
	        _chroTimes = newChroTimes;
        }

		/// <summary>
		/// chro:级联多次生成的List
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="originalData"></param>
		/// <param name="newData"></param>
		/// <returns></returns>
		private List<T> MergeLists<T>(List<T> originalData, T[] newData)
		{
			if (originalData == null)
			{
				if (newData == null)
				{
					return new List<T>();
				}
				return newData.ToList();
			}

			if (newData == null)
			{
				return originalData;
			}

			originalData.AddRange(newData);
			return originalData;
		}

		private void AddIntensities(double[][] chroIntensities)
        {
			if (_chroIntensities == null)
			{
				_chroIntensities = new List<double>[chroIntensities.Length];
			}
			var newChroIntensities = new List<double>[chroIntensities.Length];
			for (int i = 0; i < chroIntensities.Length; i++)
			{
				newChroIntensities[i] = MergeLists(_chroIntensities[i], chroIntensities[i]);
			}
			_chroIntensities = newChroIntensities;
		}

		private void AddScans(int[][] chroScans)
        {
			if (_chroScans == null)
			{
				_chroScans = new List<int>[chroScans.Length];
			}
			var newChroScans = new List<int>[chroScans.Length];
			for (int i = 0; i < chroScans.Length; i++)
			{
				newChroScans[i] = MergeLists(_chroScans[i], chroScans[i]);
			}
			_chroScans = newChroScans;
		}

        /// <summary>
        /// The arrays are copied shallowly. Smoothing replaces an array slot with a new list, so
        /// the stored raw data is not smoothed again on every draw. The lists themselves are shared
        /// with the stored data.
        /// </summary>
        private ChroDisplayModel AddChroTraces(int numChros)
        {
	        IList<double>[] chroTimes = _chroTimes?.Clone() as IList<double>[];
	        IList<int>[] chroScans = _chroScans?.Clone() as IList<int>[];
	        IList<double>[] chroIntensities = _chroIntensities?.Clone() as IList<double>[];

			List<RealTimePlotChromatogramSettingsModel> chroSettings = _chroSettings;
			if (!CheckData(chroTimes, chroIntensities, chroScans))
            {
                return null;
            }

            Trace[] traces = new Trace[numChros];

            NormalMode[] modes = new NormalMode[numChros];
            for (int i = 0; i < numChros; i++)
            {
                var singleChromSetting = chroSettings[i];
                // MS traces are normalized relative to their own maximum. Other detectors keep a
                // fixed scale.
                modes[i] = (singleChromSetting.TraceDevice == Device.MS ? NormalMode.Relative : NormalMode.Fixed);
                var componentName = singleChromSetting.ComponentName;

                this.SmoothDataForTrace(singleChromSetting, i, chroIntensities); // this smooths the data if necessary

                TraceWithThreeArrays oneTrace = RealtimeDataProvider.FormatTraceData(chroTimes, chroIntensities, chroScans, i);

                var title = RealtimeDataProvider.BuildTraceTitle(singleChromSetting);

                traces[i] = new Trace
                {
                    TraceArray = oneTrace,
                    TraceNumber = i,
                    Title = title,
                    TopTitle = componentName,
                    Device = singleChromSetting.TraceDevice,
                    DataUnits = _dataUnits[i]
                };
            }

            return new ChroDisplayModel
            {
                RawFileName = RecentDisplayingRawFileName,
                RecentRetentionTime = RecentRetentionTime,
                DisplayTimeRange = new DoubleRange(0, ExpectedRunTime),
                NumberOfChromatograms = numChros,
                Traces = traces,
                Modes = modes
            };
        }

        /// <summary>
        /// The smoothed copy replaces only the slot in the given array. The original list is not
        /// modified.
        /// </summary>
        private void SmoothDataForTrace(RealTimePlotChromatogramSettingsModel traceSettings, int trace, IList<double>[] chroIntensities)
        {
            SmoothingSettings smoothSettings = traceSettings.SmoothSettings;
            if (smoothSettings != null)
            {
                var origData = chroIntensities[trace].ToArray();
                double[] smoothData = Smoother.Smooth(smoothSettings, origData);
                chroIntensities[trace] = new List<double>(smoothData);
            }
        }

        /// <summary>
        /// Only MS and PDA items are copied, packed at the front. Slots left for items of other
        /// devices stay null at the end of the array.
        /// </summary>
        private SpectrumDisplayModel[] AddSpectrum(List<SpectrumGraphItems> items)
        {
            if (items != null && items.Count > 0)
            {
                var outItems = new SpectrumDisplayModel[items.Count];
                int numMsOrPdaSpectrums = 0;
                foreach (SpectrumGraphItems item in items)
                {
                    switch (item.Device)
                    {
                        case Device.MS:
                            outItems[numMsOrPdaSpectrums++] = item.ToSpectrumDisplayModel();
                            break;

                        case Device.Pda:
                            outItems[numMsOrPdaSpectrums++] = item.ToSpectrumDisplayModel();
                            break;
                    }
                }

                return outItems;
            }

            return new SpectrumDisplayModel[0];
        }

        private bool GetCommonDetector(List<RealTimePlotChromatogramSettingsModel> settings, ref Device commonDetector, ref int commonDetectorNumber, ref bool spectrumUpdated, IRawDataPlus rawFile)
        {
            var sameDetector = false;
            var first = false;
            foreach (RealTimePlotChromatogramSettingsModel setting in settings)
            {
                if (first)
                {
                    if (setting.TraceDevice != commonDetector || setting.TraceDetectorNumber != commonDetectorNumber)
                    {
                        sameDetector = false; // not same detector
                    }
                }
                else
                {
                    first = true; // first time through
                    sameDetector = true; // are all the same as the first device so far?
                    commonDetector = setting.TraceDevice;
                    commonDetectorNumber = setting.TraceDetectorNumber;
                }

                // We used to update the spectrum only if the time changed
                // But since the data would be updated before we got here, that tended not to happen
                if (setting.TraceDevice == Device.MS || setting.TraceDevice == Device.Pda)
                {
                    spectrumUpdated = ReadSpectrumData(rawFile, setting.TraceDevice, setting.TraceDetectorNumber);
                }
            }

            // The common path is used only when every trace is on the same device type and number
            // and none of them is a metric trace. spectrumUpdated ends up holding the result for
            // the last MS or PDA trace only.
            return sameDetector && settings.All(x => string.IsNullOrEmpty(x.TraceMetricType));
        }

        private void PopulateChromatogramData(MyChromatogram chromatogramData, List<RealTimePlotChromatogramSettingsModel> settings)
        {
            if (chromatogramData != null && settings.Count > 0)
            {
                double[][] positions = chromatogramData.PositionsArray;
                double[][] intensities = chromatogramData.IntensitiesArray;
                int[][] scans = chromatogramData.ScanNumbersArray;
	            if (CheckData(positions, intensities, scans))
                {
                    AddTimes(positions);
                    AddIntensities(intensities);
                    AddScans(scans);
                    _dataUnits = chromatogramData.DataUnits;
                }
            }
        }

        /// <summary>
        /// The caller has selected the common detector and captured the scan window, startScan to
        /// endScan, that the chromatogram read uses.
        /// </summary>
        private void ReadChromatogramsFromCommonDetector(List<RealTimePlotChromatogramSettingsModel> settings, IRawDataPlus rawFile, int startScan, int endScan)
        {
			_commonDetectorTraceOperationsLookUp.Clear();
			_commonDetectorChroSettings.Clear();
			var useTraceOperator = false;
			var yAxisLabel = rawFile.GetInstrumentData().AxisLabelY;

			var startingChroIndex = 0;
			foreach (RealTimePlotChromatogramSettingsModel setting in settings)
            {
	            useTraceOperator = FillSettingsBeforeReadingChromatogram(setting.TraceOperator,
		            _commonDetectorTraceOperationsLookUp, _commonDetectorChroSettings, setting, startingChroIndex, useTraceOperator);
				startingChroIndex++;
            }

			IChromatogramSettings[] chroSettings = _commonDetectorChroSettings.ToArray();

			// Without trace operators, each setting maps one to one to a returned chromatogram.
			// The data is then wrapped directly, with every trace labelled with the detector's Y
			// axis label.
			if (!useTraceOperator)
			{
			    // You can do this only if there are no Trace Operators (+ or -) defined in the trace settings.
			    IChromatogramData chromData = rawFile.GetChromatogramData(chroSettings, startScan, endScan);
			    var chroLength = FixEmptyChroData(chroSettings.Length, ref chromData);
			    var yAxisLabels = new string[chroLength];
			    for (var j = 0; j < chroLength; j++)
			    {
				    yAxisLabels[j] = yAxisLabel;
			    }
			    _chromData = new MyChromatogram(chromData, yAxisLabels);
                return;
            }

			if (startScan <= 0)
            {
	            _logger?.LogInformation($"ReadChromatogramsFromCommonDetector - B: start scan: {startScan}, end scan: {endScan}");
            }

            var numChros = settings.Count;

            // With operators, the settings array holds two entries for each operator trace, so the
            // read returns more chromatograms than there are traces. The loop folds each pair into
            // one output trace. For example, traces [A, B+C] become settings [A, B, C] and output
            // [A, B+C].
            IChromatogramData tracesChroData = rawFile.GetChromatogramData(chroSettings, startScan, endScan);
            MyChromatogram chroDataToAddTo = new MyChromatogram(numChros);
            var chroLen = FixEmptyChroData(chroSettings.Length, ref tracesChroData);
			startingChroIndex = 0;
            for (var i = 0; i < chroLen; ++i)
            {
	            // Entries tagged 2 are never visited here, because the pair handler already
	            // advanced i past them.
	            Tuple<int, int> lookUp = _commonDetectorTraceOperationsLookUp[i];
                if (lookUp == null)
                {
	                startingChroIndex = FillChroDataWithOutTraceOperator(chroDataToAddTo, startingChroIndex, tracesChroData, i, yAxisLabel);
                }
                else if (lookUp.Item1 == 1)
                {
	                startingChroIndex = FillChroDataApplyTraceOperator(settings, chroDataToAddTo, startingChroIndex, tracesChroData,
		                lookUp, yAxisLabel, ref i);
                }
            }

            _chromData = chroDataToAddTo;
        }

		/// <summary>
		/// Builds the flat settings list and a parallel lookup used to rebuild traces afterwards. A
		/// trace without an operator adds null and one setting. A trace with an operator adds (1,
		/// index) for its first operand and (2, index) for its second. Returns true once any
		/// operator was seen, and keeps true if it was already true.
		/// </summary>
		private bool FillSettingsBeforeReadingChromatogram(TraceOperator op, List<Tuple<int, int>> traceOperationsLookUp,
			List<IChromatogramSettings> chroSettings, RealTimePlotChromatogramSettingsModel setting, int index, bool useTraceOperator)
        {
            if (op == TraceOperator.None)
            {
                traceOperationsLookUp.Add(null);
                chroSettings.Add(setting.TraceSettings);
            }
            else
            {
                useTraceOperator = true;
                traceOperationsLookUp.Add(Tuple.Create(1, index));
                chroSettings.Add(setting.TraceSettings);
                traceOperationsLookUp.Add(Tuple.Create(2, index));
                chroSettings.Add(setting.TraceSettings2);
            }
            return useTraceOperator;
        }

        /// <summary>
        /// Reads each detector separately, starting at the scan after the last one read for that
        /// detector. Consecutive traces on the same device and number are grouped into one read:
        /// their settings build up until the last trace of the run. Metric traces are read record
        /// by record from the metrics provider instead of by scan.
        /// </summary>
        private void ReadChromatogramsFromMultipleDetectors(IRawDataPlus rawFile, List<RealTimePlotChromatogramSettingsModel> settings)
        {
	        int numberOfChros = settings.Count;
	        int lastTraceIndex = numberOfChros - 1;

            System.Diagnostics.Trace.WriteLine("ReadChroFromMulti begin");
            int lastStartIndex;
            MyChromatogram chroDataToAddTo;
            int startingIndex;
            int traceIndex;
            // The per-trace start positions survive between polls and are reset only when the
            // number of traces changes. -1 means the first spectrum or record has not been reached
            // yet.
            if (_allDetectorStartScans == null || _allDetectorStartScans.Length != numberOfChros)
            {
                _allDetectorStartScans = new int[numberOfChros];
                for (var j = 0; j < _allDetectorStartScans.Length; j++)
                {
                    _allDetectorStartScans[j] = UndefinedScanNumber;
                }
            }

            if (_allMetricStartRecords == null || _allMetricStartRecords.Length != numberOfChros)
            {
                _allMetricStartRecords = new int[numberOfChros];
                for (var j = 0; j < _allMetricStartRecords.Length; j++)
                {
                    _allMetricStartRecords[j] = UndefinedRecordNumber;
                }
            }

            traceIndex = 0;
            chroDataToAddTo = new MyChromatogram(numberOfChros);
			_multiDetectorTraceOperationsLookUp.Clear();
            _multiDetectorChroSettings.Clear();

            startingIndex = 0;
            lastStartIndex = 0;

            foreach (RealTimePlotChromatogramSettingsModel setting in settings)
            {
                Device deviceType = setting.TraceDevice;
                int detectorNumber = setting.TraceDetectorNumber;

                System.Diagnostics.Trace.WriteLine("deviceType = (" + deviceType.ToString() + "," + detectorNumber.ToString() + ")");
                rawFile.SelectInstrument(deviceType, detectorNumber);

                InstrumentSelection selectedInstr = rawFile.SelectedInstrument;

                System.Diagnostics.Trace.WriteLine("selectedInstr = (" + selectedInstr.DeviceType.ToString() + "," + selectedInstr.InstrumentIndex.ToString() + ")");
                if (selectedInstr.DeviceType == deviceType && selectedInstr.InstrumentIndex == detectorNumber)
                {
                    InstrumentData instrumentData = rawFile.GetInstrumentData();

                    FillSettingsBeforeReadingChromatogram(setting.TraceOperator, _multiDetectorTraceOperationsLookUp,
                        _multiDetectorChroSettings, setting, traceIndex, false);

                    // The next trace uses the same detector, so reading is deferred. traceIndex
                    // still moves on, and the start position used by the combined read is the one
                    // stored at the last trace of the group.
                    if (deviceType != Device.Other && traceIndex < lastTraceIndex && settings[traceIndex + 1].TraceDevice == deviceType && settings[traceIndex + 1].TraceDetectorNumber == detectorNumber)
                    {
                        traceIndex++;
                        continue;
                    }

                    if (_allDetectorStartScans[traceIndex] == UndefinedScanNumber)
                    {
                        _allDetectorStartScans[traceIndex] = rawFile.RunHeader.FirstSpectrum;
                    }

                    if (selectedInstr.DeviceType == Device.Other && _allMetricStartRecords[traceIndex] == UndefinedRecordNumber)
                    {
                        _allMetricStartRecords[traceIndex] = FirstRecordNumber;
                    }

                    // A start past the last scan reads nothing.
                    var lastScan = rawFile.RunHeader.LastSpectrum;

                    IChromatogramData tracesChroData;
                    var yAxisLabel = instrumentData.AxisLabelY;
                    int chromatogramCount;
                    if (deviceType == Device.Other)
                    {
                        // For this type, do a special read
                        var startRecord = _allMetricStartRecords[traceIndex];
                        System.Diagnostics.Trace.WriteLine(" BeforeStatusLog, nextStartRecord=" + startRecord.ToString());
                        var readData = ReadStatusLogFromOtherDetector(setting, _rawDataPlus, deviceType, detectorNumber, startRecord);
                        yAxisLabel = readData.Item1.DataUnits[0];
                        // The metrics provider returns the next record to read, which is stored so
                        // the next poll continues from there.
                        tracesChroData = readData.Item1;
						startRecord = readData.Item2;

                        _allMetricStartRecords[traceIndex] = startRecord;
                    }
                    else
                    {
                        tracesChroData = rawFile.GetChromatogramData(_multiDetectorChroSettings.ToArray(), _allDetectorStartScans[traceIndex], lastScan);

                        // increment this next one, so that we won't read from same scan number twice
                        _allDetectorStartScans[traceIndex] = lastScan + 1;
                    }

                    // A metric read always yields exactly one trace and is not padded.
                    chromatogramCount = 1;
                    if (deviceType != Device.Other)
                    {
                        chromatogramCount = FixEmptyChroData(_multiDetectorChroSettings.Count, ref tracesChroData);
                    }

                    for (var i = 0; i < chromatogramCount; ++i)
                    {
                        // startingIndex walks the lookup built for this poll. It moves two steps
                        // for an operator pair and one otherwise, so it stays in step with the
                        // flattened settings.
                        var lookUp = _multiDetectorTraceOperationsLookUp[startingIndex++];
                        System.Diagnostics.Trace.WriteLine("i=" + i.ToString() + " BeforeFillChroDataInLoop, lastStartIndex=" + lastStartIndex.ToString());
                        if (lookUp == null)
                        {
                            lastStartIndex = FillChroDataWithOutTraceOperator(chroDataToAddTo, lastStartIndex, tracesChroData, i, yAxisLabel);
                            System.Diagnostics.Trace.WriteLine("i=" + i.ToString() + " AfterFillChroDataWithoutTraceOp, lastStartIndex=" + lastStartIndex.ToString());
                        }
                        else if (lookUp.Item1 == 1)
                        {
							//i incresed by FillChroDataApplyTraceOperator()
                            lastStartIndex = FillChroDataApplyTraceOperator(settings, chroDataToAddTo, lastStartIndex, tracesChroData, lookUp, yAxisLabel, ref i);
                            System.Diagnostics.Trace.WriteLine("i=" + i.ToString() + " AfterFillChroDataApplyTraceOp, lastStartIndex=" + lastStartIndex.ToString());
                            startingIndex++;
                        }
                    }
                }
                else
                {
                    // When the detector cannot be selected, its output slot is skipped and left
                    // unfilled, so later traces keep their positions.
                    lastStartIndex++;
                }
                traceIndex++;
                // The settings are cleared only after the group is read. Settings from a deferred
                // trace carry over into the next iteration's read.
                _multiDetectorChroSettings.Clear();
            } // end of for each trace

            this._chromData = chroDataToAddTo;
        } // end of ReadChromatogramsFromMultipleDetectors method

		/// <summary>
		/// This is really the heart of the matter - often we can read all the data with a
		/// single read but at other times we have to read MS and PDA data points separately
		/// So, the nasty situation is when, for example, we have on MS device and three PDA
		/// devices - we have to do four reads (or maybe a single combined read for the
		/// three PDA periods, followed by a separate read for MS).
		/// </summary>
		/// <param name="rawFile"></param>
		/// <param name="dev"> Device.MS means TIC or BPC; Device.Pda means something like PDA Total</param>
		/// <param name="index"></param>
		/// <returns></returns>
		private bool ReadSpectrumData(IRawDataPlus rawFile, Device dev, int index)
        {
            var spectrumUpdated = false;

            rawFile.SelectInstrument(dev, index);

            RunHeader runHeader = rawFile.RunHeader;
            if (_startScan == UndefinedScanNumber)
            {
                _startScan = runHeader.FirstSpectrum;
            }

			// The file is still being written, so a detector can have a run header with no spectra
			// in it yet. Nothing is read until at least one spectrum exists.
			if (runHeader.LastSpectrum < 1)
            {
                return false;
            }

            _endScan = runHeader.LastSpectrum;

            double retTime = rawFile.RetentionTimeFromScanNumber(_endScan);
            // A retention time of -1 means the scan could not be resolved. The spectrum and
            // RecentRetentionTime are then left unchanged.
            if (Math.Abs(retTime - (-1.0)) < 1e-10)
            {
                return false;
            }

            RecentRetentionTime = retTime;

            if (dev == Device.MS)
            {
                // With auto update off, the scan the user chose is kept. The spectrum is rebuilt
                // only while that scan is still at or before the newest spectrum.
                if (_autoUpdateSpectrum || _endScan >= _lastMsScanNumber)
                {
                    if (_autoUpdateSpectrum)
                    {
                        _lastMsScanNumber = _endScan;
                    }

                    if (_lastMsScanNumber < 1)
                    {
                        return false;
                    }

                    RemoveDetectedSpectrumDevices(dev);

                    _spectrumItems.Add(RealtimeDataProvider.CreateSpectrumItems(rawFile, _lastMsScanNumber, null, _logger));

                    DeviceCount = _spectrumItems.Count;
                    _detectedDevices.Add(dev);
                    spectrumUpdated = true;
                }
            }

            if (dev == Device.Pda)
            {
                if (_autoUpdateSpectrum || _endScan >= LastPdaScanNumber(index))
                {
                    if (_autoUpdateSpectrum)
                    {
                        SetLastPdaScanNumber(index, _endScan);
                    }

                    if (LastPdaScanNumber(index) < 1)
                    {
                        return false;
                    }

                    RemoveDetectedSpectrumDevices(dev);

                    _spectrumItems.Add(RealtimeDataProvider.CreateSpectrumItems(rawFile, LastPdaScanNumber(index), null, _logger));

                    DeviceCount = _spectrumItems.Count;
                    _detectedDevices.Add(dev);

                    spectrumUpdated = true;
                }
            }

            return spectrumUpdated;
        }

        /// <summary>
        /// Detector numbers are 1-based and stored at index-1. The array grows on demand, and gaps
        /// are filled with -1. For example, setting detector 3 when the length is 1 resizes the
        /// array to 3, sets slot 1 to -1, then writes slot 2.
        /// </summary>
        private void SetLastPdaScanNumber(int index, int endScan)
        {
            if (index > _pdaLastScan.Length)
            {
                var oldLength = _pdaLastScan.Length;
                Array.Resize(ref _pdaLastScan, index);
                while (oldLength < index - 1)
                {
                    _pdaLastScan[oldLength++] = UndefinedScanNumber;
                }
            }
            _pdaLastScan[index - 1] = endScan;
        }

        /// <summary>
        /// A detector with no stored scan reports -1, so stepping by an offset from it gives a
        /// value that IsValidScanNumber rejects.
        /// </summary>
        private int LastPdaScanNumber(int index)
        {
            if (index > _pdaLastScan.Length)
            {
                return UndefinedScanNumber;
            }
            return _pdaLastScan[index - 1];
        }

        /// <summary>
        /// Keeps at most one spectrum per device type. The loop stops right after Remove, because
        /// going on with the enumeration after changing the list would throw.
        /// </summary>
        private void RemoveDetectedSpectrumDevices(Device dev)
        {
            if (_detectedDevices.Contains(dev)) // remove the previous device spectrum
            {
                foreach (var spectrum in _spectrumItems)
                {
                    if (spectrum.Device != dev)
                    {
                        continue;
                    }

                    _spectrumItems.Remove(spectrum);
                    break;
                }

                _detectedDevices.Remove(dev);
            }
        }

        /// <summary>
        /// Creates a brand-new chromatogram settings model object using the user-selected
        /// traces and the traces from the method file.
        /// </summary>
        private RealTimeDisplaySettingsModel GetRealtimeDisplayData(RealTimeDisplaySettingsModel realTimeDisplaySettings, string processingMethodFileName, bool sortByRetentionTime)
        {
            var realtimeData = new RealTimeDisplaySettingsModel { TraceData = new ChromatogramTraceListControlModel() };
            var definitions = new List<ChromatogramDefinition>();

            // These are the traces in the method that are checked off
            if (realTimeDisplaySettings.PlotOptionsData.UseMethodDefinedTraces && !string.IsNullOrEmpty(processingMethodFileName))
            {
                ReadOnlyCollection<IQuanComponentAccess> methodComponents = _processingMethodProvider.GetComponents(processingMethodFileName, _rawDataPlus.DefaultMassOptions());
                if (methodComponents != null && methodComponents.Count > 0)
                {
                    var componentList = methodComponents.ToList();
                    SortMethodComponents(sortByRetentionTime, componentList);
                    AddTracesForComponents(realTimeDisplaySettings, definitions, componentList);
                }
            }

            // These are the traces that were entered into Realtime by the user
            if (realTimeDisplaySettings.PlotOptionsData.UseUserDefinedTraces)
            {
                AddUserDefinedTraces(realTimeDisplaySettings, definitions);
            }

            realtimeData.TraceData.SetChromatogramDefinitions(definitions.ToArray());

            return realtimeData;
        }
    }
}
