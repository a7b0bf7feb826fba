// Stand-in for the audit trail service of the instrument software (not available here); see
// README.md. Plain stand-in: it keeps what it is given. Logged records wait until a commit moves
// them to the committed lists, which tests can read. With IsDatabaseAvailable false, commits fail
// and the records stay logged. It is not exported: the program's start creates it and hands it to
// the bootstrapper (Bootstrapper.Authorized), which adds it to the composition.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Constants;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel.Auditing;

namespace BrimerelFisher.Xcalibur.Service.ImplAuditing
{
    /// <summary>
    /// Writes entries to the (simulated) audit trail.
    /// </summary>
    public class AuditTrailManager : IAuditTrailManager
    {
        private readonly object _lock = new object();
        private readonly List<AuditEvent> _pendingEvents = new List<AuditEvent>();
        private readonly List<HistoryRecord> _pendingHistory = new List<HistoryRecord>();
        private readonly List<FileTrackingEntry> _pendingFiles = new List<FileTrackingEntry>();
        private readonly List<AuditEvent> _events = new List<AuditEvent>();
        private readonly List<HistoryRecord> _history = new List<HistoryRecord>();
        private readonly List<FileTrackingEntry> _files = new List<FileTrackingEntry>();
        private readonly List<string> _dataSetNames = new List<string>();

        /// <inheritdoc />
        public string DatasetName { get; set; } = string.Empty;

        /// <summary>
        /// The audit session of this application: the manager itself.
        /// </summary>
        public object ApplicationAuditSessionObject => this;

        /// <summary>
        /// False makes every commit fail; the records then stay logged.
        /// </summary>
        public bool IsDatabaseAvailable { get; set; } = true;

        /// <summary>
        /// The committed events, oldest first.
        /// </summary>
        public IReadOnlyList<AuditEvent> Events
        {
            get
            {
                lock (_lock)
                {
                    return _events.ToList();
                }
            }
        }

        /// <summary>
        /// The committed history records, oldest first.
        /// </summary>
        public IReadOnlyList<HistoryRecord> HistoryRecords
        {
            get
            {
                lock (_lock)
                {
                    return _history.ToList();
                }
            }
        }

        /// <summary>
        /// The committed file tracking records, oldest first.
        /// </summary>
        public IReadOnlyList<FileTrackingEntry> FileTrackingEntries
        {
            get
            {
                lock (_lock)
                {
                    return _files.ToList();
                }
            }
        }

        /// <summary>
        /// The number of records logged and not yet committed.
        /// </summary>
        public int UncommittedCount
        {
            get
            {
                lock (_lock)
                {
                    return _pendingEvents.Count + _pendingHistory.Count + _pendingFiles.Count;
                }
            }
        }

        /// <inheritdoc />
        public void LogEventRecord(string eventName, string details = "", string comment = "")
        {
            lock (_lock)
            {
                _pendingEvents.Add(new AuditEvent(eventName, details, comment, DatasetName, null));
            }
        }

        /// <inheritdoc />
        public bool LogEventRecordAndCommit(string eventName, string details = "", string comment = "")
        {
            LogEventRecord(eventName, details, comment);
            return Commit(null);
        }

        /// <inheritdoc />
        public bool LogEventRecordsAndCommit(IEnumerable<Tuple<string, string, string>> records)
        {
            foreach (var record in records)
            {
                LogEventRecord(record.Item1, record.Item2, record.Item3);
            }

            return Commit(null);
        }

        /// <inheritdoc />
        public void CommitEvent()
        {
            lock (_lock)
            {
                if (IsDatabaseAvailable)
                {
                    _events.AddRange(_pendingEvents);
                    _pendingEvents.Clear();
                }
            }
        }

        /// <inheritdoc />
        public void LogHistoryRecords(HistoryRecord[] records)
        {
            lock (_lock)
            {
                _pendingHistory.AddRange(records);
            }
        }

        /// <inheritdoc />
        public void CommitHistoryRecords()
        {
            lock (_lock)
            {
                if (IsDatabaseAvailable)
                {
                    _history.AddRange(_pendingHistory);
                    _pendingHistory.Clear();
                }
            }
        }

        /// <inheritdoc />
        public void LogFileTracking(string fileName, FileTrackingStatus status, string comment)
        {
            lock (_lock)
            {
                _pendingFiles.Add(new FileTrackingEntry(fileName, status, comment, DatasetName));
            }
        }

        /// <inheritdoc />
        public void LogFileTrackingAndCommit(string fileName, FileTrackingStatus status, string comment)
        {
            LogFileTracking(fileName, status, comment);
            Commit(null);
        }

        /// <summary>
        /// Commits everything logged; the committed events record the file they were written for.
        /// </summary>
        public void CommitAll(string fileName, string folder)
        {
            Commit(System.IO.Path.Combine(folder ?? string.Empty, fileName ?? string.Empty));
        }

        /// <inheritdoc />
        public void DiscardAllUncommittedRecords()
        {
            lock (_lock)
            {
                _pendingEvents.Clear();
                _pendingHistory.Clear();
                _pendingFiles.Clear();
            }
        }

        /// <summary>
        /// Items are matched by name. A changed value gives a record with the current item's
        /// action as change type; an item only in the current list gives one with an empty old value.
        /// </summary>
        public HistoryRecord[] ProduceHistoryDiffList(ReadOnlyCollection<AuditItem> previousItems, ReadOnlyCollection<AuditItem> currentItems)
        {
            var records = new List<HistoryRecord>();
            foreach (var current in currentItems)
            {
                var previous = previousItems.FirstOrDefault(item => item.Item == current.Item);
                if (previous != null && previous.Value == current.Value)
                {
                    continue;
                }

                records.Add(new HistoryRecord
                {
                    ChangeType = current.Action,
                    ItemChanged = current.Item,
                    OldValue = previous?.Value ?? string.Empty,
                    NewValue = current.Value,
                    OldRow = "NA",
                    NewRow = "NA"
                });
            }

            return records.ToArray();
        }

        /// <summary>
        /// The committed file tracking records of the current data set, one "file;status" line each.
        /// </summary>
        public string GetFileTrackData()
        {
            lock (_lock)
            {
                return string.Join(Environment.NewLine, _files
                    .Where(entry => entry.DataSetName == DatasetName)
                    .Select(entry => entry.FileName + ";" + entry.Status));
            }
        }

        /// <inheritdoc />
        public IList<string> GetDbDatasetNames()
        {
            lock (_lock)
            {
                return _dataSetNames.ToList();
            }
        }

        /// <summary>
        /// Adds the names not known yet.
        /// </summary>
        public void AddNewDataSetsToDb(IEnumerable<string> dataSetNames)
        {
            lock (_lock)
            {
                foreach (var name in dataSetNames ?? Enumerable.Empty<string>())
                {
                    if (!string.IsNullOrWhiteSpace(name) && !_dataSetNames.Contains(name))
                    {
                        _dataSetNames.Add(name);
                    }
                }
            }
        }

        /// <summary>
        /// Moves every logged record to the committed lists; false when the database is not available.
        /// </summary>
        private bool Commit(string fileName)
        {
            lock (_lock)
            {
                if (!IsDatabaseAvailable)
                {
                    return false;
                }

                _events.AddRange(_pendingEvents.Select(e => fileName == null ? e : new AuditEvent(e.EventName, e.Details, e.Comment, e.DataSetName, fileName)));
                _history.AddRange(_pendingHistory);
                _files.AddRange(_pendingFiles);
                _pendingEvents.Clear();
                _pendingHistory.Clear();
                _pendingFiles.Clear();
                return true;
            }
        }
    }

    /// <summary>
    /// An event in the audit trail.
    /// </summary>
    public class AuditEvent
    {
        /// <summary>
        /// Creates the event.
        /// </summary>
        public AuditEvent(string eventName, string details, string comment, string dataSetName, string fileName)
        {
            EventName = eventName;
            Details = details;
            Comment = comment;
            DataSetName = dataSetName;
            FileName = fileName;
        }

        public string EventName { get; }

        public string Details { get; }

        public string Comment { get; }

        /// <summary>
        /// The data set the event was logged for.
        /// </summary>
        public string DataSetName { get; }

        /// <summary>
        /// The file the event was committed with; null when it was committed on its own.
        /// </summary>
        public string FileName { get; }
    }

    /// <summary>
    /// What happened to a file, in the audit trail.
    /// </summary>
    public class FileTrackingEntry
    {
        /// <summary>
        /// Creates the record.
        /// </summary>
        public FileTrackingEntry(string fileName, FileTrackingStatus status, string comment, string dataSetName)
        {
            FileName = fileName;
            Status = status;
            Comment = comment;
            DataSetName = dataSetName;
        }

        public string FileName { get; }

        public FileTrackingStatus Status { get; }

        public string Comment { get; }

        public string DataSetName { get; }
    }
}
