/*
 * Collects a scan and its heading details and converts them into a SpectrumDisplayModel, choosing
 * mass precision from the device and the scan's mass analyzer.
 */
using BrimerelFisher.Xcalibur.HomePage.Services;

namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    using BrimerelFisher.CommonCore.Data.Business;
    using BrimerelFisher.CommonCore.Data.FilterEnums;
    using BrimerelFisher.CommonCore.Data.Interfaces;
    using BrimerelFisher.CommonCore.PlotCore;

    internal class SpectrumGraphItems
    {
        #region Public Properties

        public SpectrumDisplayModel ToSpectrumDisplayModel()
        {
            // For MS data the precision comes from the scan event's analyzer, falling back to
            // MassAnalyzerType.Any when ScanEvent is null; any other device gets a fixed
            // MassPrecision of 1.
            var precision = Device == Device.MS
                ? PrecisionSettings.FromAnalyzer(ScanEvent?.MassAnalyzer ?? MassAnalyzerType.Any)
                : new PrecisionSettings()
                {
                    MassPrecision = 1
                };

            // ScanToPlot must be set before this call, since its ScanNumber is read while building
            // the result; the other values are copied across unchanged.
            return new SpectrumDisplayModel()
            {
                Scan = ScanToPlot,
                PathForHeading = PathForHeading,
                RtForHeading = RtForHeading,
                FilterForHeading = FilterForHeading,
                ScanNumber = ScanToPlot.ScanNumber,
                PrecisionData = precision,
                DeviceType = Device,
                FilterStyle = FilterStyle
            };
        }

        public GraphicsScan ScanToPlot { get; set; }

        public string PathForHeading { get; set; }

        public double RtForHeading { get; set; }

        /// <summary>
        /// Gets or sets FilterForHeading.
        /// </summary>
        public string FilterForHeading { get; set; }

        public Device Device { get; set; }

        /// <summary>
        /// Only consulted when Device is MS, and may be null.
        /// </summary>
        public IScanEvent ScanEvent { get; set; }

        public FilterMode FilterStyle { get; set; }

        #endregion
    }
}
