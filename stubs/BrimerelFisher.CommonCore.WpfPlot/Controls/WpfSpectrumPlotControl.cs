// Stand-in for the spectrum plot control (not available here); see README.md. It draws nothing;
// it keeps what it is given and raises its events from the Raise methods.
using BrimerelFisher.CommonCore.PlotCore;

namespace BrimerelFisher.CommonCore.WpfPlot.Controls
{
    /// <summary>
    /// Shows a spectrum.
    /// </summary>
    public class WpfSpectrumPlotControl : WpfPlotControlBase
    {
        public WpfSpectrumPlotControl()
        {
            Spectrum = new SpectrumPlot();
        }

        /// <summary>
        /// The spectra of the plot.
        /// </summary>
        public SpectrumPlot Spectrum { get; }

        /// <summary>
        /// The number of decimals of the peak labels.
        /// </summary>
        public int LabelDecimals { get; set; }

        public NormalMode NormalMode { get; set; }

        /// <summary>
        /// True when intensities are shown as percent of the base peak.
        /// </summary>
        public bool PercentYScale { get; set; }

        public string YAxisName { get; set; }

        /// <summary>
        /// Adds the spectrum to the plot.
        /// </summary>
        public void CreateSpectrum(GraphicsScan scan)
        {
            Spectrum.AddScan(scan);
        }

        public override void RemoveAllTraces()
        {
            Spectrum.Clear();
        }
    }
}
