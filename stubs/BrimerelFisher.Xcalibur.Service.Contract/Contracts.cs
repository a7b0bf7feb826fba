// Stand-in for the service contracts of the instrument software (not available here); see README.md.
namespace BrimerelFisher.Xcalibur.Service.Contract
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using BrimerelFisher.Xcalibur.Service.Contract.Constants;
    using BrimerelFisher.Xcalibur.Service.Contract.DataModel.Auditing;

    /// <summary>
    /// An object that reports the last error it met.
    /// </summary>
    public interface IErrors
    {
        bool HasError { get; }

        string ErrorMessage { get; }
    }

    /// <summary>
    /// Writes entries to the audit trail. Records are logged first and written (committed)
    /// together; uncommitted records can be discarded.
    /// </summary>
    public interface IAuditTrailManager
    {
        /// <summary>
        /// The data set (study) the entries are written for.
        /// </summary>
        string DatasetName { get; set; }

        /// <summary>
        /// The audit session of the application, handed to the security checks.
        /// </summary>
        object ApplicationAuditSessionObject { get; }

        /// <summary>
        /// Logs an event; it is written by the next commit.
        /// </summary>
        void LogEventRecord(string eventName, string details = "", string comment = "");

        /// <summary>
        /// Logs an event and writes everything logged; false when writing failed.
        /// </summary>
        bool LogEventRecordAndCommit(string eventName, string details = "", string comment = "");

        /// <summary>
        /// Logs the events (name, details, comment) and writes everything logged; false when
        /// writing failed.
        /// </summary>
        bool LogEventRecordsAndCommit(IEnumerable<Tuple<string, string, string>> records);

        /// <summary>
        /// Writes the logged events.
        /// </summary>
        void CommitEvent();

        /// <summary>
        /// Logs value changes; they are written by the next commit of history records.
        /// </summary>
        void LogHistoryRecords(HistoryRecord[] records);

        /// <summary>
        /// Writes the logged history records.
        /// </summary>
        void CommitHistoryRecords();

        /// <summary>
        /// Logs what happened to a file; it is written by the next commit.
        /// </summary>
        void LogFileTracking(string fileName, FileTrackingStatus status, string comment);

        /// <summary>
        /// Logs what happened to a file and writes everything logged.
        /// </summary>
        void LogFileTrackingAndCommit(string fileName, FileTrackingStatus status, string comment);

        /// <summary>
        /// Writes everything logged (events, history and file records) for the file in the folder.
        /// </summary>
        void CommitAll(string fileName, string folder);

        /// <summary>
        /// Drops everything logged and not yet written.
        /// </summary>
        void DiscardAllUncommittedRecords();

        /// <summary>
        /// The history records of the items whose values differ between the two lists (matched
        /// by item name); items only in the current list count as added.
        /// </summary>
        HistoryRecord[] ProduceHistoryDiffList(ReadOnlyCollection<AuditItem> previousItems, ReadOnlyCollection<AuditItem> currentItems);

        /// <summary>
        /// The file tracking data that goes with a processing job.
        /// </summary>
        string GetFileTrackData();

        /// <summary>
        /// The names of the data sets known to the audit database.
        /// </summary>
        IList<string> GetDbDatasetNames();

        /// <summary>
        /// Adds data set names to the audit database.
        /// </summary>
        void AddNewDataSetsToDb(IEnumerable<string> dataSetNames);
    }
}

namespace BrimerelFisher.Xcalibur.Service.Contract.Application
{
    using System.Threading.Tasks;

    /// <summary>
    /// A part that runs when the application starts.
    /// </summary>
    public interface IApplicationInit
    {
        /// <summary>
        /// Runs before the main window is shown.
        /// </summary>
        void InitCritical(ISystemModel model);

        /// <summary>
        /// Runs after the main window is shown, off the UI thread.
        /// </summary>
        Task InitNonCritical(ISystemModel model);
    }
}

namespace BrimerelFisher.Xcalibur.Service.Contract.DataModel.Auditing
{
    /// <summary>
    /// One change recorded in the audit trail: what changed, its new value and the kind of change.
    /// </summary>
    public class AuditItem
    {
        /// <summary>
        /// Creates the entry.
        /// </summary>
        public AuditItem(string item, string value, string action)
        {
            Item = item;
            Value = value;
            Action = action;
        }

        public string Item { get; }

        public string Value { get; }

        public string Action { get; }

        /// <summary>
        /// An edit of a yes/no setting.
        /// </summary>
        public static AuditItem ModifyYesNo(string item, bool value)
        {
            return new AuditItem(item, value ? "Yes" : "No", "Edit");
        }
    }
}

namespace BrimerelFisher.Xcalibur.Service.Contract.Services
{
    using Brimerel.Xcalibur.Service.Contracts.Common.Client;

    /// <summary>
    /// Creates the clients of the acquisition service.
    /// </summary>
    public interface IServiceClientFactory
    {
        IExperimentClient GetExperimentClient();

        IJobManagementClient GetJobManagementClient();

        ISequenceDataClient GetSequenceDataClient();
    }
}
