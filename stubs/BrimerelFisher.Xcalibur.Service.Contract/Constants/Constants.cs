// Stand-in for the constants of the service contracts (not available here); see README.md.
using System;

namespace BrimerelFisher.Xcalibur.Service.Contract.Constants
{
    /// <summary>
    /// The kind of virtual autosampler a configuration stands for.
    /// </summary>
    public enum VirtualAutosamplerType
    {
        /// <summary>
        /// No virtual autosampler: the configured one is used.
        /// </summary>
        None,
        Vanquish,
        OVA,
        TandemAuto,
        NoHardware,

        /// <summary>
        /// The configuration the system starts with, before an autosampler is set up.
        /// </summary>
        StartingConfig
    }

    /// <summary>
    /// What happened to a file, as the audit trail records it.
    /// </summary>
    [Flags]
    public enum FileTrackingStatus
    {
        None = 0,
        New = 1,
        Updated = 2,
        Modified = 4,
        Overwritten = 8,
        Completed = 16,
        Admin = 32
    }

    /// <summary>
    /// The commands whose controls are shown by permission; each value is the command's permission id.
    /// </summary>
    public enum CommandNameGuid : uint
    {
        StartAnalysis = 32859
    }
}
