// Borrowed declaration; the owning area completes it.
using BrimerelFisher.CommonCore.Data.Business;

namespace BrimerelFisher.Xcalibur.Sequence.ViewModels
{
    /// <summary>
    /// One row of the sequence grid: the cell texts of a sample.
    /// </summary>
    public class SequenceItemViewModel
    {
        /// <summary>
        /// Creates the row of the given sample.
        /// </summary>
        public SequenceItemViewModel(SampleInformation sample)
        {
            Sample = sample;
        }

        /// <summary>
        /// The sample the row shows.
        /// </summary>
        public SampleInformation Sample { get; }

        /// <summary>
        /// The instrument method of the row, without the file extension.
        /// </summary>
        public string InstMeth { get; set; }
    }
}
