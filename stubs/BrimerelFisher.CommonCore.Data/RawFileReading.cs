// Stand-in for the raw-file reader, chromatogram and smoothing helpers of the instrument data
// library (not available here); see README.md. Reading raw files and smoothing are written with
// the raw-data services; the settings and trace arithmetic here work on their input.
using System;
using System.Collections.Generic;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;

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
            throw new NotImplementedException("file format written with the sequence/raw-data services");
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
        /// </summary>
        public static ChromatogramTraceSettings[] CreateChromatogramSettingsList(PeakChromatogramSettings settings)
        {
            if (settings?.ChroSettings == null)
            {
                return null;
            }

            bool hasSecond = settings.ChroSettings2 != null
                && (settings.TraceOperator == TraceOperator.Plus || settings.TraceOperator == TraceOperator.Minus);
            return hasSecond
                ? new[] { settings.ChroSettings, settings.ChroSettings2 }
                : new[] { settings.ChroSettings };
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
            throw new NotImplementedException("file format written with the sequence/raw-data services");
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
            throw new NotImplementedException("file format written with the sequence/raw-data services");
        }
    }
}
