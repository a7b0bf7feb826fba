// Stand-in for the Gateshead contracts (not available here); see README.md.
using System;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.GhCard.Events;

namespace BrimerelFisher.Xcalibur.Gateshead.Contracts
{
    /// <summary>
    /// Watches the Gateshead card slots and the device source of the instrument.
    /// </summary>
    public interface IGhCardController
    {
        /// <summary>
        /// A card was inserted.
        /// </summary>
        event EventHandler<GhCardInsertedEventArgs> CurrentEasyCardInserted;

        /// <summary>
        /// The optimization of a card ended.
        /// </summary>
        event EventHandler<GhCardOptimizeCompletedEventArgs> CurrentEasyCardOptimizeCompleted;

        /// <summary>
        /// The device source changed away from Gateshead.
        /// </summary>
        event EventHandler<GhDeviceSourceChangedEventArgs> CurrentDeviceSourceChanged;

        /// <summary>
        /// A Gateshead device source was detected.
        /// </summary>
        event EventHandler<GhDeviceSourceDetectedEventArgs> CurrentDeviceSourceDetected;

        /// <summary>
        /// True while a card is inserted.
        /// </summary>
        bool CardInserted { get; }

        /// <summary>
        /// Checks that a Gateshead sequence can run.
        /// </summary>
        /// <returns>Empty when it can, otherwise why not.</returns>
        Task<string> Validate();

        /// <summary>
        /// True while the Gateshead is not ready to run rows: no card is in the reader.
        /// </summary>
        Task<bool> HasUnreadyGateshead();
    }
}
