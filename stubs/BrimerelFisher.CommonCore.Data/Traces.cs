// Stand-in for the trace settings of the instrument data library (not available here); see README.md.
using System;
using System.Linq;
using BrimerelFisher.CommonCore.Data.Interfaces;

namespace BrimerelFisher.CommonCore.Data.Business
{
    /// <summary>
    /// A closed range of masses, wavelengths or times.
    /// </summary>
    [Serializable]
    public class Range
    {
        /// <summary>
        /// Creates the range from low to high.
        /// </summary>
        public Range(double low, double high)
        {
            Low = low;
            High = high;
        }

        public double Low { get; }

        public double High { get; }

        /// <summary>
        /// True when the value lies within the range, ends included.
        /// </summary>
        public bool Includes(double value)
        {
            return value >= Low && value <= High;
        }
    }

    /// <summary>
    /// How one chromatogram trace is computed from the scans of a raw file.
    /// </summary>
    [Serializable]
    public class ChromatogramTraceSettings : IChromatogramSettings
    {
        /// <summary>
        /// Creates settings for a TIC over all scans.
        /// </summary>
        public ChromatogramTraceSettings()
        {
            Trace = TraceType.TIC;
            Filter = string.Empty;
            MassRanges = new Range[0];
        }

        /// <summary>
        /// Creates settings for the given trace type.
        /// </summary>
        public ChromatogramTraceSettings(TraceType trace) : this()
        {
            Trace = trace;
        }

        /// <summary>
        /// A copy of the given settings.
        /// </summary>
        public ChromatogramTraceSettings(ChromatogramTraceSettings other) : this()
        {
            if (other != null)
            {
                Trace = other.Trace;
                Filter = other.Filter;
                FragmentMass = other.FragmentMass;
                MassRanges = other.MassRanges?.Select(r => new Range(r.Low, r.High)).ToArray();
                MassRangeCount = other.MassRangeCount;
            }
        }

        public TraceType Trace { get; set; }

        /// <summary>
        /// The scan filter the scans must match; empty matches every scan.
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// The mass (or wavelength) ranges summed for range traces.
        /// </summary>
        public Range[] MassRanges { get; set; }

        /// <summary>
        /// How many of <see cref="MassRanges"/> are used; callers set it together with the ranges.
        /// </summary>
        public int MassRangeCount { get; set; }

        /// <summary>
        /// The parent mass of a fragment trace.
        /// </summary>
        public double FragmentMass { get; set; }
    }

    /// <summary>
    /// A trace that may combine two chromatogram settings with an operator, read from one detector.
    /// </summary>
    [Serializable]
    public class PeakChromatogramSettings
    {
        /// <summary>
        /// Creates settings for a TIC of the mass spectrometer.
        /// </summary>
        public PeakChromatogramSettings()
        {
            Instrument = Device.MS;
            TraceOperator = TraceOperator.None;
            ChroSettings = new ChromatogramTraceSettings();
            ChroSettings2 = new ChromatogramTraceSettings(TraceType.EndAllChromatogramTraces);
            Filter = string.Empty;
        }

        /// <summary>
        /// A copy of the given settings.
        /// </summary>
        public PeakChromatogramSettings(PeakChromatogramSettings other) : this()
        {
            if (other != null)
            {
                Instrument = other.Instrument;
                TraceOperator = other.TraceOperator;
                ChroSettings = new ChromatogramTraceSettings(other.ChroSettings);
                ChroSettings2 = new ChromatogramTraceSettings(other.ChroSettings2);
                Filter = other.Filter;
            }
        }

        public Device Instrument { get; set; }

        public TraceOperator TraceOperator { get; set; }

        public ChromatogramTraceSettings ChroSettings { get; set; }

        public ChromatogramTraceSettings ChroSettings2 { get; set; }

        /// <summary>
        /// The scan filter of the trace; empty matches every scan.
        /// </summary>
        public string Filter { get; set; }
    }

    /// <summary>
    /// How a trace is smoothed.
    /// </summary>
    [Serializable]
    public class SmoothingSettings
    {
        /// <summary>
        /// Creates settings that leave a trace as it is.
        /// </summary>
        public SmoothingSettings()
        {
            SmoothRepeat = 1;
        }

        /// <summary>
        /// A copy of the given settings.
        /// </summary>
        public SmoothingSettings(SmoothingSettings other) : this()
        {
            if (other != null)
            {
                SmoothMethod = other.SmoothMethod;
                SmoothingPoints = other.SmoothingPoints;
                SmoothRepeat = other.SmoothRepeat;
            }
        }

        public SmoothMethod SmoothMethod { get; set; }

        /// <summary>
        /// The width of the smoothing window in points; 1 or less leaves the trace as it is.
        /// </summary>
        public int SmoothingPoints { get; set; }

        /// <summary>
        /// How many times the smoothing is applied.
        /// </summary>
        public int SmoothRepeat { get; set; }
    }

    /// <summary>
    /// Tells how masses are rounded and matched.
    /// </summary>
    public class MassOptions
    {
        public double Tolerance { get; set; } = 0.5;

        public int Precision { get; set; } = 2;

        public ToleranceUnits ToleranceUnits { get; set; } = ToleranceUnits.amu;
    }

    /// <summary>
    /// The label of one value in a status-log record.
    /// </summary>
    public class HeaderItem
    {
        public string Label { get; set; }
    }
}
