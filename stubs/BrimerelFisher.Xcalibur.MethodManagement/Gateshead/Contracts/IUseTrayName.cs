// Stand-in for the Gateshead contracts (not available here); see README.md.
namespace BrimerelFisher.Xcalibur.Gateshead.Contracts
{
    /// <summary>
    /// A view that runs on an autosampler tray chosen by the user.
    /// </summary>
    public interface IUseTrayName
    {
        /// <summary>
        /// Takes the tray the user chose.
        /// </summary>
        /// <param name="selectedTrayName">The chosen tray.</param>
        /// <param name="isDirty">true when the user confirmed the choice.</param>
        void UpdateTrayInfo(string selectedTrayName, bool isDirty);
    }
}
