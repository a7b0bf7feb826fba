/*
 * Groups the options that describe a real-time chromatogram trace: one or two trace settings with
 * an operator between them, the source device and detector, a metric type, a component name and
 * smoothing.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    using BrimerelFisher.CommonCore.Data;
    using BrimerelFisher.CommonCore.Data.Business;

    using TraceOperator = CommonCore.Data.TraceOperator;

    /// <summary>
    /// Model for RealTimePlotChromatogram settings.
    /// </summary>
    internal class RealTimePlotChromatogramSettingsModel
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimePlotChromatogramSettingsModel"/> class.
        /// </summary>
        public RealTimePlotChromatogramSettingsModel()
        {
            // Defaults to detector 1; every other property starts at its type default, so
            // TraceSettings, TraceSettings2 and SmoothSettings are null until assigned.
            TraceDetectorNumber = 1;
        }

        #endregion

        #region Public Properties

        public ChromatogramTraceSettings TraceSettings { get; set; }

        public string TraceMetricType { get; set; }

        public ChromatogramTraceSettings TraceSettings2 { get; set; }

        public TraceOperator TraceOperator { get; set; }

        public string ComponentName { get; set; }

        public Device TraceDevice { get; set; }

        public int TraceDetectorNumber { get; set; }

        public SmoothingSettings SmoothSettings { get; set; }

        #endregion
    }
}
