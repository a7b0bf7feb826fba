/*
 * Spreads samples over sets, and the remainder goes one each to the earliest calls: 10 over 3
 * gives 4, 3, 3.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Services.SequenceData
{
    internal class SampleTracker
    {
        private readonly int _avgNumberOfSamples;
        private int _numberOfRemainSamples;

        public SampleTracker(int numberOfSamples, int numberOfCalibrationSets)
        {
            // A set count of zero throws DivideByZeroException.
            _avgNumberOfSamples = numberOfSamples / numberOfCalibrationSets;
            _numberOfRemainSamples = numberOfSamples % numberOfCalibrationSets;
        }

        public int GetNumberOfSamples()
        {
            var result = _avgNumberOfSamples + (_numberOfRemainSamples > 0 ? 1 : 0);
            _numberOfRemainSamples--;

            return result;
        }
    }
}
