// Stand-in for the event arguments of the instrument plot controls (not available here); see
// README.md.
using System;

namespace BrimerelFisher.CommonCore.WpfPlot
{
    /// <summary>
    /// Raised when the user clicks into a plot control, making it the selected plot.
    /// </summary>
    public class ControlSelectedEventArgs : EventArgs
    {
    }
}

namespace BrimerelFisher.CommonCore.WpfPlot.Controls
{
    /// <summary>
    /// Raised when the user picks a retention time on a chromatogram.
    /// </summary>
    public class RetentionTimeEventArgs : EventArgs
    {
        public RetentionTimeEventArgs(double retentionTime)
        {
            RetentionTime = retentionTime;
        }

        /// <summary>
        /// The time picked, in minutes.
        /// </summary>
        public double RetentionTime { get; }
    }

    /// <summary>
    /// Raised when the user picks a trace of a chromatogram.
    /// </summary>
    public class TraceSelectedEventArgs : EventArgs
    {
        public TraceSelectedEventArgs(int trace)
        {
            Trace = trace;
        }

        /// <summary>
        /// The id of the trace picked.
        /// </summary>
        public int Trace { get; }
    }

    /// <summary>
    /// Raised when the user drags out a region of a plot.
    /// </summary>
    public class GraphRegionSelectedEventArgs : EventArgs
    {
        public GraphRegionSelectedEventArgs(bool isPixelRangeXSignificant, bool isPixelRangeYSignificant)
        {
            IsPixelRangeXSignificant = isPixelRangeXSignificant;
            IsPixelRangeYSignificant = isPixelRangeYSignificant;
        }

        /// <summary>
        /// True when the drag spans enough pixels across to count as a zoom rather than a click.
        /// </summary>
        public bool IsPixelRangeXSignificant { get; }

        /// <summary>
        /// True when the drag spans enough pixels up or down to count as a zoom rather than a click.
        /// </summary>
        public bool IsPixelRangeYSignificant { get; }
    }
}
