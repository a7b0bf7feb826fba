/*
 * Presents chromatogram arrays as an IChromatogramData with read-only properties, taking them from
 * a MetricData, from another chromatogram plus separate units, or allocating empty slots for a
 * given count.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    using BrimerelFisher.CommonCore.Data.Interfaces;

    internal class MyChromatogram : IChromatogramData
    {
        #region Public Properties

        public string[] DataUnits { get; }

        public double[][] PositionsArray { get; }

        public int[][] ScanNumbersArray { get; }

        public double[][] IntensitiesArray { get; }

        /// <summary>
        /// Counts outer entries of IntensitiesArray, one per chromatogram; for new
        /// MyChromatogram(3) it is 3 even though each inner array is still null.
        /// </summary>
        public int Length => IntensitiesArray.Length;

        #endregion

        #region Constructors

        public MyChromatogram(MetricData data)
        {

            PositionsArray = data.PositionsArray;
            IntensitiesArray = data.IntensitiesArray;
            ScanNumbersArray = data.ScanNumbersArray;
            DataUnits = data.DataUnits;

        }

        public MyChromatogram(IChromatogramData data, string[] dataUnits)
        {
            // The arrays returned by data are stored as they are, without copying.
            PositionsArray = data.PositionsArray;
            ScanNumbersArray = data.ScanNumbersArray;
            IntensitiesArray = data.IntensitiesArray;

            DataUnits = dataUnits;
        }

        public MyChromatogram(int length)
        {
            PositionsArray = new double[length][];
            ScanNumbersArray = new int[length][];
            IntensitiesArray = new double[length][];
            DataUnits = new string[length];
        }
        #endregion
    }
}
