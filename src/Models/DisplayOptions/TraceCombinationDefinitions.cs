/*
 * Builds the picklist tables behind the chromatogram display options: for each plot type, the
 * trace operators, secondary trace types and range boxes it offers. The constructor creates the
 * operator tuples and then calls PlotTypesInitialization. That method writes the mass spec and PDA
 * tables out literally and generates the UV, analog and MS analog tables from consecutive
 * ChromTraceType ranges. BuildChannelNumList must run before
 * CalculateNumChannelsToUseInFirstPlotType, which trims a generated table to the channel count
 * recorded for the detector. GetChannelListForSecondPlotType reads the same generated lists, and
 * GenerateMetricsPlotTypes builds entries from the status log header instead. Whenever no entries
 * result, the metrics and first-plot-type methods return a single EndAllTraces placeholder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Extensions;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.HomePage.Models.DisplayOptions
{
    internal class TraceCombinationDefinitions
    {
        /// <summary>
        /// Maps a detector tuple (device, name, device number) to the channel count reported by the
        /// realtime data provider. Only UV, Analog and MSAnalog detectors are ever stored here.
        /// </summary>
        private readonly Dictionary<Tuple<Device, string, int>, int> _channelNumList;

        /// <summary>
        /// The none operator has an empty label. _allOperators keeps the order none, minus, plus,
        /// and several plot types reuse these same tuple instances.
        /// </summary>
        private readonly Tuple<TraceOperator, string> _noneOperator;
        private readonly Tuple<TraceOperator, string> _minusOperator;
        private readonly Tuple<TraceOperator, string>[] _allOperators;

        /// <summary>
        /// A single EndAllTraces entry with an empty label, used wherever no secondary trace type
        /// is offered.
        /// </summary>
        private readonly Tuple<ChromTraceType, string>[] _noTraceTypeList;
        /// <summary>
        /// These lists are filled through the out parameter of BuildPlotTypeSettings. A readonly
        /// field could not be passed as out from a method other than the constructor.
        /// </summary>
        private Tuple<ChromTraceType, string>[] _uvTraceTypeList;
        private Tuple<ChromTraceType, string>[] _analogTraceTypeList;
        private Tuple<ChromTraceType, string>[] _massAnalogTraceTypeList;

        public TraceCombinationDefinitions()
        {
            _noneOperator = new Tuple<TraceOperator, string>(TraceOperator.Undefined, string.Empty);
            _minusOperator = new Tuple<TraceOperator, string>(TraceOperator.Minus, DisplayOptionsStrings.Minus);
            var plusOperator = new Tuple<TraceOperator, string>(TraceOperator.Plus, DisplayOptionsStrings.Plus);
            NoneTraceOperator = new[] { _noneOperator };
            _allOperators = new[] { _noneOperator, _minusOperator, plusOperator };
            _noTraceTypeList = new[] { new Tuple<ChromTraceType, string>(ChromTraceType.EndAllTraces, string.Empty) };

            _channelNumList = new Dictionary<Tuple<Device, string, int>, int>();
            // Must run last, because it reads _allOperators, _noneOperator and _minusOperator;
            // called any earlier, those fields would still be null.
            PlotTypesInitialization();
        }

        /// <summary>
        /// A one-element array holding only the none operator, given to single-channel and
        /// placeholder entries.
        /// </summary>
        private Tuple<TraceOperator, string>[] NoneTraceOperator { get; }

        // TraceOperator list is dependent on number of Channels
        private Tuple<TraceOperator, string>[] AllTraceOperators => _allOperators;

        /// <summary>
        /// Each entry holds the trace type, its display name, the allowed operators, the secondary
        /// trace types and the range box flags.
        /// </summary>
        public Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>[] PdaPlotTypeSettings { get; private set; }
        private Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>[] UvPlotTypeSettings { get; set; }
        private Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>[] AnalogPlotTypeSettings { get; set; }
        private Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>[] MassSpecAnalogPlotTypeSettings { get; set; }
        public Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>[] MassSpecPlotTypeSettings { get; private set; }
        public Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>[] StatusLogPlotTypeSettings { get; private set; }

        /// <summary>
        /// Rebuilds the channel map from scratch on every call. If the same detector tuple appears
        /// twice, the later count replaces the earlier one.
        /// </summary>
        public void BuildChannelNumList(Tuple<Device, string, int>[] detectors, IRealtimeDataProvider realtimeDataProvider)
        {
            _channelNumList.Clear();
            foreach (var detector in detectors)
            {
                // The switch works as a filter: break keeps UV, Analog and MSAnalog detectors, and
                // continue skips every other device.
                switch (detector.Item1)
                {
                    case Device.MSAnalog:
                    case Device.UV:
                    case Device.Analog:
                        break;

                    default:
                        continue;
                }

                var deviceNumber = detector.Item3;
                var numberOfChannels = realtimeDataProvider.GetNumberOfChannels(detector.Item1, deviceNumber);
                _channelNumList[detector] = numberOfChannels;
            }
        }

        /// <summary>
        /// Returns the first N entries of the generated table for the device, where N is the
        /// detector's recorded channel count. For example, a UV detector with 3 channels gets the
        /// first three UV entries; a count larger than the table simply yields the whole table.
        /// </summary>
        public Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>[] CalculateNumChannelsToUseInFirstPlotType(Tuple<Device, string, int> selectedDetector)
        {
            Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>[] plotTypeSettings = null;

            var deviceType = selectedDetector.Item1;
            // A detector that BuildChannelNumList did not record counts as 0 channels, so Take
            // yields nothing and the placeholder is returned below.
            if (!_channelNumList.TryGetValue(selectedDetector, out int numberOfChannels))
            {
                numberOfChannels = 0;
            }

            switch (deviceType)
            {
                case Device.UV:
                    // ToArray copies only the tuple references, so the entries returned here are
                    // the same objects held in the cached tables.
                    plotTypeSettings = UvPlotTypeSettings.Take(numberOfChannels).ToArray();
                    break;

                case Device.Analog:
                    plotTypeSettings = AnalogPlotTypeSettings.Take(numberOfChannels).ToArray();
                    break;

                case Device.MSAnalog:
                    plotTypeSettings = MassSpecAnalogPlotTypeSettings.Take(numberOfChannels).ToArray();
                    break;
            }

            // Any other device type leaves plotTypeSettings null and also falls to the
            // placeholder. Only the first entry's operators are replaced: 1 channel gives none
            // only, 2 or more give none, minus and plus. Because that TraceOperatorOptions object
            // is shared with the cached table, the change remains there until the next call
            // overwrites it.
            if (plotTypeSettings != null && plotTypeSettings.Any())
            {
                // only one channel always has a no Operator
                plotTypeSettings[0].Item3.Operators = numberOfChannels == 1 ? NoneTraceOperator : AllTraceOperators;
            }
            else
            {
                // The placeholder entry has no name, only the none operator, no secondary trace
                // types and all range boxes off.
                plotTypeSettings = new[] { new Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>(ChromTraceType.EndAllTraces, string.Empty, new TraceOperatorOptions(NoneTraceOperator), new TraceTypeOptions(_noTraceTypeList), new RangeBoxOptions(false, false, false)) };
            }

            return plotTypeSettings;
        }

        /// <returns> Tuple of ChromTraceType; Metrics Trace Name; supported Operators; supported Trace Types; </returns>
        public Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>[] GenerateMetricsPlotTypes(Tuple<Device, string, int> selectedDetector, IRealtimeDataProvider realtimeDataProvider)
        {
            Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>[] result = null;
            // Looks up the status log header by the detector's device number and builds one entry
            // per header item, named by its display name.
            var headerInfo = realtimeDataProvider.GetStatusLogHeaderInfo(selectedDetector.Item3);
            if (headerInfo != null && headerInfo.Count > 0)
            {
                result = new Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>[headerInfo.Count];
                for (var i = 0; i < headerInfo.Count; i++)
                {
                    var traceType = ChromTraceType.EndMetricsTraces;
                    // The with-unit string is tested first, so a name that contains both strings
                    // becomes MetricsSprayCurrentWithUnit. A name that contains neither is tagged
                    // EndMetricsTraces.
                    if (headerInfo[i].DisplayName.Contains(DisplayOptionsStrings.SprayCurrentWithUnit))
                    {
                        traceType = ChromTraceType.MetricsSprayCurrentWithUnit;
                    }
                    else if (headerInfo[i].DisplayName.Contains(DisplayOptionsStrings.SprayCurrent))
                    {
                        traceType = ChromTraceType.MetricsSprayCurrent;
                    }

                    result[i] = new Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>(traceType, headerInfo[i].DisplayName, new TraceOperatorOptions(NoneTraceOperator), new TraceTypeOptions(_noTraceTypeList), new RangeBoxOptions(false, false, false));
                }
            }
            else
            {
                // A null or empty header yields the same single placeholder entry used by
                // CalculateNumChannelsToUseInFirstPlotType.
                result = new[] { new Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>(ChromTraceType.EndAllTraces, string.Empty, new TraceOperatorOptions(NoneTraceOperator), new TraceTypeOptions(_noTraceTypeList), new RangeBoxOptions(false, false, false)) };
            }

            return result;
        }

        /// <summary>
        /// Offers the first numChannels trace types of the device, minus the one already chosen in
        /// the first picklist. For example, a UV device with 3 channels and excludeTraceType
        /// ChannelA gives the second and third UV entries. One channel or fewer gives
        /// _noTraceTypeList, and a device other than these three returns null.
        /// </summary>
        public Tuple<ChromTraceType, string>[] GetChannelListForSecondPlotType(Device deviceType, int numChannels, ChromTraceType excludeTraceType)
        {
            Tuple<ChromTraceType, string>[] result = null;
            switch (deviceType)
            {
                case Device.UV:
                    result = numChannels > 1
                        ? _uvTraceTypeList.Take(numChannels).Where(item => item.Item1 != excludeTraceType).ToArray()
                        : _noTraceTypeList;
                    break;

                case Device.Analog:
                    result = numChannels > 1
                        ? _analogTraceTypeList.Take(numChannels).Where(item => item.Item1 != excludeTraceType).ToArray()
                        : _noTraceTypeList;
                    break;

                case Device.MSAnalog:
                    result = numChannels > 1
                        ? _massAnalogTraceTypeList.Take(numChannels).Where(item => item.Item1 != excludeTraceType).ToArray()
                        : _noTraceTypeList;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Fills every table whose PlotTypeSettings property is assigned in this class, and fills
        /// the three generated trace type lists.
        /// </summary>
        private void PlotTypesInitialization()
        {
            var massRangeItem = new Tuple<ChromTraceType, string>(ChromTraceType.MassRange, DisplayOptionsStrings.MassRange);
            var basePeakItem = new Tuple<ChromTraceType, string>(ChromTraceType.BasePeak, DisplayOptionsStrings.BasePeak);
            var wavelengthRangeItem = new Tuple<ChromTraceType, string>(ChromTraceType.WavelengthRange, DisplayOptionsStrings.WavelengthRange);
            var wavelengthMaxItem = new Tuple<ChromTraceType, string>(ChromTraceType.SpectrumMax, DisplayOptionsStrings.SpectrumMax);
            var endTraceItem = new Tuple<ChromTraceType, string>(ChromTraceType.EndAllTraces, string.Empty);

            // MassRange and BasePeak allow every operator and all three range boxes. TIC allows
            // only none or minus and uses no first range box. Fragment allows no operator, offers
            // only the EndAllTraces secondary type and uses only the first range box.
            MassSpecPlotTypeSettings = new[]
            {
                new Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>(ChromTraceType.MassRange, DisplayOptionsStrings.MassRange, new TraceOperatorOptions(_allOperators), new TraceTypeOptions(new[] {massRangeItem}), new RangeBoxOptions(true, true, true)),
                new Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>(ChromTraceType.TIC, DisplayOptionsStrings.TIC, new TraceOperatorOptions(new[] {_noneOperator, _minusOperator}), new TraceTypeOptions(new[] {massRangeItem, basePeakItem}), new RangeBoxOptions(false, true, true)),
                new Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>(ChromTraceType.BasePeak, DisplayOptionsStrings.BasePeak, new TraceOperatorOptions(_allOperators), new TraceTypeOptions(new[] {massRangeItem}), new RangeBoxOptions(true, true, true)),
                new Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>(ChromTraceType.Fragment, DisplayOptionsStrings.Fragment, new TraceOperatorOptions(new[] {_noneOperator}), new TraceTypeOptions(new[] {endTraceItem}), new RangeBoxOptions(true, false, false))
            };

            // PDA entries follow the mass spec pattern: TotalAbsorbance is limited to none or
            // minus and drops the first range box, and SpectrumMax offers only wavelength range as
            // its secondary type.
            PdaPlotTypeSettings = new[]
            {
                new Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>(ChromTraceType.WavelengthRange,DisplayOptionsStrings.WavelengthRange, new TraceOperatorOptions(_allOperators), new TraceTypeOptions(new[] {wavelengthRangeItem, wavelengthMaxItem}), new RangeBoxOptions(true, true, true)),
                new Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>(ChromTraceType.TotalAbsorbance, DisplayOptionsStrings.TotalAbsorbance, new TraceOperatorOptions(new[] {_noneOperator, _minusOperator}), new TraceTypeOptions(new[] {wavelengthRangeItem, wavelengthMaxItem}), new RangeBoxOptions(false, true, true)),
                new Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>(ChromTraceType.SpectrumMax, DisplayOptionsStrings.SpectrumMax, new TraceOperatorOptions(_allOperators), new TraceTypeOptions(new[] {wavelengthRangeItem}), new RangeBoxOptions(true, true, true))
            };

            // Each call fills the matching trace type list through its out parameter, which
            // GetChannelListForSecondPlotType later reads.
            UvPlotTypeSettings = BuildPlotTypeSettings(Device.UV, out _uvTraceTypeList);
            AnalogPlotTypeSettings = BuildPlotTypeSettings(Device.Analog, out _analogTraceTypeList);
            MassSpecAnalogPlotTypeSettings = BuildPlotTypeSettings(Device.MSAnalog, out _massAnalogTraceTypeList);
        }

        /// <summary>
        /// UV, Analog and A2D  have a similar structure: Starting by a particular trace type, following trace types get sequencially defined until EndTraces 
        /// </summary>
        /// <param name="deviceType">UV, Analog and A2D only.</param>
        /// <param name="traceTypeList">retrieves the trace types defined. Used to generate the second and third picklist item sources.</param>
        private Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>[] BuildPlotTypeSettings(Device deviceType, out Tuple<ChromTraceType, string>[] traceTypeList)
        {
            // Both bounds start as EndAllTraces, but every device the switch does not handle
            // throws, so they are always replaced before use.
            var startTraceType = ChromTraceType.EndAllTraces;
            var endTraceType = ChromTraceType.EndAllTraces;
            switch (deviceType)
            {
                case Device.Analog:
                    startTraceType = ChromTraceType.A2DChannel1;
                    endTraceType = ChromTraceType.EndPCA2DChromatogramTraces;
                    break;

                case Device.MSAnalog:
                    startTraceType = ChromTraceType.Analog1;
                    endTraceType = ChromTraceType.EndAnalogChromatogramTraces;
                    break;

                case Device.UV:
                    startTraceType = ChromTraceType.ChannelA;
                    endTraceType = ChromTraceType.EndUVChromatogramTraces;
                    break;

                default:
                    throw new NotSupportedException("Only UV, Analog and A2D devices are supported : " + deviceType.ToDisplayName(1, false));
            }

            // Enum arithmetic gives the number of trace types from the start value up to, but not
            // including, the end marker. For example, a start value of 10 and an end value of 14
            // produce four entries, 10 to 13. This relies on each device's trace types being
            // consecutive enum values.
            var count = endTraceType - startTraceType;
            var setting = new Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>[count];
            var index = 0;
            traceTypeList = new Tuple<ChromTraceType, string>[count];
            for (var traceType = startTraceType; traceType < endTraceType; traceType++)
            {
                var traceName = traceType.ToDisplayString("");
                // Every entry shares the one traceTypeList array as its secondary types. The array
                // is still being filled during the loop but is complete by the time it is
                // returned.
                setting[index] = new Tuple<ChromTraceType, string, TraceOperatorOptions, TraceTypeOptions, RangeBoxOptions>(traceType, traceName, new TraceOperatorOptions(_allOperators), new TraceTypeOptions(traceTypeList), new RangeBoxOptions(false, false, false));
                traceTypeList[index] = new Tuple<ChromTraceType, string>(traceType, traceName);
                index++;
            }

            return setting;
        }
    }
}
