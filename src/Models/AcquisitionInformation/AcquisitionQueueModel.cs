namespace BrimerelFisher.Xcalibur.HomePage.Models.AcquisitionInformation
{
    using System;
    using System.Collections.Generic;

    using Brimerel.Xcalibur.Common.Models.SequenceData.Models;

    /// <summary>
    /// Acquisition queue model
    /// </summary>
    internal class AcquisitionQueueModel
    {
        #region Fields

        /// <summary>
        /// Queue key is Sample guid,
        /// status is status from the instrument
        /// </summary>
        private readonly Dictionary<Guid, AcquisitionSequenceInfo> _seqQueueStatus;

        /// <summary>
        /// Queue of sample/vial guids (as seen by the acquisition service),
        /// to track the progress of the batch.
        /// </summary>
        private readonly List<Guid> _seqQueueGuids;

        #endregion

        #region Constructors and Destructors

        public AcquisitionQueueModel()
        {
            _seqQueueGuids = new List<Guid>();
            _seqQueueStatus = new Dictionary<Guid, AcquisitionSequenceInfo>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Callers change this dictionary in place. Keep it in step with SequenceQueueGuids.
        /// </summary>
        public Dictionary<Guid, AcquisitionSequenceInfo> SequenceQueueStatus
        {
            get
            {
                return _seqQueueStatus;
            }
        }

        /// <summary>
        /// Both collections are readonly and exposed directly, so callers change them in place and
        /// never replace them.
        /// </summary>
        public List<Guid> SequenceQueueGuids => _seqQueueGuids;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Clear all of the lists (the data queue)
        /// </summary>
        public void ClearAll()
        {
            // Both collections are cleared together, so no status entry outlives its guid in the
            // queue.
            SequenceQueueGuids.Clear();
            SequenceQueueStatus.Clear();
        }

        #endregion
    }
}
