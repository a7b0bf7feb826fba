/*
 * Describes one plotted chromatogram trace: its three-array data, a trace number, main and top
 * titles, the source device and the units of its data.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    using BrimerelFisher.CommonCore.Data.Business;
    using BrimerelFisher.CommonCore.PlotCore.Models;

    public class Trace
    {
        #region Public Properties

        public TraceWithThreeArrays TraceArray { get; set; }

        public int TraceNumber { get; set; }

        public string Title { get; set; }

        public string TopTitle { get; set; }

        public Device Device { get; set; }

        public string DataUnits { get; set; }

        #endregion
    }
}
