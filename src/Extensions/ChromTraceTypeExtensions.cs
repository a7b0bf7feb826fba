using BrimerelFisher.Xcalibur.HomePage.Models.DisplayOptions;

namespace BrimerelFisher.Xcalibur.HomePage.Extensions
{
    /// <summary>
    /// Tells which kind of trace a display option trace type is.
    /// </summary>
    internal static class ChromTraceTypeExtensions
    {
        /// <summary>
        /// True for the status-log metric types, the ones after EndAllTraces up to EndMetricsTraces
        /// (which metrics other than spray current keep).
        /// </summary>
        public static bool IsUserMetricMode(this ChromTraceType value)
        {
            return value > ChromTraceType.EndAllTraces && value <= ChromTraceType.EndMetricsTraces;
        }
    }
}
