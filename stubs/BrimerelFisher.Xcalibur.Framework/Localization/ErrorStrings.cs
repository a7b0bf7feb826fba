// Stand-in for the localized strings of the instrument software (not available here): the texts
// are read from the resource file of the same name; see README.md.
using System.Globalization;
using System.Resources;

namespace BrimerelFisher.Xcalibur.Localization
{
    /// <summary>
    /// The localized texts of the error.
    /// </summary>
    public static class ErrorStrings
    {
        /// <summary>
        /// The resources the texts are read from.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(ErrorStrings).FullName, typeof(ErrorStrings).Assembly);

        /// <summary>
        /// The culture the texts are read for; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string AboutBoxReportAnIssueError => Get(nameof(AboutBoxReportAnIssueError));

        public static string AcqXSubmitError => Get(nameof(AcqXSubmitError));

        public static string AcquisitionSampleFailedError => Get(nameof(AcquisitionSampleFailedError));

        public static string AcqxExport_DefaultExportError => Get(nameof(AcqxExport_DefaultExportError));

        public static string AcqxImport_DefaultImportError => Get(nameof(AcqxImport_DefaultImportError));

        public static string BatchReprocessRowsEndMaxError => Get(nameof(BatchReprocessRowsEndMaxError));

        public static string BatchReprocessRowsRangeError => Get(nameof(BatchReprocessRowsRangeError));

        public static string BatchReprocessRowsStartMaxError => Get(nameof(BatchReprocessRowsStartMaxError));

        public static string BatchReprocessSettingsErrorTitle => Get(nameof(BatchReprocessSettingsErrorTitle));

        public static string CheckStorageFolderAndExpName => Get(nameof(CheckStorageFolderAndExpName));

        public static string DataRangeMinGreaterThanMax => Get(nameof(DataRangeMinGreaterThanMax));

        public static string DisplayOptionsEmptyRangeError => Get(nameof(DisplayOptionsEmptyRangeError));

        public static string DisplayOptionsTICEmptyError => Get(nameof(DisplayOptionsTICEmptyError));

        public static string DoubleRangeValueOutOfRange => Get(nameof(DoubleRangeValueOutOfRange));

        public static string ErrorSavingAxSequenceFile => Get(nameof(ErrorSavingAxSequenceFile));

        public static string HTMLError => Get(nameof(HTMLError));

        public static string ImportExportSequenceInvalidSampleTypeError => Get(nameof(ImportExportSequenceInvalidSampleTypeError));

        public static string ImportExportSequenceInvalidSyntaxLineFieldError => Get(nameof(ImportExportSequenceInvalidSyntaxLineFieldError));

        public static string InjectionError => Get(nameof(InjectionError));

        public static string InjectionErrorWithGroup => Get(nameof(InjectionErrorWithGroup));

        public static string InstrumentInfoError => Get(nameof(InstrumentInfoError));

        public static string InstrumentIsBrokenError => Get(nameof(InstrumentIsBrokenError));

        public static string InstrumentIsBusyError => Get(nameof(InstrumentIsBusyError));

        public static string InstrumentIsNotReadyError => Get(nameof(InstrumentIsNotReadyError));

        public static string InstrumentMultipleStartError => Get(nameof(InstrumentMultipleStartError));

        public static string InstrumentMustSelectError => Get(nameof(InstrumentMustSelectError));

        public static string InstrumentNotOnError => Get(nameof(InstrumentNotOnError));

        public static string InstrumentStartMustInUseError => Get(nameof(InstrumentStartMustInUseError));

        public static string NewSequenceBaseFileNameCarriageError => Get(nameof(NewSequenceBaseFileNameCarriageError));

        public static string NewSequenceBaseFileNameInvalidError => Get(nameof(NewSequenceBaseFileNameInvalidError));

        public static string NewSequenceBaseFileNamePeriodError => Get(nameof(NewSequenceBaseFileNamePeriodError));

        public static string NewSequenceBaseFileNameSpaceError => Get(nameof(NewSequenceBaseFileNameSpaceError));

        public static string NewSequenceCalibrationDirectoryNotExistError => Get(nameof(NewSequenceCalibrationDirectoryNotExistError));

        public static string NewSequenceCalibrationFileError => Get(nameof(NewSequenceCalibrationFileError));

        public static string NewSequenceDialogInitError => Get(nameof(NewSequenceDialogInitError));

        public static string NewSequenceInstrumentMethodNotExistError => Get(nameof(NewSequenceInstrumentMethodNotExistError));

        public static string NewSequenceMaximumRowsError => Get(nameof(NewSequenceMaximumRowsError));

        public static string NewSequenceMaximumVialsError => Get(nameof(NewSequenceMaximumVialsError));

        public static string NewSequenceNoProcessingMethodForCalibrationError => Get(nameof(NewSequenceNoProcessingMethodForCalibrationError));

        public static string NewSequenceNoProcessingMethodForQualityError => Get(nameof(NewSequenceNoProcessingMethodForQualityError));

        public static string NewSequencePathNotExistError => Get(nameof(NewSequencePathNotExistError));

        public static string NewSequenceProcessingMethodInvalidError => Get(nameof(NewSequenceProcessingMethodInvalidError));

        public static string NewSequenceProcessingMethodNoCalibrationError => Get(nameof(NewSequenceProcessingMethodNoCalibrationError));

        public static string NewSequenceProcessingMethodNoQualityError => Get(nameof(NewSequenceProcessingMethodNoQualityError));

        public static string NewSequenceProcessingMethodNotExistError => Get(nameof(NewSequenceProcessingMethodNotExistError));

        public static string NotAllowedToRunAppError => Get(nameof(NotAllowedToRunAppError));

        public static string OpenMruFileNotExistError => Get(nameof(OpenMruFileNotExistError));

        public static string PathError => Get(nameof(PathError));

        public static string RoadmapAppLaunchError => Get(nameof(RoadmapAppLaunchError));

        public static string RoadmapCannotFindApplication => Get(nameof(RoadmapCannotFindApplication));

        public static string RoadmapWebLaunchError => Get(nameof(RoadmapWebLaunchError));

        public static string RunAcquireXADSSubmissionError => Get(nameof(RunAcquireXADSSubmissionError));

        public static string RunAcquireXSubmissionFalseError => Get(nameof(RunAcquireXSubmissionFalseError));

        public static string RunSequenceMissDevicesError => Get(nameof(RunSequenceMissDevicesError));

        public static string RunSequenceMissInstrumentNameError => Get(nameof(RunSequenceMissInstrumentNameError));

        public static string RunSequenceNewDevicesError => Get(nameof(RunSequenceNewDevicesError));

        public static string RunSequenceNoRowError => Get(nameof(RunSequenceNoRowError));

        public static string RunSequenceNoUsableDevices => Get(nameof(RunSequenceNoUsableDevices));

        public static string RunSequencePriorityError => Get(nameof(RunSequencePriorityError));

        public static string RunSequenceRunRowsEndMaxError => Get(nameof(RunSequenceRunRowsEndMaxError));

        public static string RunSequenceRunRowsRangeError => Get(nameof(RunSequenceRunRowsRangeError));

        public static string RunSequenceRunRowsStartMaxError => Get(nameof(RunSequenceRunRowsStartMaxError));

        public static string RunSequenceSettingsErrorTitle => Get(nameof(RunSequenceSettingsErrorTitle));

        public static string RunSequenceSubmissionFalseError => Get(nameof(RunSequenceSubmissionFalseError));

        public static string SequenceClearCellsError => Get(nameof(SequenceClearCellsError));

        public static string SequenceDataErrorTitle => Get(nameof(SequenceDataErrorTitle));

        public static string SequenceDataFileNameTooLongError => Get(nameof(SequenceDataFileNameTooLongError));

        public static string SequenceDataInjectionVolumeError => Get(nameof(SequenceDataInjectionVolumeError));

        public static string SequenceDataInvalidCalibrationLevelError => Get(nameof(SequenceDataInvalidCalibrationLevelError));

        public static string SequenceDataInvalidPathError => Get(nameof(SequenceDataInvalidPathError));

        public static string SequenceDataLevelInvalidError => Get(nameof(SequenceDataLevelInvalidError));

        public static string SequenceDataLocalPathError => Get(nameof(SequenceDataLocalPathError));

        public static string SequenceDataNoCalibrationFileError => Get(nameof(SequenceDataNoCalibrationFileError));

        public static string SequenceDataNoInstrumentMethodFileError => Get(nameof(SequenceDataNoInstrumentMethodFileError));

        public static string SequenceDataNoInstrumentMethodFileNotExistsError => Get(nameof(SequenceDataNoInstrumentMethodFileNotExistsError));

        public static string SequenceDataNoPathError => Get(nameof(SequenceDataNoPathError));

        public static string SequenceDataNoProcessingMethodFileError => Get(nameof(SequenceDataNoProcessingMethodFileError));

        public static string SequenceDataNoRawFileError => Get(nameof(SequenceDataNoRawFileError));

        public static string SequenceDataProcessingMethodFileNotExistsError => Get(nameof(SequenceDataProcessingMethodFileNotExistsError));

        public static string SequenceDataQCLevelInvalidError => Get(nameof(SequenceDataQCLevelInvalidError));

        public static string SequenceDataQuanSummaryError => Get(nameof(SequenceDataQuanSummaryError));

        public static string SequenceDataRawFileNameInvalidError => Get(nameof(SequenceDataRawFileNameInvalidError));

        public static string SequenceDataRawFileNotFoundError => Get(nameof(SequenceDataRawFileNotFoundError));

        public static string SequenceDataRawFileOpenError => Get(nameof(SequenceDataRawFileOpenError));

        public static string SequenceDataVialPositionError => Get(nameof(SequenceDataVialPositionError));

        public static string WebLinkLaunchError => Get(nameof(WebLinkLaunchError));

        private static string Get(string name) => ResourceManager.GetString(name, Culture);
    }
}
