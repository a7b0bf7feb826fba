// Stand-in for the view base class of the framework (not available here); see README.md.
using System.Collections.ObjectModel;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.StatusBar;
using BrimerelFisher.Xcalibur.Framework.UI.ToolBar;

namespace BrimerelFisher.Xcalibur.Framework.UI.ViewModel
{
    /// <summary>
    /// A view that brings its own menus and toolbar buttons. The shell calls <see cref="Activate"/>
    /// when the view is shown and <see cref="Deactivate"/> when another view takes its place. The
    /// first activation runs <see cref="OnInitialize"/>, <see cref="CreateMenu"/> and
    /// <see cref="CreateToolbar"/>; every activation merges <see cref="MenuItems"/> and
    /// <see cref="ToolBars"/> into the main window's menu and toolbar, and deactivation takes them
    /// out again.
    /// </summary>
    public abstract class ProvideCommandsViewModelBase : DisposableViewModel
    {
        private bool _isActive;

        /// <summary>
        /// Creates the view with the services that hold the main window's menu, toolbar and status bar.
        /// </summary>
        protected ProvideCommandsViewModelBase(IMenuService menuService, IToolBarService toolbarService,
            IStatusBarService statusBarService)
        {
            MenuService = menuService;
            ToolbarService = toolbarService;
            StatusBarService = statusBarService;
        }

        /// <summary>
        /// The service holding the main window's menu.
        /// </summary>
        public IMenuService MenuService { get; }

        /// <summary>
        /// The service holding the main window's toolbar.
        /// </summary>
        public IToolBarService ToolbarService { get; }

        /// <summary>
        /// The service holding the main window's status bar.
        /// </summary>
        public IStatusBarService StatusBarService { get; }

        /// <summary>
        /// The view's top-level menu entries, merged into the main window's menu while the view is active.
        /// </summary>
        public ObservableCollection<MenuItemBase> MenuItems { get; } = new ObservableCollection<MenuItemBase>();

        /// <summary>
        /// The view's toolbar entries, merged into the main window's toolbar while the view is active.
        /// </summary>
        public ObservableCollection<ToolBarItemBase> ToolBars { get; } = new ObservableCollection<ToolBarItemBase>();

        /// <summary>
        /// True once the first activation has built the view's menus and toolbar.
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// True while the view is shown.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            private set => SetProperty(ref _isActive, value);
        }

        /// <summary>
        /// Shows the view's menus and toolbar; the first call builds them.
        /// </summary>
        public void Activate()
        {
            if (IsActive)
            {
                return;
            }

            if (!IsInitialized)
            {
                IsInitialized = true;
                OnInitialize();
                CreateMenu();
                CreateToolbar();
            }

            MenuService?.MergeMenu(MenuItems);
            ToolbarService?.MergeToolBar(ToolBars);
            IsActive = true;
            OnActivate();
        }

        /// <summary>
        /// Takes the view's menus and toolbar out of the main window's.
        /// </summary>
        public void Deactivate()
        {
            if (!IsActive)
            {
                return;
            }

            MenuService?.RemoveMenu(MenuItems);
            ToolbarService?.RemoveToolBar(ToolBars);
            IsActive = false;
            OnDeactivate();
        }

        /// <summary>
        /// Runs once, at the first activation, before the menus and the toolbar are built.
        /// </summary>
        protected virtual void OnInitialize()
        {
        }

        /// <summary>
        /// Builds <see cref="MenuItems"/>; the base clears it, so overrides call it first.
        /// </summary>
        protected virtual void CreateMenu()
        {
            MenuItems.Clear();
        }

        /// <summary>
        /// Builds <see cref="ToolBars"/>; the base clears it, so overrides call it first.
        /// </summary>
        protected virtual void CreateToolbar()
        {
            ToolBars.Clear();
        }

        /// <summary>
        /// Runs at each activation, after the menus and the toolbar are shown.
        /// </summary>
        protected virtual void OnActivate()
        {
        }

        /// <summary>
        /// Runs at each deactivation, after the menus and the toolbar are taken out.
        /// </summary>
        protected virtual void OnDeactivate()
        {
        }

        /// <summary>
        /// Deactivates the view before it is released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Deactivate();
            }

            base.Dispose(disposing);
        }
    }
}
