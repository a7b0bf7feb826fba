// Stand-in for the spectrum helpers of the instrument plotting library (not available here); see
// README.md. It only converts data in memory, so it sits with the data library and loads without WPF.
using System.Linq;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.PlotCore;

namespace BrimerelFisher.CommonCore.WpfPlot
{
    /// <summary>
    /// Turns scans read from a raw file into spectra ready to plot.
    /// </summary>
    public static class WpfSpectrumSupport
    {
        /// <summary>
        /// The points of the scan as a plot spectrum numbered from <paramref name="stats"/>. With
        /// <paramref name="labelDataOnly"/> and centroids given, the centroid peaks are used instead
        /// of the profile points.
        /// </summary>
        public static GraphicsScan SegmentedScanToGraphicsScan(SegmentedScan scan, ScanStatistics stats, CentroidStream centroids, bool labelDataOnly)
        {
            var result = new GraphicsScan(stats?.ScanNumber ?? 0);
            if (labelDataOnly && centroids != null)
            {
                result.Positions = centroids.Masses?.ToArray() ?? new double[0];
                result.Intensities = centroids.Intensities?.ToArray() ?? new double[0];
            }
            else if (scan != null)
            {
                result.Positions = scan.Positions?.ToArray() ?? new double[0];
                result.Intensities = scan.Intensities?.ToArray() ?? new double[0];
            }

            return result;
        }
    }
}
