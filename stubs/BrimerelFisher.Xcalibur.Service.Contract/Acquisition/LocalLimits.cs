// Stand-in for the injection volume limits of the autosampler contracts (not available here); see
// README.md.
namespace BrimerelFisher.Xcalibur.Service.Contract
{
    /// <summary>
    /// The inclusive range an injection volume must lie in.
    /// </summary>
    public class LocalLimits
    {
        /// <summary>
        /// Creates the range from its lower and upper bound.
        /// </summary>
        public LocalLimits(double lowerLimit, double upperLimit)
        {
            LowerLimit = lowerLimit;
            UpperLimit = upperLimit;
        }

        public double LowerLimit { get; }

        public double UpperLimit { get; }
    }
}
