// Stand-in for the service contracts of the instrument software (not available here); see README.md.
namespace BrimerelFisher.Xcalibur.Service.Contract
{
    /// <summary>
    /// An object that reports the last error it met.
    /// </summary>
    public interface IErrors
    {
        bool HasError { get; }

        string ErrorMessage { get; }
    }

    /// <summary>
    /// Writes entries to the audit trail.
    /// </summary>
    public interface IAuditTrailManager
    {
    }
}

namespace BrimerelFisher.Xcalibur.Service.Contract.Application
{
    /// <summary>
    /// A part that runs when the application starts.
    /// </summary>
    public interface IApplicationInit
    {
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
    /// <summary>
    /// Creates the clients of the acquisition service.
    /// </summary>
    public interface IServiceClientFactory
    {
    }
}
