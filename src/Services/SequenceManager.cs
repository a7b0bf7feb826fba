/*
 * Reads and writes sequence files through the sequence file reader and writer factories. It copies
 * the header's description, save count, dates and last editor between the file and ISequenceData.
 * One shared instance is exported to the composition container. Opening a full sequence is
 * recorded in the audit trail; reading only a header or saving is not.
 */
using System;
using System.ComponentModel.Composition;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Service.Contract;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(ISequenceManager))]
    internal class SequenceManager : ISequenceManager
    {
        private readonly IAuditTrailManager _auditTrailManager;

        [ImportingConstructor]
        public SequenceManager(IAuditTrailManager auditTrailManager)
        {
            _auditTrailManager = auditTrailManager;
        }

        public ISequenceData ReadSequenceFile(String sequenceFileName)
        {
            // The open event is logged before the read, so it is recorded even when the file then
            // fails to open; a null audit manager skips logging.
            _auditTrailManager?.LogEventRecord(
                AuditTrailStrings.OpenSeqFileEventName,
                string.Empty,
                string.Format(AuditTrailStrings.FileNameComment, sequenceFileName));

            string errorMessage;
            ISequenceFileAccess seqFile = SequenceFileReaderFactory.ReadFile(sequenceFileName);
            // A failed read is raised as a plain Exception carrying the reader's message.
            if (!IsSequenceReaderValid(seqFile, out errorMessage))
            {
                throw new Exception(errorMessage);
            }

            var sequenceData = SequenceFactory.Instance.CreateSequenceData(sequenceFileName, seqFile.Info, seqFile.Samples);
            sequenceData.Description = seqFile.FileHeader.FileDescription;
            sequenceData.NumberofSaves = seqFile.FileHeader.NumberOfTimesModified;
            sequenceData.CreatedDate = seqFile.FileHeader.CreationDate;
            sequenceData.ModifiedDate = seqFile.FileHeader.ModifiedDate;
            sequenceData.LastSavedby = seqFile.FileHeader.WhoModifiedLogon;
            sequenceData.Info = SequenceFactory.Instance.CloneSequenceInfo(seqFile.Info);
            return sequenceData;
        }

        /// <summary>
        /// Reads only the header, without samples and without an audit entry.
        /// </summary>
        public SequenceHeader ReadHeader(string sequenceFileName)
        {
            var sequenceFileHeader = new SequenceHeader();

            IFileHeader fileHeader = FileHeaderReaderFactory.ReadFile(sequenceFileName);
            sequenceFileHeader.LastSavedby = fileHeader.WhoModifiedLogon;
            sequenceFileHeader.CreatedDate = fileHeader.CreationDate;
            sequenceFileHeader.ModifiedDate = fileHeader.ModifiedDate;
            sequenceFileHeader.NumberofSaves = fileHeader.NumberOfTimesModified;
            sequenceFileHeader.Description = fileHeader.FileDescription;
            return sequenceFileHeader;
        }

        public void SaveSequence(string sequenceFileName, ISequenceData sequenceData, bool openExisting)
        {
            // A whitespace-only name is rejected too, as ArgumentNullException.
            if (string.IsNullOrWhiteSpace(sequenceFileName))
            {
                throw new ArgumentNullException("sequenceFileName", "Sequence file name cannot be empty/null");
            }
            ISequenceFileWriter seqFile = SequenceFileWriterFactory.CreateSequenceFileWriter(sequenceFileName, openExisting);
            if (seqFile.IsError)
            {
                throw new Exception(seqFile.FileError.ErrorMessage);
            }
            seqFile.Info = sequenceData.Info;
            // The file's samples are replaced wholesale, so rows removed from sequenceData
            // disappear from the file; only the description is written into the header.
            seqFile.Samples.Clear();
            seqFile.Samples.AddRange(sequenceData.Samples);
            seqFile.FileHeader.FileDescription = sequenceData.Description;
            seqFile.Save();
            // Save count, dates and last editor are read back from the writer's header after Save,
            // so sequenceData reflects the saved file.
            sequenceData.NumberofSaves = seqFile.FileHeader.NumberOfTimesModified;
            sequenceData.CreatedDate = seqFile.FileHeader.CreationDate;
            sequenceData.ModifiedDate = seqFile.FileHeader.ModifiedDate;
            sequenceData.LastSavedby = seqFile.FileHeader.WhoModifiedLogon;
            sequenceData.Info = SequenceFactory.Instance.CloneSequenceInfo(seqFile.Info);
        }

        public void SaveSequence(ISequenceData sequenceData)
        {
            // Saves over the sequence's own file, opening it as existing.
            SaveSequence(sequenceData.SequenceFileName, sequenceData, true);
        }

        private static bool IsSequenceReaderValid(ISequenceFileAccess seqReader, out string errorMessage)
        {
            // Validity rests on the message text: a reader that is closed or in error but has a
            // blank message still passes.
            if (!seqReader.IsOpen || seqReader.IsError)
            {
                errorMessage = seqReader.FileError.ErrorMessage;
            }
            else
            {
                errorMessage = string.Empty;
            }

            return string.IsNullOrWhiteSpace(errorMessage);
        }
    }
}
