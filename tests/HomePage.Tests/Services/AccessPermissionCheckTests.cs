/*
 * Checks that the permission check follows the security provider: forbidding operation 7950 stops
 * the application from running and sets its message, and a forbidden control is hidden unless the
 * same id is also set to be shown disabled.
 */
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.ImplAuditing;
using Xunit;

namespace HomePage.Tests.Services
{
    public class AccessPermissionCheckTests
    {
        [Fact]
        public void RunningTheApplicationNeedsOperation7950()
        {
            using (var container = Composition.Create())
            {
                var check = container.GetExportedValue<IAccessPermissionCheck>();
                // Nothing is forbidden yet, so the application may run and no error is set.
                Assert.True(check.IsAllowedToRunApplication());
                Assert.False(check.HasError);

                ((SecurityCheckProvider)container.GetExportedValue<ISecurityCheckProvider>()).Forbid(7950);

                Assert.False(check.IsAllowedToRunApplication());
                Assert.Equal(ErrorStrings.NotAllowedToRunAppError, check.ErrorMessage);
            }
        }

        [Fact]
        public void AForbiddenControlStaysVisibleOnlyWhenShownDisabled()
        {
            using (var container = Composition.Create())
            {
                var check = container.GetExportedValue<IAccessPermissionCheck>();
                var security = (SecurityCheckProvider)container.GetExportedValue<ISecurityCheckProvider>();
                security.Forbid(32906);
                Assert.True(check.IsControlForbidden(32906));
                // Forbidden alone hides the control.
                Assert.False(check.IsControlVisible(32906));

                security.Disable(32906);
                // Disabling it as well keeps it visible, shown disabled.
                Assert.True(check.IsControlVisible(32906));
            }
        }
    }
}
