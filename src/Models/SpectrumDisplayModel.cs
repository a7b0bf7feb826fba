/*
 * Holds what a spectrum plot needs: the scan to draw, heading text for path, retention time and
 * filter, the scan number, device, filter mode and precision settings.
 */
using BrimerelFisher.Xcalibur.HomePage.Services;

namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    using BrimerelFisher.CommonCore.Data.Business;
    using BrimerelFisher.CommonCore.PlotCore;

    public class SpectrumDisplayModel
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets Graphics scan
        /// </summary>
        public GraphicsScan Scan { get; set; }

        public string PathForHeading { get; set; }

        public double RtForHeading { get; set; }        

        public string FilterForHeading { get; set; }

        public int ScanNumber { get; set; }

        public bool TimedDataUpdate { get; set; }

        /// <summary>
        /// Only code in this assembly can set it; SpectrumGraphItems fills it when building the
        /// model.
        /// </summary>
        public PrecisionSettings PrecisionData { get; internal set; }

        public Device DeviceType { get; set; }
        public FilterMode FilterStyle { get; set; }

        #endregion
    }
}
