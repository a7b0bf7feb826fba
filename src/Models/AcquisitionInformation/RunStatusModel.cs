namespace BrimerelFisher.Xcalibur.HomePage.Models.AcquisitionInformation
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Model to maintain run status for sequence started scenario
    /// </summary>
    internal class RunStatusModel
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RunStatusModel"/> class.
        /// </summary>
        public RunStatusModel()
        {
            // Both collections are created here and have no setter, so they are never null.
            RunStatus = new Dictionary<string, ConfigDeviceStatus>();
            AbortedSampleGuid = new List<Guid>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the Run status.
        /// </summary>
        /// <returns>status dictionary</returns>
        public Dictionary<string, ConfigDeviceStatus> RunStatus { get; }

        /// <summary>
        /// Guids of samples that were aborted during the run.
        /// </summary>
        public List<Guid> AbortedSampleGuid { get; }

        #endregion
    }
}
