/*
 * Answers permission questions for the home page by forwarding them to the injected security check
 * provider, and keeps the provider's error text in the inherited ErrorMessage. The constructor
 * copies any error the provider already reports, so ErrorMessage can be read right after
 * construction. IsAllowedToRunApplication goes through IsOperationAllowed, which clears the
 * previous error before each check and turns a denial or an exception into an error message.
 * GetSecuritySignature builds text from the provider's parallel signature lists and ends with a
 * line naming the current user.
 */
using System;
using System.ComponentModel.Composition;
using System.Text;
using BrimerelFisher.Xcalibur.Framework.Extensions;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Utilities;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.Contract;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class AccessPermissionCheck : Errors, IAccessPermissionCheck
    {
        private readonly ISecurityCheckProvider _securityCheckProvider;

        [ImportingConstructor]
        public AccessPermissionCheck(ISecurityCheckProvider securityCheckProvider)
        {
            _securityCheckProvider = securityCheckProvider;
            if (_securityCheckProvider.HasError)
            {
                ErrorMessage = _securityCheckProvider.ErrorMessage;
            }
        }

        public bool IsAllowedToRunApplication()
        {
            return IsOperationAllowed(7950u, true, "Authorize Application");
        }

        public bool IsControlForbidden(uint id)
        {
            return _securityCheckProvider.IsForbidden(id, 0u);
        }

        public bool IsControlVisible(uint id)
        {
            // A control counts as visible when it is not forbidden, or when it is forbidden but
            // the provider reports it disabled, so a forbidden but disabled control stays on
            // screen.
            return (!_securityCheckProvider.IsForbidden(id, 0u) || _securityCheckProvider.IsControlDisabled(id, 0u));
        }

        public bool IsAuthorizationTurnedOn()
        {
            return _securityCheckProvider.IsAuthorizationTurnedOn();
        }

        public string GetSecuritySignature()
        {
            var sb = new StringBuilder();
            var logOnNames = _securityCheckProvider.LogOnNameSignatureList();
            var fullNames = _securityCheckProvider.FullNameSignatureList();
            var timeSigned = _securityCheckProvider.TimeSignedList();
            var comments = _securityCheckProvider.CommentList();
            // The login-name list sets the row count and the other lists are read at the same
            // index; a comment list shorter than that leaves a row's last field empty.
            var n = logOnNames.Length;
            // With two signatures the result is two lines such as "a;A Name;t1;c1", then the
            // CREATEDBY line with the user's login name, full name and long date, each field
            // followed by a semicolon.
            for (var i = 0; i < n; i++)
            {
                sb.Append(logOnNames[i]);
                sb.Append(";");
                sb.Append(fullNames[i]);
                sb.Append(";");
                sb.Append(timeSigned[i]);
                sb.Append(";");
                if (comments.Length > i) sb.Append(comments[i]);
                sb.Append(Environment.NewLine);
            }

            var createdDate = DateTime.Now.ToLongDateString();
            sb.Append("CREATEDBY=");
            sb.Append(_securityCheckProvider.GetUserName());
            sb.Append(";");
            sb.Append(_securityCheckProvider.GetUserFullName());
            sb.Append(";");
            sb.Append(createdDate);
            sb.Append(";");
            sb.Append(Environment.NewLine);

            return sb.ToString();
        }

        private bool IsOperationAllowed(uint id, bool showWarning, string eventType)
        {
            try
            {
                // Cleared first so a message from an earlier check does not outlive a later
                // successful one.
                ClearErrorMessage();
                switch (id)
                {
                    case 0: // No special operation required
                        return true;

                    case 7950: // Authorize Application
                        // Only this case asks the provider about the user; the warning text is set
                        // only when the caller asks for it, and the result is returned either way.
                        var securityWarning = IdCheckForUser(id, eventType);
                        if (!securityWarning)
                            if (showWarning)
                                ErrorMessage = ErrorStrings.NotAllowedToRunAppError;
                        return securityWarning;

                    case 10973:
                    case 10976:
                        return false;
                    default:
                        break;
                }

                // Ids not listed in the switch are allowed without asking the provider.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception becomes the error message, and the operation is then reported as
                // not allowed.
                ErrorMessage = ex.ToMessageAndCompleteStacktrace();
            }

            return false;
        }

        public bool IdCheckForUser(uint id, string eventType, string comment = "", bool useSecurityWarnings = false)
        {
            // With no provider every id is allowed.
            if (_securityCheckProvider == null)
                return true;
            return _securityCheckProvider.IsAllowed(id, 0, eventType, comment, useSecurityWarnings);
        }

        public void SetAuditDataSetName(string dataSetName, object appAuditSessionObject)
        {
            _securityCheckProvider.SetAuditDataSetName(dataSetName, appAuditSessionObject);
        }

        public bool IsPermissionIdExist(uint controlId)
        {
            return _securityCheckProvider.IsPermissionIdExist(controlId);
        }
    }
}
