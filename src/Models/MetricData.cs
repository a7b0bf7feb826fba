namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    /// <summary>
    /// Status-log metric traces as parallel jagged arrays, one inner array per trace.
    /// </summary>
    internal class MetricData
    {
        /// <summary>
        /// Sizes the outer arrays for the given number of traces; the inner arrays stay null.
        /// </summary>
        public MetricData(int length)
        {
            PositionsArray = new double[length][];
            IntensitiesArray = new double[length][];
            ScanNumbersArray = new int[length][];
            DataUnits = new string[length];
        }

        public double[][] PositionsArray { get; }

        public double[][] IntensitiesArray { get; }

        public int[][] ScanNumbersArray { get; }

        public string[] DataUnits { get; }
    }
}
