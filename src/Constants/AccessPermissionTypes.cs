namespace BrimerelFisher.Xcalibur.HomePage.Constants
{
    //Summary: This is a constants class and should not have any methods defined. 

    internal static class AccessPermissionTypes
    {
        /// <summary>
        /// Text name of the permission; the numbers below are command ids checked against the
        /// user's access level.
        /// </summary>
        public const string AuthorizeApplication = @"Authorize Application";

        //  Operator user is allowed to execute the command associated with the permission. Supervisor and Administrator
        //  are always allowed to do anything, no matter what the group's access level.
        public const uint OperatorUserAllowed = 7950;

        //  ID of commands enabled by the Allow command control with name BaseCommand.ID_XCALIBUR_START_ANALYSIS.
        public const uint AnalysisStart = 32859;

        //  ID of commands enabled by the Allow command control with name BaseCommand.ID_XCALIBUR_STOP_ANALYSIS.
        public const uint AnalysisStop = 32860;

        //  ID of commands enabled by the Allow command control with name BaseCommand.ID_XCALIBUR_PAUSE_ANALYSIS.
        public const uint AnalysisPause = 32861;

        //  ID of commands enabled by the Allow command control with name BaseCommand.ID_XCALIBUR_DEVICE_ON.
        public const uint DeviceOn = 32894;

        //  ID of commands enabled by the Allow command control with name BaseCommand.ID_XCALIBUR_DEVICE_STAND_BY.
        public const uint DeviceStandBy = 32895;

        //  ID of commands enabled by the Allow command control with name BaseCommand.ID_XCALIBUR_DEVICE_OFF.
        public const uint DeviceOff = 32896;

        //  ID of commands enabled by the Allow command control with name ID_XCALIBUR_DEVICE_AUTOMATIC_ON.
        public const uint DeviceAutomaticOn = 32897;

        //  ID of commands enabled by the Authorize Control controls named IDS_PRM_TRT_SEQ_OP_RUN_SEQUENCE, ID_PRM_TRT_SEQ_OP_RUN_SEQUENCE_CMD;
        //  IDS_PRM_PLN_SEQ_OP_RUN_SEQUENCE, ID_PRM_PLN_SEQ_OP_RUN_SEQUENCE_CMD; IDS_PRM_OP_RUN_SEQUENCE, ID_PRM_OP_RUN_SEQUENCE_CMD.
        public const uint SeqOpRunSequence = 7074;

        //  ID of commands enabled by the Authorize Control controls named IDS_PRM_TRT_SEQ_OP_BATCH_REPROCESS, ID_PRM_TRT_SEQ_OP_BATCH_REPROCESS_CMD;
        //  IDS_PRM_PLN_SEQ_OP_BATCH_REPROCESS, ID_PRM_PLN_SEQ_OP_BATCH_REPROCESS_CMD; IDS_PRM_OP_BATCH_REPROCESS, ID_PRM_OP_BATCH_REPROCESS_CMD.
        public const uint SeqOpBatchReprocess = 7075;

        //  ID of commands enabled by the Authorize Control controls named IDS_PRM_TRT_SEQ_OP_IMPORT_SEQUENCE, ID_PRM_TRT_SEQ_OP_IMPORT_SEQUENCE_CMD.
        public const uint SeqOpImportSequence = 7067;

        //  ID of commands enabled by the Authorize Control controls named IDS_PRM_TRT_SEQ_OP_EXPORT_SEQUENCE, ID_PRM_TRT_SEQ_OP_EXPORT_SEQUENCE_CMD.
        public const uint SeqOpExportSequence = 7068;

        //  ID of commands enabled by the Authorize Control controls named IDS_PRM_TRT_SEQ_OP_RUN_THIS_SAMPLE, ID_PRM_TRT_SEQ_OP_RUN_THIS_SAMPLE_CMD;
        //  IDS_PRM_PLN_SEQ_OP_RUN_THIS_SAMPLE, ID_PRM_PLN_SEQ_OP_RUN_THIS_SAMPLE_CMD; IDS_PRM_OP_RUN_THIS_SAMPLE, ID_PRM_OP_RUN_THIS_SAMPLE_CMD.
        public const uint SeqOpRunThisSample = 7073;

        //  ID of commands enabled by the Allow command control with name BaseCommand.ID_XCALIBUR_FILE_SAVE.
        public const int FileSavingFiles = 57603;

        //  ID of commands enabled by the Allow command control with name BaseCommand.ID_XCALIBUR_FILE_SAVE_WITH_VALIDATION_ERRORS.
        public const int FileSaveWithValidationErrors = 57605;

        //  ID of commands enabled by the Allow command control with name BaseCommand.ID_XCALIBUR_PRINT_SEQ.
        public const int PrintSequence = 57607;

        //  ID of commands enabled by the Allow command control with name BaseCommand.IDS_XCALIBUR_SEQ_DSP_SELECT and ID_XCALIBUR_SEQ_DSP_SELECT contol.
        public const uint DatasetSelDisplayedAtStartup = 10973;

        //  ID of commands enabled by the Allow command control with name BaseCommand.IDS_XCALIBUR_SEQ_DSP_SELECT and ID_XCALIBUR_SEQ_DSP_SELECT contol.
        public const uint DatasetSelAllowedInMenu = 32906;

        //  ID of commands enabled by the Allow command control with name BaseCommand.IDS_XCALIBUR_SEQ_DSP_SELECT and ID_XCALIBUR_SEQ_DSP_SELECT contol.
        public const uint DatasetSelAllowNewDataset = 10976;

        //  ID of commands enabled by the Allow command control with name AppBaseCommand.FULL_PEAKDETECT.
        public const uint AcquireXOperatorUserAllowed = 32900;
    }
}
