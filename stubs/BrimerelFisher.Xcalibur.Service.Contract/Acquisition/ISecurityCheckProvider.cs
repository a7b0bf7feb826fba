// Stand-in for the security (sign-in and permission) contract of the instrument software (not
// available here); see README.md.
namespace BrimerelFisher.Xcalibur.Service.Contract
{
    /// <summary>
    /// The permissions of the signed-in user and the signatures given for checked operations.
    /// Permissions are numeric control ids.
    /// </summary>
    public interface ISecurityCheckProvider : IErrors
    {
        /// <summary>
        /// True when the control is forbidden to the user in the given context.
        /// </summary>
        bool IsForbidden(uint controlId, uint contextId);

        /// <summary>
        /// True when a forbidden control is shown disabled rather than hidden.
        /// </summary>
        bool IsControlDisabled(uint controlId, uint contextId);

        bool IsAuthorizationTurnedOn();

        /// <summary>
        /// Checks the user's identity for the control and records the event; false when refused.
        /// </summary>
        bool IsAllowed(uint controlId, uint contextId, string eventType, string comment, bool useSecurityWarnings);

        /// <summary>
        /// True when the id is a defined permission.
        /// </summary>
        bool IsPermissionIdExist(uint controlId);

        /// <summary>
        /// Sets the data set that audit entries of the session are written for.
        /// </summary>
        void SetAuditDataSetName(string dataSetName, object appAuditSessionObject);

        string GetUserName();

        string GetUserFullName();

        /// <summary>
        /// The logon names of the signatures given so far; the lists below run in parallel.
        /// </summary>
        string[] LogOnNameSignatureList();

        string[] FullNameSignatureList();

        string[] TimeSignedList();

        string[] CommentList();
    }
}
