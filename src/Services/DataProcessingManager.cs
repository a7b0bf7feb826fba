/*
 * Queues raw files for processing over an RpcConnect session, either a range of rows from a
 * sequence for batch reprocessing or a single sample. Both paths read the audit file-tracking data
 * and the security signature. Both send the sample and summary report flags as false when the
 * report control is forbidden. Batch reprocessing first writes a temporary sequence file for the
 * chosen rows and queues one entry per row. It then launches QueMan.exe, deletes the temporary
 * file and records the sequence as the last one reprocessed.
 */
using System.ComponentModel.Composition;
using LegacyRpcConnect;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Extensions;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Utilities;
using BrimerelFisher.UXLibrary.Common.Logging;
using System;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    [Export(typeof(IDataProcessingManager))]
    class DataProcessingManager : IDataProcessingManager
    {
        /// <summary>
        /// Control id passed to IsControlForbidden; when it is forbidden, both report flags go out
        /// as false whatever the settings ask for.
        /// </summary>
        private const uint ReportControlId = 57607u;

        private readonly IAccessPermissionCheck _accessPermissionCheck;

        private readonly IAuditTrailManager _auditTrailManager;

        private readonly IAcquisitionManager _acquisitionManager;

        private readonly ILogger _logger;

        private readonly ITempSequenceProvider _tempSequenceProvider;

        [ImportingConstructor]
        public DataProcessingManager(IAccessPermissionCheck accessPermissionCheck, IAuditTrailManager auditTrailManager, IAcquisitionManager acquisitionManager, ITempSequenceProvider tempSequenceProvider, ILogger logger)
        {
            _accessPermissionCheck = accessPermissionCheck;
            _auditTrailManager = auditTrailManager;
            _acquisitionManager = acquisitionManager;
            _tempSequenceProvider = tempSequenceProvider;
            _logger = logger;
        }

        public void SubmitBatchReprocess(ISequenceData sequenceData, DataReprocessSettings dataReprocessSettings)
        {
            // Null settings mean nothing is submitted: no temporary file is written and nothing is
            // launched.
            if (dataReprocessSettings == null)
            {
                return;
            }

            using (var rpcConnect = new RpcConnect())
            {
                // The settings hold 1-based row numbers while Samples is indexed from 0, so rows 3
                // to 5 become indices 2 to 4. No range check is made here; the numbers are used as
                // given.
                int startRowIndex = dataReprocessSettings.StartRowNumber - 1;
                int endRowIndex = dataReprocessSettings.EndRowNumber - 1;
                // The temporary sequence covers only the chosen rows and takes its path from the
                // first sample; the ?. guards only a null first element, not an empty list.
                var tempSequenceFileName = _tempSequenceProvider.Create(sequenceData.SequenceFileName, sequenceData.Samples[0]?.Path, dataReprocessSettings.StartRowNumber, dataReprocessSettings.EndRowNumber);
                var fileTrackData = _auditTrailManager.GetFileTrackData();
                var sortOrder = 0;
                var outFileGroup = sequenceData.SequenceFileName;
                var reportsVisible = !_accessPermissionCheck.IsControlForbidden(ReportControlId);
                // sortOrder counts up from 0 per queued row, and the last argument is true only on
                // the final row: indices 2 to 4 get sort orders 0, 1 and 2, and only index 4 is
                // flagged.
                for (var rowIndex = startRowIndex; rowIndex <= endRowIndex; rowIndex++)
                {
                    var sample = sequenceData.Samples[rowIndex];

                    rpcConnect.Add(sample.RawFileName, _accessPermissionCheck.GetSecuritySignature(), fileTrackData, true,
                        dataReprocessSettings.QuanPeakDetectOn, dataReprocessSettings.QualPeakDetectOn,
                        dataReprocessSettings.ReplaceSampleInfoOn, dataReprocessSettings.QuanCalibrationOn,
                        dataReprocessSettings.QuanQuantitationOn, dataReprocessSettings.QualSpectrumEnhancementOn,
                        dataReprocessSettings.QualLibrarySearchOn, reportsVisible && dataReprocessSettings.SampleReportsOn,
                        reportsVisible && dataReprocessSettings.SummaryReportsOn, dataReprocessSettings.IsProgramsChecked,
                        false, dataReprocessSettings.QuantitativeSummaryOn, tempSequenceFileName, outFileGroup,
                        sortOrder++, false, rowIndex == endRowIndex);
                }

                // A launch failure is shown as a message box instead of being thrown, so the
                // temporary file is still deleted afterwards.
                BrimerelFisher.Xcalibur.Service.Contract.Extensions.Utilities.TryCatchMessageBox(
                    () =>
                    {
                        InvokeApp.Launch("QueMan.exe", string.Empty, true, false, false);
                    });

                // A failed delete is only logged, so LastReprocessedSeqFile is still updated.
                try
                {
                    rpcConnect.DeleteFile(tempSequenceFileName, true);
                }
                catch (Exception ex)
                {
                    _logger.LogError($"Delete temporary sequence file failed, file not found - {tempSequenceFileName} - {ex}");
                }

                _acquisitionManager.LastReprocessedSeqFile = outFileGroup;
            }
        }

        public void SubmitSampleProcess(DataProcessSettings dataProcessSettings)
        {
            if (dataProcessSettings == null)
            {
                return;
            }

            DataProcessSettings dataSettings = dataProcessSettings;
            var fileTrackData = _auditTrailManager.GetFileTrackData();
            // Report visibility is derived the same way as in batch reprocessing.
            var reportsVisible = !_accessPermissionCheck.IsControlForbidden(ReportControlId);
            using (var rpcConnect = new RpcConnect())
            {
                // Each process choice fans out to several arguments: the quantitative flag fills
                // three positions and the qualitative flag three more. The row index is
                // CurrentRowNumber - 1. With CurrentRowNumber 4 and EndRowNumber 4, the entry goes
                // in with index 3 and is flagged as the last row.
                rpcConnect.Add(dataSettings.RawFileNameFull, _accessPermissionCheck.GetSecuritySignature(), fileTrackData, false,
                    dataSettings.IsQuantitativeProcessChecked, dataSettings.IsQualitativeProcessChecked, false,
                    dataSettings.IsQuantitativeProcessChecked, dataSettings.IsQuantitativeProcessChecked,
                    dataSettings.IsQualitativeProcessChecked, dataSettings.IsQualitativeProcessChecked,
                    reportsVisible && dataSettings.IsReportsChecked, reportsVisible && dataSettings.IsReportsChecked, dataSettings.IsProgramsChecked,
                    false, dataSettings.IsQuantitativeSummaryChecked, dataSettings.WorkingSequenceFileName,
                    dataSettings.OriginalSequenceFileName, dataSettings.CurrentRowNumber - 1, false,
                    dataSettings.CurrentRowNumber == dataSettings.EndRowNumber);
            }
        }
    }
}
