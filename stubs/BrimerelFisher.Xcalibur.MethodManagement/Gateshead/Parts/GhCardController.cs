// Stand-in for the Gateshead card controller (not available here); see README.md.
// Plain stand-in: it keeps whether a card is inserted and raises its events when the public
// simulation methods are called, as the card reader would on its own.
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.GhCard.Events;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;

namespace BrimerelFisher.Xcalibur.Gateshead.Parts
{
    /// <summary>
    /// Watches the Gateshead card slots and the device source.
    /// </summary>
    [Export(typeof(IGhCardController))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class GhCardController : IGhCardController
    {
        /// <inheritdoc />
        public event EventHandler<GhCardInsertedEventArgs> CurrentEasyCardInserted;

        /// <inheritdoc />
        public event EventHandler<GhCardOptimizeCompletedEventArgs> CurrentEasyCardOptimizeCompleted;

        /// <inheritdoc />
        public event EventHandler<GhDeviceSourceChangedEventArgs> CurrentDeviceSourceChanged;

        /// <inheritdoc />
        public event EventHandler<GhDeviceSourceDetectedEventArgs> CurrentDeviceSourceDetected;

        /// <inheritdoc />
        public bool CardInserted { get; private set; }

        /// <summary>
        /// A Gateshead sequence can run only while a card is inserted.
        /// </summary>
        public Task<string> Validate()
        {
            return Task.FromResult(CardInserted ? string.Empty : "No Gateshead card is inserted.");
        }

        /// <summary>
        /// Simulation: a card is inserted; raises <see cref="CurrentEasyCardInserted"/>.
        /// </summary>
        /// <inheritdoc />
        public Task<bool> HasUnreadyGateshead()
        {
            return Task.FromResult(!CardInserted);
        }

        public void InsertCard(GhCardInsertedEventArgs e)
        {
            CardInserted = true;
            CurrentEasyCardInserted?.Invoke(this, e);
        }

        /// <summary>
        /// Simulation: the card is taken out.
        /// </summary>
        public void RemoveCard()
        {
            CardInserted = false;
        }

        /// <summary>
        /// Simulation: the optimization of a card ends; raises <see cref="CurrentEasyCardOptimizeCompleted"/>.
        /// </summary>
        public void CompleteOptimization(GhCardOptimizeCompletedEventArgs e)
        {
            CurrentEasyCardOptimizeCompleted?.Invoke(this, e);
        }

        /// <summary>
        /// Simulation: the device source changes away from Gateshead; raises <see cref="CurrentDeviceSourceChanged"/>.
        /// </summary>
        public void ChangeDeviceSource(GhDeviceSourceChangedEventArgs e)
        {
            CurrentDeviceSourceChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Simulation: a Gateshead device source is detected; raises <see cref="CurrentDeviceSourceDetected"/>.
        /// </summary>
        public void DetectDeviceSource(GhDeviceSourceDetectedEventArgs e)
        {
            CurrentDeviceSourceDetected?.Invoke(this, e);
        }
    }
}
