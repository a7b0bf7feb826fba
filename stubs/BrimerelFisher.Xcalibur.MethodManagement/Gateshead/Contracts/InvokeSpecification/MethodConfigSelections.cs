// Stand-in for the Gateshead contracts (not available here); see README.md.
using System.Collections.Generic;

namespace BrimerelFisher.Xcalibur.Gateshead.Contracts.InvokeSpecification
{
    /// <summary>
    /// What the user chose for a new Gateshead sequence: the methods of the cards, the number of
    /// samples and replicates and the LC mode.
    /// </summary>
    public class MethodConfigSelections
    {
        /// <summary>
        /// The method file of each card, by card position.
        /// </summary>
        public Dictionary<int, string> CardMethodInfo { get; set; } = new Dictionary<int, string>();

        /// <summary>
        /// The card position the sequence starts with; a key of <see cref="CardMethodInfo"/>.
        /// </summary>
        public int StartingCardPosition { get; set; }

        public int NumberOfSamples { get; set; }

        /// <summary>
        /// The injections per sample.
        /// </summary>
        public int NumberOfReplicates { get; set; }

        public LcMode LcMode { get; set; }

        public bool FailOverEnabled { get; set; }
    }
}
