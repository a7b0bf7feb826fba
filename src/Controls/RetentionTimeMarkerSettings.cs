/*
 * Immutable pair of values set once by the constructor: a flag for showing a marker and the
 * marker's time.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Controls
{
    public class RetentionTimeMarkerSettings
    {
        public bool ShowMarker { get; }
        public double MarkerTime { get; }

        public RetentionTimeMarkerSettings(bool showMarker, double markerTime)
        {
            ShowMarker = showMarker;
            MarkerTime = markerTime;
        }
    }
}
