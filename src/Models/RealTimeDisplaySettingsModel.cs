namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    /// <summary>
    /// The settings of the real time display: the traces to draw and the plot options.
    /// </summary>
    internal class RealTimeDisplaySettingsModel
    {
        /// <summary>
        /// Creates the settings with an empty trace list and default plot options.
        /// </summary>
        public RealTimeDisplaySettingsModel()
        {
            TraceData = new ChromatogramTraceListControlModel();
            PlotOptionsData = new RealTimePlotOptionsControlModel();
        }

        public ChromatogramTraceListControlModel TraceData { get; set; }

        public RealTimePlotOptionsControlModel PlotOptionsData { get; set; }
    }
}
