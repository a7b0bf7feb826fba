/*
 * Collects the batch reprocess checkbox states and row range, and turns them into audit trail
 * items and a DataReprocessSettings object. The audit items record each checkbox exactly as set,
 * while the reprocess settings enable a sub-option only when its group checkbox (quan, qual or
 * reports) is also on. Row numbers can be set from outside but are read only inside the two
 * conversions.
 */
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel.Auditing;

namespace BrimerelFisher.Xcalibur.HomePage.Models.Sequence
{
    internal class BatchReprocessSettings
    {
        private int _endRowNumber;
        private int _startRowNumber;

        /// <summary>
        /// A new instance starts with quan processing and both peak detection options on, and every
        /// other flag off.
        /// </summary>
        public BatchReprocessSettings()
        {
            UseQuanChecked = true;
            IsQuanPeakDetectionIntegrationChecked = true;
            IsQualPeakDetectionIntegrationChecked = true;
        }

        /// <summary>
        /// The getter is private, so the row range is readable only through the two conversion
        /// methods.
        /// </summary>
        public int EndRowNumber
        {
            private get { return _endRowNumber; }
            set { _endRowNumber = value; }
        }

        public bool IsAdvOptReplaceSampleInfoChecked { get; set; }

        public bool IsCreateQuanSummarySpreadSheetChecked { get; set; }

        public bool IsPrintSampleReportsChecked { get; set; }

        public bool IsPrintSummaryReportsChecked { get; set; }

        public bool IsProgramsChecked { get; set; }

        public bool IsQuanPeakDetectionIntegrationChecked { get; set; }

        public bool IsQualLibrarySearchChecked { get; set; }

        public bool IsQualPeakDetectionIntegrationChecked { get; set; }

        public bool IsQualSpectrumEnhancementChecked { get; set; }

        public bool IsQuanCalibrationChecked { get; set; }

        public bool IsQuanQuantitation { get; set; }

        public bool IsQuanSummaryEnabled { get; set; }

        /// <summary>
        /// Sample info replacement counts as on only when the advanced checkbox is set and at least
        /// one enabling peak or calibration step is active.
        /// </summary>
        public bool ReplaceSampleInfoOn => ReplaceSampleInfoEnabled && IsAdvOptReplaceSampleInfoChecked;

        public int StartRowNumber
        {
            private get { return _startRowNumber; }
            set { _startRowNumber = value; }
        }

        public bool UseQualChecked { get; set; }

        public bool UseQuanChecked { get; set; }

        public bool UseReportsChecked { get; set; }

        private bool QualPeakDetectOn => UseQualChecked && IsQualPeakDetectionIntegrationChecked;

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this reads as (quan on and (peak or
        /// calibration)) or qual peak detection on. For example, quan off, qual on and qual peak on
        /// still enables it.
        /// </summary>
        private bool ReplaceSampleInfoEnabled => UseQuanChecked && (IsQuanPeakDetectionIntegrationChecked || IsQuanCalibrationChecked) || QualPeakDetectOn;

        /// <summary>
        /// The row entry shows a single number such as "5" when start equals end, and a range such
        /// as "3-7" otherwise. The remaining items log the raw checkbox values, so a sub-option
        /// checked under a disabled group is still audited as yes.
        /// </summary>
        public AuditItem[] ToAuditHistoryItems()
        {
            return new[]
            {
                (StartRowNumber == EndRowNumber
                    ? new AuditItem(AuditTrailStrings.BatchReprocessProcessRows, string.Format("{0}", StartRowNumber), "Edit")
                    : new AuditItem(AuditTrailStrings.BatchReprocessProcessRows, string.Format("{0}-{1}", StartRowNumber, EndRowNumber), "Edit")),

                AuditItem.ModifyYesNo(AuditTrailStrings.BatchReprocessQuanProcessing, UseQuanChecked),

                AuditItem.ModifyYesNo(AuditTrailStrings.BatchReprocessQuanPeak, IsQuanPeakDetectionIntegrationChecked),

                AuditItem.ModifyYesNo(AuditTrailStrings.BatchReprocessCalibration, IsQuanCalibrationChecked),

                AuditItem.ModifyYesNo(AuditTrailStrings.BatchReprocessQuantitation, IsQuanQuantitation),

                AuditItem.ModifyYesNo(AuditTrailStrings.BatchReprocessQualProcessing, UseQualChecked),

                AuditItem.ModifyYesNo(AuditTrailStrings.BatchReprocessQualPeak, IsQualPeakDetectionIntegrationChecked),

                AuditItem.ModifyYesNo(AuditTrailStrings.BatchReprocessSpectrum, IsQualSpectrumEnhancementChecked),

                AuditItem.ModifyYesNo(AuditTrailStrings.BatchReprocessLibrarySearch, IsQualLibrarySearchChecked),

                AuditItem.ModifyYesNo(AuditTrailStrings.BatchReprocessReports, UseReportsChecked),

                AuditItem.ModifyYesNo(AuditTrailStrings.BatchReprocessPrintSampleReports, IsPrintSampleReportsChecked),

                AuditItem.ModifyYesNo(AuditTrailStrings.BatchReprocessPrintSummaryReports, IsPrintSummaryReportsChecked),

                AuditItem.ModifyYesNo(AuditTrailStrings.BatchReprocessRunPrograms, IsProgramsChecked),

                AuditItem.ModifyYesNo(AuditTrailStrings.BatchReprocessQuanSummary, IsCreateQuanSummarySpreadSheetChecked),

                AuditItem.ModifyYesNo(AuditTrailStrings.BatchReprocessReplaceSampleInfo, IsAdvOptReplaceSampleInfoChecked)
            };
        }

        /// <summary>
        /// Each sub-option is ANDed with its group flag. For example, with UseQuanChecked false all
        /// three quan flags come out false whatever their checkboxes say. IsProgramsChecked passes
        /// through unchanged, and the quan summary is gated by IsQuanSummaryEnabled instead.
        /// </summary>
        public DataReprocessSettings ToDataReprocessSettings()
        {
            return new DataReprocessSettings
            {
                EndRowNumber = EndRowNumber,
                StartRowNumber = StartRowNumber,
                QuanPeakDetectOn = UseQuanChecked && IsQuanPeakDetectionIntegrationChecked,
                QuanCalibrationOn = UseQuanChecked && IsQuanCalibrationChecked,
                QuanQuantitationOn = UseQuanChecked && IsQuanQuantitation,
                QualPeakDetectOn = UseQualChecked && IsQualPeakDetectionIntegrationChecked,
                QualSpectrumEnhancementOn = UseQualChecked && IsQualSpectrumEnhancementChecked,
                QualLibrarySearchOn = UseQualChecked && IsQualLibrarySearchChecked,
                SampleReportsOn = UseReportsChecked && IsPrintSampleReportsChecked,
                SummaryReportsOn = UseReportsChecked && IsPrintSummaryReportsChecked,
                IsProgramsChecked = IsProgramsChecked,
                QuantitativeSummaryOn = IsQuanSummaryEnabled && IsCreateQuanSummarySpreadSheetChecked,
                ReplaceSampleInfoOn = ReplaceSampleInfoOn
            };
        }
    }
}
