// Stand-in for the plot data types of the instrument plotting library (not available here); see
// README.md. They are plain data, so they sit with the data library.
using System;

namespace BrimerelFisher.CommonCore.PlotCore
{
    /// <summary>
    /// How a trace is scaled on the intensity axis.
    /// </summary>
    public enum NormalMode
    {
        None,
        Relative,
        Fixed,
        Normalize
    }

    /// <summary>
    /// A range of doubles, e.g. the time range a plot shows.
    /// </summary>
    public class DoubleRange
    {
        /// <summary>
        /// Creates the range from low to high.
        /// </summary>
        public DoubleRange(double low, double high)
        {
            Low = low;
            High = high;
        }

        public double Low { get; set; }

        public double High { get; set; }
    }

    /// <summary>
    /// The points of a spectrum, ready to draw.
    /// </summary>
    public class GraphicsScan
    {
        /// <summary>
        /// Creates an empty scan with the given number.
        /// </summary>
        public GraphicsScan(int scanNumber)
        {
            ScanNumber = scanNumber;
            Positions = new double[0];
            Intensities = new double[0];
        }

        public int ScanNumber { get; set; }

        public double[] Positions { get; set; }

        public double[] Intensities { get; set; }
    }
}

namespace BrimerelFisher.CommonCore.PlotCore.Models
{
    /// <summary>
    /// A trace as three parallel arrays: intensities, times and scan numbers.
    /// </summary>
    public class TraceWithThreeArrays
    {
        /// <summary>
        /// Creates the trace from its three arrays, which must be of one length.
        /// </summary>
        public TraceWithThreeArrays(double[] intensities, double[] times, int[] scans)
        {
            if (intensities.Length != times.Length || times.Length != scans.Length)
            {
                throw new ArgumentException("The arrays of a trace must be of one length.");
            }

            Intensities = intensities;
            Times = times;
            Scans = scans;
        }

        public double[] Intensities { get; }

        public double[] Times { get; }

        public int[] Scans { get; }

        public int Length => Times.Length;
    }
}
