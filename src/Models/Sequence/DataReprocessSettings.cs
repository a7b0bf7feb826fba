/*
 * Carries the row range and the on/off switches for each qualitative, quantitative, summary,
 * report and sample-information step of a reprocessing run over a sequence.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Models.Sequence
{
    internal class DataReprocessSettings
    {
        #region Public Properties

        public int EndRowNumber { get; set; }

        public bool IsProgramsChecked { get; set; }

        public bool QualLibrarySearchOn { get; set; }

        public bool QualPeakDetectOn { get; set; }

        public bool QualSpectrumEnhancementOn { get; set; }

        public bool QuanCalibrationOn { get; set; }

        public bool QuanPeakDetectOn { get; set; }

        public bool QuanQuantitationOn { get; set; }

        public bool QuantitativeSummaryOn { get; set; }

        public bool ReplaceSampleInfoOn { get; set; }

        public bool SampleReportsOn { get; set; }

        /// <summary>
        /// Nothing here orders or bounds this against EndRowNumber; callers set both.
        /// </summary>
        public int StartRowNumber { get; set; }

        public bool SummaryReportsOn { get; set; }

        #endregion
    }
}
