namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.AcquisitionQueue
{
    /// <summary>
    /// What changed on the acquisition service, and so which part of the queue tree is refreshed.
    /// </summary>
    internal enum AcquisitionQueueUpdateType
    {
        /// <summary>
        /// Sequences were added to or removed from the queue.
        /// </summary>
        ListChanged,

        /// <summary>
        /// Samples of a sequence were added or removed.
        /// </summary>
        SampleChanged,

        /// <summary>
        /// An injection of a sample started or ended.
        /// </summary>
        SampleStatusChanged,

        /// <summary>
        /// The acquisition of a sample completed or failed.
        /// </summary>
        SampleIsInAcquiring
    }
}
