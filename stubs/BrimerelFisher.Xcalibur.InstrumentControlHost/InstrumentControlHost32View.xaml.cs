// Stand-in for the instrument-control host's panel (not available here); see README.md.
namespace BrimerelFisher.Xcalibur.InstrumentControlHost
{
    /// <summary>
    /// The view of <see cref="InstrumentControlHost32ViewModel"/>: the status controls it hosts.
    /// </summary>
    public partial class InstrumentControlHost32View
    {
        /// <summary>
        /// Creates the view.
        /// </summary>
        public InstrumentControlHost32View()
        {
            InitializeComponent();
        }
    }
}
