// Stand-in for the instrument-control host (not available here); see README.md.
// Plain stand-in: no dialog is shown. It keeps the selection it is given; the user's answer to the
// next dialog is set beforehand with the public ChooseVials method (no answer: the user cancels).
using System.ComponentModel.Composition;
using System.Drawing;

namespace BrimerelFisher.Xcalibur.InstrumentControlHost
{
    /// <summary>
    /// The vial selection dialog of the autosampler.
    /// </summary>
    [Export(typeof(IAutoSamplerHostProxy))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class AutoSamplerHostProxy : IAutoSamplerHostProxy
    {
        private string[] _chosenVialPositions;
        private int[] _chosenVialTypes;
        private string _chosenTrayName;
        private bool _hasChoice;

        /// <inheritdoc />
        public string ErrorMessage { get; private set; } = string.Empty;

        /// <summary>
        /// The vial positions the last dialog started from.
        /// </summary>
        public string[] OfferedVialPositions { get; private set; }

        /// <summary>
        /// The vial types the last dialog started from.
        /// </summary>
        public int[] OfferedVialTypes { get; private set; }

        /// <summary>
        /// The tray the last dialog started from.
        /// </summary>
        public string OfferedTrayName { get; private set; }

        /// <summary>
        /// The autosampler of the last dialog.
        /// </summary>
        public string AutosamplerName { get; private set; }

        /// <summary>
        /// Where the last dialog opened.
        /// </summary>
        public Point DialogPosition { get; private set; }

        /// <summary>
        /// Simulation: what the user selects in the next dialog.
        /// </summary>
        public void ChooseVials(string[] vialPositions, int[] vialTypes, string trayName)
        {
            _chosenVialPositions = vialPositions;
            _chosenVialTypes = vialTypes;
            _chosenTrayName = trayName;
            _hasChoice = true;
        }

        /// <summary>
        /// Keeps the given selection and answers with the user's choice, if one was made; without
        /// an autosampler name there is no dialog and an error.
        /// </summary>
        public bool VialSelection(ref string[] vialPositions, ref int[] vialTypes, ref string trayName, string autosamplerName, Point position)
        {
            OfferedVialPositions = vialPositions;
            OfferedVialTypes = vialTypes;
            OfferedTrayName = trayName;
            AutosamplerName = autosamplerName;
            DialogPosition = position;

            if (string.IsNullOrWhiteSpace(autosamplerName))
            {
                ErrorMessage = "No autosampler is configured.";
                return false;
            }

            ErrorMessage = string.Empty;
            if (!_hasChoice)
            {
                return false;
            }

            vialPositions = _chosenVialPositions;
            vialTypes = _chosenVialTypes;
            trayName = _chosenTrayName;
            _hasChoice = false;
            return true;
        }
    }
}
