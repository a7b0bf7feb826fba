// Stand-in for the localized strings of the instrument software (not available here): the texts
// are read from the resource file of the same name; see README.md.
using System.Globalization;
using System.Resources;

namespace BrimerelFisher.Xcalibur.Localization
{
    /// <summary>
    /// The localized texts of the audit trail.
    /// </summary>
    public static class AuditTrailStrings
    {
        /// <summary>
        /// The resources the texts are read from.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(AuditTrailStrings).FullName, typeof(AuditTrailStrings).Assembly);

        /// <summary>
        /// The culture the texts are read for; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string AcqRunSamplesEventName => Get(nameof(AcqRunSamplesEventName));

        public static string AnalysisPauseEventName => Get(nameof(AnalysisPauseEventName));

        public static string AnalysisStartEventName => Get(nameof(AnalysisStartEventName));

        public static string AnalysisStopEventName => Get(nameof(AnalysisStopEventName));

        public static string AuditFailureWhileLoggingEvents => Get(nameof(AuditFailureWhileLoggingEvents));

        public static string AutoDeviceOnAllDevices => Get(nameof(AutoDeviceOnAllDevices));

        public static string AxADS => Get(nameof(AxADS));

        public static string AxApplicationStarted => Get(nameof(AxApplicationStarted));

        public static string AxBackgroundExclusion => Get(nameof(AxBackgroundExclusion));

        public static string AxDeepScan => Get(nameof(AxDeepScan));

        public static string AxDefaultAlgorithmSelected => Get(nameof(AxDefaultAlgorithmSelected));

        public static string AxExportExperiment => Get(nameof(AxExportExperiment));

        public static string AxIPE => Get(nameof(AxIPE));

        public static string AxImportExperiment => Get(nameof(AxImportExperiment));

        public static string AxLegacyAlgorithmName => Get(nameof(AxLegacyAlgorithmName));

        public static string AxMethodFileName => Get(nameof(AxMethodFileName));

        public static string AxMixedMode => Get(nameof(AxMixedMode));

        public static string AxNewAlgorithmName => Get(nameof(AxNewAlgorithmName));

        public static string AxOpenedExperiment => Get(nameof(AxOpenedExperiment));

        public static string AxOpenedMethodFile => Get(nameof(AxOpenedMethodFile));

        public static string AxSavedSequencefile => Get(nameof(AxSavedSequencefile));

        public static string AxSubmitExperiment => Get(nameof(AxSubmitExperiment));

        public static string BatchReprocessCalibration => Get(nameof(BatchReprocessCalibration));

        public static string BatchReprocessLibrarySearch => Get(nameof(BatchReprocessLibrarySearch));

        public static string BatchReprocessPrintSampleReports => Get(nameof(BatchReprocessPrintSampleReports));

        public static string BatchReprocessPrintSummaryReports => Get(nameof(BatchReprocessPrintSummaryReports));

        public static string BatchReprocessProcessRows => Get(nameof(BatchReprocessProcessRows));

        public static string BatchReprocessQualPeak => Get(nameof(BatchReprocessQualPeak));

        public static string BatchReprocessQualProcessing => Get(nameof(BatchReprocessQualProcessing));

        public static string BatchReprocessQuanPeak => Get(nameof(BatchReprocessQuanPeak));

        public static string BatchReprocessQuanProcessing => Get(nameof(BatchReprocessQuanProcessing));

        public static string BatchReprocessQuanSummary => Get(nameof(BatchReprocessQuanSummary));

        public static string BatchReprocessQuantitation => Get(nameof(BatchReprocessQuantitation));

        public static string BatchReprocessReplaceSampleInfo => Get(nameof(BatchReprocessReplaceSampleInfo));

        public static string BatchReprocessReports => Get(nameof(BatchReprocessReports));

        public static string BatchReprocessRunPrograms => Get(nameof(BatchReprocessRunPrograms));

        public static string BatchReprocessSpectrum => Get(nameof(BatchReprocessSpectrum));

        public static string BatchReprocessedEventName => Get(nameof(BatchReprocessedEventName));

        public static string ChangeDeviceMode => Get(nameof(ChangeDeviceMode));

        public static string CreatedSequencefile => Get(nameof(CreatedSequencefile));

        public static string DeleteRowEventName => Get(nameof(DeleteRowEventName));

        public static string DeleteRowsEventName => Get(nameof(DeleteRowsEventName));

        public static string DeviceModeOff => Get(nameof(DeviceModeOff));

        public static string DeviceModeOn => Get(nameof(DeviceModeOn));

        public static string DeviceModeStandby => Get(nameof(DeviceModeStandby));

        public static string ExportSequenceEventName => Get(nameof(ExportSequenceEventName));

        public static string FileNameComment => Get(nameof(FileNameComment));

        public static string InsertRowEventName => Get(nameof(InsertRowEventName));

        public static string NewSequenceCreatedEventName => Get(nameof(NewSequenceCreatedEventName));

        public static string OpenSeqFileEventName => Get(nameof(OpenSeqFileEventName));

        public static string RestartAcquisitionService => Get(nameof(RestartAcquisitionService));

        public static string RestartAcqusitionServiceClearQueue => Get(nameof(RestartAcqusitionServiceClearQueue));

        public static string SaveWithValidationErrorsOff => Get(nameof(SaveWithValidationErrorsOff));

        public static string SaveWithValidationErrorsOn => Get(nameof(SaveWithValidationErrorsOn));

        public static string SavedSequenceFile => Get(nameof(SavedSequenceFile));

        public static string SequenceFileName => Get(nameof(SequenceFileName));

        public static string TurnAllDevicesOff => Get(nameof(TurnAllDevicesOff));

        public static string TurnAllDevicesOn => Get(nameof(TurnAllDevicesOn));

        public static string TurnAllDevicesStandby => Get(nameof(TurnAllDevicesStandby));

        private static string Get(string name) => ResourceManager.GetString(name, Culture);
    }
}
