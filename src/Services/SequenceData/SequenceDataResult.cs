/*
 * Holds a sequence under construction and its error state. Builders call IsValidRow before each
 * row. It records a missing vial as a warning (bit 0x01) and the row cap as an error (bit 0x02);
 * HasAnyError then reports either bit, so loops can stop.
 */
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.Sequence.Data;

namespace BrimerelFisher.Xcalibur.HomePage.Services.SequenceData
{
    internal class SequenceDataResult
    {
        private int _generateFlags = 0;

        public bool HasAnyError => _generateFlags > 0;

        public ISequenceData SequenceData { get; set; }

        public SequenceDataError SequenceDataError { get; private set; }

        private bool HasMaximumRowError => (_generateFlags & 0x02) > 0;

        public bool IsValidRow(string nextVial)
        {
            // SequenceData must be assigned before this call, since its Samples count is read
            // first.
            int sampleCount = SequenceData.Samples.Count;
            if (_generateFlags > 0)
            {
                // Once any flag is set, an empty vial or an earlier row-cap error is refused
                // without changing the recorded error. A later row-cap hit still replaces an
                // earlier warning.
                if (string.IsNullOrEmpty(nextVial) || HasMaximumRowError)
                {
                    return false;
                }
            }

            if (string.IsNullOrEmpty(nextVial))
            {
                SequenceDataError = SequenceDataError.MaximumVialWarning;
                _generateFlags |= 0x01;
                return false;
            }

            // The count is taken before the row is added, so with MaximumRowsAllowed = N, the row
            // that would become row N+1 is refused.
            if (sampleCount >= SequenceConstants.MaximumRowsAllowed)
            {
                SequenceDataError = SequenceDataError.MaximumRowError;
                _generateFlags |= 0x02;
                return false;
            }

            return true;
        }
    }
}
