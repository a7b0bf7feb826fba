/*
 * Bundles thirteen shared UI and application services into one object that views can import as a
 * single dependency. The composition container builds it through the importing constructor,
 * supplying every service, and each one is stored once and exposed unchanged through a read-only
 * property. The same instance also satisfies the core-services interface, so callers holding
 * either interface reach the same stored services.
 */
using System.ComponentModel.Composition;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.Framework.UI;
using BrimerelFisher.Xcalibur.Framework.UI.Dialog;
using BrimerelFisher.Xcalibur.Framework.UI.Helps;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.StatusBar;
using BrimerelFisher.Xcalibur.Framework.UI.ToolBar;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.Service.Contract;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    /// <summary>
    /// Only the default-services contract is exported here, so an import that asks for the
    /// core-services contract is not matched by this attribute, even though the class implements
    /// it.
    /// </summary>
    [Export(typeof(IViewDefaultServices))]
    internal class ViewDefaultServices : IViewDefaultServices, IViewCoreServices
    {
        /// <summary>
        /// The container uses this constructor, so each of the thirteen parameters must resolve to
        /// an export or composition of this part fails. Arguments are stored as given, with no null
        /// checks.
        /// </summary>
        [ImportingConstructor]
        public ViewDefaultServices(IViewModelFactory viewModelFactory, IMenuService menuService, IToolBarService toolBarService,
            IStatusBarService statusBarService, IModalDialogService dialogService, IMessageBoxService messageBoxService,
            IFileSystemDialogService fileDialogService, IApplicationController applicationController,
            IAccessPermissionCheck accessPermissionCheck, IShowHelpService showHelpService, IModelessDialogService modelessDialogService,
            ILogger logger, IAuditTrailManager auditTrailManager)
        {
            this.ViewModelFactory = viewModelFactory;
            this.DialogService = dialogService;
            this.MenuService = menuService;
            this.ToolBarService = toolBarService;
            this.StatusBarService = statusBarService;
            this.MessageBoxService = messageBoxService;
            this.FileDialogService = fileDialogService;
            this.ApplicationController = applicationController;
            this.AccessPermissionCheck = accessPermissionCheck;
            this.ShowHelpService = showHelpService;
            this.ModelessDialogService = modelessDialogService;
            this.Logger = logger;
            this.AuditTrailManager = auditTrailManager;
        }

        /// <summary>
        /// These get-only properties are set once in the constructor and cannot be replaced for the
        /// lifetime of the instance.
        /// </summary>
        public IViewModelFactory ViewModelFactory { get; }
        public IMenuService MenuService { get; }
        public IToolBarService ToolBarService { get; }
        public IStatusBarService StatusBarService { get; }
        public IModalDialogService DialogService { get; }
        public IModelessDialogService ModelessDialogService { get; }
        public IMessageBoxService MessageBoxService { get; }
        public IFileSystemDialogService FileDialogService { get; }
        public IApplicationController ApplicationController { get; }
        public IAccessPermissionCheck AccessPermissionCheck { get; }
        public IAuditTrailManager AuditTrailManager { get; }
        public IShowHelpService ShowHelpService { get; }
        public ILogger Logger { get; }
    }
}
