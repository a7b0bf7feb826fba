using System.Diagnostics.CodeAnalysis;
using System.Windows;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.HomePage.Services;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.ImplAuditing;

namespace BrimerelFisher.Xcalibur.HomePage
{
    /// <summary>
    /// The program's start: it composes the parts, lets the program run only when the user is
    /// allowed to (operation 7950), and runs the bootstrapper until the main window closes.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class App : Application
    {
        private Bootstrapper _bootstrapper;

        /// <summary>
        /// The program's logger; null until the parts are composed.
        /// </summary>
        public static ILogger Logger { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            log4net.Config.XmlConfigurator.Configure();

            _bootstrapper = new Bootstrapper();
            _bootstrapper.Initialize();
            Logger = _bootstrapper.GetLogger();

            var permissionCheck = new AccessPermissionCheck(_bootstrapper.GetSecurityCheckProvider());
            if (!permissionCheck.IsAllowedToRunApplication())
            {
                Logger?.LogError(permissionCheck.ErrorMessage);
                MessageBox.Show(permissionCheck.ErrorMessage, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
                return;
            }

            _bootstrapper.Authorized(permissionCheck, new AuditTrailManager());
            _bootstrapper.Run(e.Args, null);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _bootstrapper?.Dispose();
            base.OnExit(e);
        }
    }
}
