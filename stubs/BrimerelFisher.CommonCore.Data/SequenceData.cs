// Stand-in for the sequence data types of the sequence library (not available here); see README.md.
using System.Collections.Generic;
using BrimerelFisher.CommonCore.Data.Business;

namespace BrimerelFisher.Xcalibur.Sequence.Data
{
    /// <summary>
    /// A sequence: its rows (samples) and its information.
    /// </summary>
    public interface ISequenceData
    {
        /// <summary>
        /// The rows of the sequence, in run order.
        /// </summary>
        List<SampleInformation> Samples { get; }
    }
}
