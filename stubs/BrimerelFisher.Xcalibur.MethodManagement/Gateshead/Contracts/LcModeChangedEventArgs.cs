// Stand-in for the Gateshead contracts (not available here); see README.md.
using System;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.GhInfoCapability;

namespace BrimerelFisher.Xcalibur.Gateshead.Contracts
{
    /// <summary>
    /// The user chose another LC mode.
    /// </summary>
    public class LcModeChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments.
        /// </summary>
        public LcModeChangedEventArgs(GhRunMode runMode)
        {
            RunMode = runMode;
        }

        /// <summary>
        /// The chosen run mode.
        /// </summary>
        public GhRunMode RunMode { get; }
    }
}
