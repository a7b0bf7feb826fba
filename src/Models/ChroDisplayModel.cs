/*
 * Carries the data and display options for one chromatogram plot as plain settable properties with
 * no logic of its own, so callers must keep the counts and arrays consistent themselves.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    using BrimerelFisher.CommonCore.PlotCore;

    public class ChroDisplayModel
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether the plotter need update or not
        /// </summary>
        public bool TimedDataUpdate { get; set; }

        /// <summary>
        /// Not derived from Traces or Modes; nothing here keeps it equal to the length of either
        /// array.
        /// </summary>
        public int NumberOfChromatograms { get; set; }

        public Trace[] Traces { get; set; }

        public NormalMode[] Modes { get; set; }

        public string RawFileName
        {
            get;
            set;
        }

        public double RecentRetentionTime { get; set; }

        public DoubleRange DisplayTimeRange { get; set; }

        public bool FixedNormalization { get; set; }

        public int FixedNormalizationValue { get; set; }

        public bool ShowOverlay { get; set; }

        #endregion
    }
}
