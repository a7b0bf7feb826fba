// Stand-in for the security (sign-in and permission) service of the instrument software (not
// available here); see README.md. Plain stand-in: it answers from its own state. It starts as a
// system without authorization, where the user has no permission forbidden; permissions are
// forbidden or shown disabled through Forbid and Disable, and authorization is turned on through
// IsAuthorizationOn. An allowed check under authorization records the user's signature.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using BrimerelFisher.Xcalibur.Service.Contract;

namespace BrimerelFisher.Xcalibur.Service.ImplAuditing
{
    /// <summary>
    /// The permissions of the signed-in user and the signatures given for checked operations.
    /// </summary>
    [Export(typeof(ISecurityCheckProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SecurityCheckProvider : Errors, ISecurityCheckProvider
    {
        private readonly object _lock = new object();
        private readonly HashSet<uint> _definedIds = new HashSet<uint>();
        private readonly HashSet<uint> _forbiddenIds = new HashSet<uint>();
        private readonly HashSet<uint> _disabledIds = new HashSet<uint>();
        private readonly List<Signature> _signatures = new List<Signature>();

        /// <summary>
        /// True when operations are checked against the user's identity.
        /// </summary>
        public bool IsAuthorizationOn { get; set; }

        /// <summary>
        /// The logon name of the signed-in user.
        /// </summary>
        public string UserName { get; set; } = Environment.UserName;

        /// <summary>
        /// The full name of the signed-in user.
        /// </summary>
        public string UserFullName { get; set; } = Environment.UserName;

        /// <summary>
        /// The data set the audit entries of the session are written for.
        /// </summary>
        public string AuditDataSetName { get; private set; }

        /// <summary>
        /// The audit session the data set was set for.
        /// </summary>
        public object AuditSession { get; private set; }

        /// <summary>
        /// Makes the id a defined permission.
        /// </summary>
        public void DefinePermission(uint controlId)
        {
            lock (_lock)
            {
                _definedIds.Add(controlId);
            }
        }

        /// <summary>
        /// Forbids the permission to the user (and defines it).
        /// </summary>
        public void Forbid(uint controlId)
        {
            lock (_lock)
            {
                _definedIds.Add(controlId);
                _forbiddenIds.Add(controlId);
            }
        }

        /// <summary>
        /// Allows the permission again.
        /// </summary>
        public void Allow(uint controlId)
        {
            lock (_lock)
            {
                _forbiddenIds.Remove(controlId);
            }
        }

        /// <summary>
        /// Shows the forbidden permission's controls disabled rather than hidden.
        /// </summary>
        public void Disable(uint controlId)
        {
            lock (_lock)
            {
                _disabledIds.Add(controlId);
            }
        }

        /// <summary>
        /// The context is not used: permissions are the same in every context.
        /// </summary>
        public bool IsForbidden(uint controlId, uint contextId)
        {
            lock (_lock)
            {
                return _forbiddenIds.Contains(controlId);
            }
        }

        /// <inheritdoc />
        public bool IsControlDisabled(uint controlId, uint contextId)
        {
            lock (_lock)
            {
                return _disabledIds.Contains(controlId);
            }
        }

        /// <inheritdoc />
        public bool IsAuthorizationTurnedOn() => IsAuthorizationOn;

        /// <summary>
        /// Refused when the permission is forbidden. An allowed check under authorization records
        /// the user's signature with the comment.
        /// </summary>
        public bool IsAllowed(uint controlId, uint contextId, string eventType, string comment, bool useSecurityWarnings)
        {
            lock (_lock)
            {
                if (_forbiddenIds.Contains(controlId))
                {
                    return false;
                }

                if (IsAuthorizationOn)
                {
                    _signatures.Add(new Signature(UserName, UserFullName, DateTime.Now.ToString(CultureInfo.InvariantCulture), comment ?? string.Empty));
                }

                return true;
            }
        }

        /// <inheritdoc />
        public bool IsPermissionIdExist(uint controlId)
        {
            lock (_lock)
            {
                return _definedIds.Contains(controlId);
            }
        }

        /// <inheritdoc />
        public void SetAuditDataSetName(string dataSetName, object appAuditSessionObject)
        {
            AuditDataSetName = dataSetName;
            AuditSession = appAuditSessionObject;
        }

        /// <inheritdoc />
        public string GetUserName() => UserName;

        /// <inheritdoc />
        public string GetUserFullName() => UserFullName;

        /// <inheritdoc />
        public string[] LogOnNameSignatureList() => Select(s => s.LogOnName);

        /// <inheritdoc />
        public string[] FullNameSignatureList() => Select(s => s.FullName);

        /// <inheritdoc />
        public string[] TimeSignedList() => Select(s => s.TimeSigned);

        /// <inheritdoc />
        public string[] CommentList() => Select(s => s.Comment);

        private string[] Select(Func<Signature, string> part)
        {
            lock (_lock)
            {
                return _signatures.Select(part).ToArray();
            }
        }

        /// <summary>
        /// A signature given for an allowed operation.
        /// </summary>
        private sealed class Signature
        {
            public Signature(string logOnName, string fullName, string timeSigned, string comment)
            {
                LogOnName = logOnName;
                FullName = fullName;
                TimeSigned = timeSigned;
                Comment = comment;
            }

            public string LogOnName { get; }

            public string FullName { get; }

            public string TimeSigned { get; }

            public string Comment { get; }
        }
    }
}
