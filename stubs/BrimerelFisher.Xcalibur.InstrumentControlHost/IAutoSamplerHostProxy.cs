// Stand-in for the instrument-control host (not available here); see README.md.
using System.Drawing;

namespace BrimerelFisher.Xcalibur.InstrumentControlHost
{
    /// <summary>
    /// Shows the vial selection dialog of the autosampler in the instrument-control host.
    /// </summary>
    public interface IAutoSamplerHostProxy
    {
        /// <summary>
        /// The error of the last selection; empty when there was none.
        /// </summary>
        string ErrorMessage { get; }

        /// <summary>
        /// Lets the user select vials of the autosampler, starting from the given selection.
        /// </summary>
        /// <param name="vialPositions">The selected vial positions; replaced by the user's selection.</param>
        /// <param name="vialTypes">The types of the selected vials; replaced by the user's selection.</param>
        /// <param name="trayName">The tray; replaced by the user's tray.</param>
        /// <param name="autosamplerName">The configured autosampler device.</param>
        /// <param name="position">Where on the screen the dialog opens.</param>
        /// <returns>true when the user confirmed a selection.</returns>
        bool VialSelection(ref string[] vialPositions, ref int[] vialTypes, ref string trayName, string autosamplerName, Point position);
    }
}
