// Stand-in for the connection to the processing queue (not available here); see README.md. It
// keeps the jobs and file deletions it is asked for in a list the whole program shares, as the one
// queue manager would.
using System;
using System.Collections.Generic;

namespace LegacyRpcConnect
{
    /// <summary>
    /// One processing job: a raw file and what to do with it.
    /// </summary>
    public class ProcessingJob
    {
        public string RawFileName { get; set; }

        public string SecuritySignature { get; set; }

        public string FileTrackData { get; set; }

        /// <summary>
        /// True for a job of a batch reprocess, false for a job queued after acquisition.
        /// </summary>
        public bool IsBatchReprocess { get; set; }

        public bool QuanPeakDetect { get; set; }

        public bool QualPeakDetect { get; set; }

        public bool ReplaceSampleInfo { get; set; }

        public bool QuanCalibration { get; set; }

        public bool QuanQuantitation { get; set; }

        public bool QualSpectrumEnhancement { get; set; }

        public bool QualLibrarySearch { get; set; }

        public bool SampleReports { get; set; }

        public bool SummaryReports { get; set; }

        public bool Programs { get; set; }

        public bool ExportQuan { get; set; }

        public bool QuantitativeSummary { get; set; }

        /// <summary>
        /// The sequence file the job reads its row from.
        /// </summary>
        public string SequenceFileName { get; set; }

        /// <summary>
        /// The name that groups the jobs of one submission, usually the original sequence file.
        /// </summary>
        public string OutFileGroup { get; set; }

        /// <summary>
        /// The position of the job within its group.
        /// </summary>
        public int SortOrder { get; set; }

        public bool Priority { get; set; }

        /// <summary>
        /// True for the last job of its group.
        /// </summary>
        public bool IsLast { get; set; }
    }

    /// <summary>
    /// A request to delete a file once the queue gets to it.
    /// </summary>
    public class FileDeletion
    {
        public FileDeletion(string fileName, bool afterJobs)
        {
            FileName = fileName;
            AfterJobs = afterJobs;
        }

        public string FileName { get; }

        /// <summary>
        /// True when the file is deleted only after the queued jobs that use it have run.
        /// </summary>
        public bool AfterJobs { get; }
    }

    /// <summary>
    /// A connection to the processing queue.
    /// </summary>
    public class RpcConnect : IDisposable
    {
        private static readonly List<ProcessingJob> QueuedJobs = new List<ProcessingJob>();
        private static readonly List<FileDeletion> QueuedDeletions = new List<FileDeletion>();

        private bool _disposed;

        /// <summary>
        /// The jobs queued through any connection, oldest first. Lock <see cref="SyncRoot"/> to read it.
        /// </summary>
        public static IList<ProcessingJob> Jobs => QueuedJobs;

        /// <summary>
        /// The file deletions asked for through any connection, oldest first.
        /// </summary>
        public static IList<FileDeletion> Deletions => QueuedDeletions;

        /// <summary>
        /// The lock that guards <see cref="Jobs"/> and <see cref="Deletions"/>.
        /// </summary>
        public static object SyncRoot { get; } = new object();

        /// <summary>
        /// Queues a job.
        /// </summary>
        public void Add(string rawFileName, string securitySignature, string fileTrackData, bool isBatchReprocess,
            bool quanPeakDetect, bool qualPeakDetect, bool replaceSampleInfo, bool quanCalibration,
            bool quanQuantitation, bool qualSpectrumEnhancement, bool qualLibrarySearch, bool sampleReports,
            bool summaryReports, bool programs, bool exportQuan, bool quantitativeSummary, string sequenceFileName,
            string outFileGroup, int sortOrder, bool priority, bool isLast)
        {
            ThrowIfDisposed();
            lock (SyncRoot)
            {
                QueuedJobs.Add(new ProcessingJob
                {
                    RawFileName = rawFileName,
                    SecuritySignature = securitySignature,
                    FileTrackData = fileTrackData,
                    IsBatchReprocess = isBatchReprocess,
                    QuanPeakDetect = quanPeakDetect,
                    QualPeakDetect = qualPeakDetect,
                    ReplaceSampleInfo = replaceSampleInfo,
                    QuanCalibration = quanCalibration,
                    QuanQuantitation = quanQuantitation,
                    QualSpectrumEnhancement = qualSpectrumEnhancement,
                    QualLibrarySearch = qualLibrarySearch,
                    SampleReports = sampleReports,
                    SummaryReports = summaryReports,
                    Programs = programs,
                    ExportQuan = exportQuan,
                    QuantitativeSummary = quantitativeSummary,
                    SequenceFileName = sequenceFileName,
                    OutFileGroup = outFileGroup,
                    SortOrder = sortOrder,
                    Priority = priority,
                    IsLast = isLast
                });
            }
        }

        /// <summary>
        /// Asks the queue to delete a file.
        /// </summary>
        public void DeleteFile(string fileName, bool afterJobs)
        {
            ThrowIfDisposed();
            lock (SyncRoot)
            {
                QueuedDeletions.Add(new FileDeletion(fileName, afterJobs));
            }
        }

        public void Dispose()
        {
            _disposed = true;
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(RpcConnect));
            }
        }
    }
}
