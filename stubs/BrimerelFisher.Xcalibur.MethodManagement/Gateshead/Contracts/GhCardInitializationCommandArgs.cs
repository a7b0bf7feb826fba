// Stand-in for the Gateshead contracts (not available here); see README.md.
namespace BrimerelFisher.Xcalibur.Gateshead.Contracts
{
    /// <summary>
    /// The parameter of the command that opens the initialization of a Gateshead card.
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

        /// <summary>
        /// The card slot, "1" or "2"; empty when not known.
        /// </summary>
        public string CardId { get; }

        /// <summary>
        /// True to ask the user before the initialization opens.
        /// </summary>
        public bool PromptUser { get; }

        /// <summary>
        /// True to warn the user when an acquisition runs.
        /// </summary>
        public bool CheckAcquisition { get; }
    }
}
