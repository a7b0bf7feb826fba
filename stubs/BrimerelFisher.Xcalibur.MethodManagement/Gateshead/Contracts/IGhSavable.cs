// Stand-in for the Gateshead contracts (not available here); see README.md.
namespace BrimerelFisher.Xcalibur.Gateshead.Contracts
{
    /// <summary>
    /// A view that saves its changes itself when the device source switches to or from Gateshead.
    /// </summary>
    public interface IGhSavable
    {
        /// <summary>
        /// Offers to save before the switch.
        /// </summary>
        /// <param name="switchToGh">true when the switch goes to the Gateshead source.</param>
        /// <returns>true when the switch must not go on.</returns>
        bool SaveByGhSourceChange(bool switchToGh);
    }
}
