// Stand-in for the Gateshead card models of the instrument software (not available here); see
// README.md.
using System;

namespace Brimerel.Xcalibur.Common.Models.GhCard
{
    /// <summary>
    /// The state of the LC optimization of a Gateshead card.
    /// </summary>
    public enum LcOptimizeState
    {
        None,
        Failure,
        Timeout
    }

    /// <summary>
    /// The state of the MS optimization of a Gateshead card.
    /// </summary>
    public enum MsOptimizeState
    {
        None,
        StabilizationStart,
        Failure,
        Timeout
    }

    /// <summary>
    /// The optimization state of a Gateshead card.
    /// </summary>
    public class GhCardStatus
    {
        public bool IsOptimized { get; set; }

        public LcOptimizeState LcOptimizeState { get; set; }

        public MsOptimizeState MsOptimizeState { get; set; }

        /// <summary>
        /// The MS state before the current one, to tell where the optimization stopped.
        /// </summary>
        public MsOptimizeState PreviousMsOptimizeState { get; set; }
    }

    /// <summary>
    /// The parameter of the command that opens the card initialization.
    /// </summary>
    public class GhCardInitializationCommandArgs
    {
        /// <summary>
        /// Creates the parameter.
        /// </summary>
        public GhCardInitializationCommandArgs(string cardId, bool promptUser, bool checkAcquisition)
        {
            CardId = cardId;
            PromptUser = promptUser;
            CheckAcquisition = checkAcquisition;
        }

        public string CardId { get; }

        /// <summary>
        /// True to ask the user before the initialization opens.
        /// </summary>
        public bool PromptUser { get; }

        /// <summary>
        /// True to warn the user when an acquisition is running.
        /// </summary>
        public bool CheckAcquisition { get; }
    }
}

namespace Brimerel.Xcalibur.Common.Models.GhCard.Events
{
    /// <summary>
    /// A Gateshead card was inserted.
    /// </summary>
    public class GhCardInsertedEventArgs : EventArgs
    {
        public string CardId { get; set; }
    }

    /// <summary>
    /// The optimization of a Gateshead card ended.
    /// </summary>
    public class GhCardOptimizeCompletedEventArgs : EventArgs
    {
        public string CardId { get; set; }

        public GhCardStatus Status { get; set; }
    }

    /// <summary>
    /// The device source changed from Gateshead to another source.
    /// </summary>
    public class GhDeviceSourceChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A Gateshead device source was detected.
    /// </summary>
    public class GhDeviceSourceDetectedEventArgs : EventArgs
    {
    }
}
