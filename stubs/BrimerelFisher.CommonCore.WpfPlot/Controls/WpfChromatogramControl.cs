// Stand-in for the chromatogram plot control (not available here); see README.md. It draws
// nothing; it keeps what it is given and raises its events from the Raise methods.
using System;
using BrimerelFisher.CommonCore.PlotCore;

namespace BrimerelFisher.CommonCore.WpfPlot.Controls
{
    /// <summary>
    /// Shows chromatogram traces over time.
    /// </summary>
    public class WpfChromatogramControl : WpfPlotControlBase
    {
        public WpfChromatogramControl()
        {
            Chromatogram = new ChromatogramPlot();
        }

        /// <summary>
        /// Raised when the user picks a retention time.
        /// </summary>
        public event EventHandler<RetentionTimeEventArgs> RetentionTimeSelected;

        /// <summary>
        /// Raised when the user picks a trace.
        /// </summary>
        public event EventHandler<TraceSelectedEventArgs> TraceSelected;

        /// <summary>
        /// The traces and layout of the plot.
        /// </summary>
        public ChromatogramPlot Chromatogram { get; }

        public bool DisplayRetentionTimeMarker { get; set; }

        /// <summary>
        /// The time the marker stands at, in minutes.
        /// </summary>
        public double RetentionTimeMarker { get; private set; }

        /// <summary>
        /// The number of times the traces were handed over complete.
        /// </summary>
        public int DataUpdateCount { get; private set; }

        /// <summary>
        /// Empties the chromatogram in place: its traces and display options go, its layout
        /// options stay, and whoever holds it keeps the plot that is shown.
        /// </summary>
        public void InitializeChromatogram()
        {
            var plot = Chromatogram;
            plot.ClearTraceList();
            plot.SharedPercentYScale = plot.SharedNormalMode = plot.GlobalYAxisLabel = false;
            plot.Overlay = plot.LabelTime = plot.ShowYAxis = false;
            plot.Elevation = 0;
        }

        public override void RemoveAllTraces()
        {
            Chromatogram.ClearTraceList();
        }

        public void UpdateRetentionTimeMarker(double retentionTime)
        {
            RetentionTimeMarker = retentionTime;
        }

        /// <summary>
        /// Tells the control the traces are complete.
        /// </summary>
        public void DataUpdateComplete()
        {
            DataUpdateCount++;
        }

        /// <summary>
        /// Raises <see cref="RetentionTimeSelected"/> as a click at that time would.
        /// </summary>
        public void RaiseRetentionTimeSelected(double retentionTime)
        {
            RetentionTimeSelected?.Invoke(this, new RetentionTimeEventArgs(retentionTime));
        }

        /// <summary>
        /// Raises <see cref="TraceSelected"/> as a click on that trace would.
        /// </summary>
        public void RaiseTraceSelected(int trace)
        {
            TraceSelected?.Invoke(this, new TraceSelectedEventArgs(trace));
        }
    }
}
