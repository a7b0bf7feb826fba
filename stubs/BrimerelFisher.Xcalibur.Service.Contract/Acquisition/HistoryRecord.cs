// Stand-in for the audit history record of the instrument software (not available here); see
// README.md.
namespace BrimerelFisher.Xcalibur.Service.Contract.DataModel.Auditing
{
    /// <summary>
    /// One value change recorded in the audit history.
    /// </summary>
    public class HistoryRecord
    {
        /// <summary>
        /// The kind of change, e.g. Edit.
        /// </summary>
        public string ChangeType { get; set; }

        public string ItemChanged { get; set; }

        public string OldValue { get; set; }

        public string NewValue { get; set; }

        /// <summary>
        /// The row the old value was in; "NA" when the item is not a row value.
        /// </summary>
        public string OldRow { get; set; }

        public string NewRow { get; set; }
    }
}
