using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.Xcalibur.Framework.UI;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.StatusBar;
using BrimerelFisher.Xcalibur.Framework.UI.ToolBar;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.Contract;
using Brimerel.Xcalibur.Service.Utilities;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Main
{
    /// <summary>
    /// The main window: its title, menu, toolbar and the current view. It shows the views the
    /// application controller lists, switching them on the controller's requests, and merges the
    /// active view's menus and toolbar into the window's.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class MainWindowViewModel : ViewModelBase
    {
        private readonly IViewDefaultServices _viewServices;
        private readonly IApplicationController _applicationController;
        private readonly IMainWindowGhController _ghController;
        private readonly IAcquisitionProxyController _acquisitionProxyController;
        private readonly IMainWindowStudyController _studyController;
        private readonly ICurrentExperimentController _currentExperimentController;
        private readonly IAutosamplerProvider _autosamplerProvider;
        private readonly List<ViewModelBase> _shownViews = new List<ViewModelBase>();
        private readonly Dictionary<string, ToolBarToggleCommandItem> _viewButtons = new Dictionary<string, ToolBarToggleCommandItem>();
        private readonly Dictionary<string, MenuCommandItem> _viewMenuItems = new Dictionary<string, MenuCommandItem>();

        private string _title;
        private bool _isEnabled = true;
        private ViewModelBase _currentView;
        private string _currentViewName;
        private bool _isCloseConfirmed;

        [ImportingConstructor]
        public MainWindowViewModel(IViewDefaultServices viewServices,
            IMainWindowGhController ghController,
            IAcquisitionProxyController acquisitionProxyController,
            IMainWindowHelpController helpController,
            IMainWindowStudyController studyController,
            ICurrentExperimentController currentExperimentController,
            IAutosamplerProvider autosamplerProvider)
        {
            _viewServices = viewServices;
            _applicationController = viewServices.ApplicationController;
            _ghController = ghController;
            _acquisitionProxyController = acquisitionProxyController;
            _studyController = studyController;
            _currentExperimentController = currentExperimentController;
            _autosamplerProvider = autosamplerProvider;
            HelpController = helpController;
            ShowViewCommand = new RelayCommand<string>(name => _applicationController.ShowView(name));
            _title = _applicationController.CurrentApplicationTitle;

            _applicationController.ShowViewAndExecuteCommandRequested += (s, e) => WpfUtils.SafeInvoke(() => ShowView(e));
            _applicationController.ShowTrayNameExecuteCommandRequested += (s, e) => WpfUtils.SafeInvoke(() => ShowTrayNameDialog(e));
            _applicationController.CloseApplicationRequested += (s, e) => WpfUtils.SafeInvoke(() => CloseForSourceChange(e));
            _applicationController.CurrentApplicationTitleChange += (s, e) => Title = e;
            _applicationController.ApplicationEnabling += (s, e) => IsEnabled = e;
            _applicationController.ApplicationInitializationError += (s, e) => WpfUtils.SafeInvoke(() => ShowInitializationError(e));
            _applicationController.RequestRefreshView += (s, e) => WpfUtils.SafeInvoke(RefreshViewEntries);
        }

        /// <summary>
        /// Raised when the window is to close without asking the views again.
        /// </summary>
        public event EventHandler CloseRequested;

        public string Title
        {
            get => _title;
            private set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// False while the application's commands are disabled.
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            private set => SetProperty(ref _isEnabled, value);
        }

        /// <summary>
        /// The view shown in the window.
        /// </summary>
        public ViewModelBase CurrentView
        {
            get => _currentView;
            private set => SetProperty(ref _currentView, value);
        }

        public ReadOnlyObservableCollection<MenuItemBase> MenuItems => _viewServices.MenuService.MenuItems;

        public ReadOnlyObservableCollection<ToolBarItemBase> ToolBarItems => _viewServices.ToolBarService.ToolBarItems;

        public IStatusBarService StatusBar => _viewServices.StatusBarService;

        /// <summary>
        /// The info panel: the acquisition queue and the run status.
        /// </summary>
        [Import]
        public InfoViewModel Info { get; set; }

        /// <summary>
        /// The Help menu's commands; F1 opens the home page help.
        /// </summary>
        public IMainWindowHelpController HelpController { get; }

        /// <summary>
        /// Shows the view whose name is the parameter.
        /// </summary>
        public ICommand ShowViewCommand { get; }

        /// <summary>
        /// Builds the window's menus and view buttons, asks for the study name, shows the home view
        /// and starts the current experiment's controller. Cancelling the study name at start-up
        /// closes the window.
        /// </summary>
        public void OnStartUp()
        {
            BuildMenusAndViewButtons();

            var studyArgs = new ChangeStudyNameCommandArgs { IsStartUp = true };
            _studyController.ChangeStudyNameCommand.Execute(studyArgs);
            if (studyArgs.CloseApplication)
            {
                Close();
                return;
            }

            var homeView = _applicationController.ViewsMetaData.ContainsKey(ViewNames.RoadMapView)
                ? ViewNames.RoadMapView
                : _applicationController.ViewsMetaData.Values.OrderBy(m => m.Order).Select(m => m.Id).FirstOrDefault();
            if (homeView != null)
            {
                _applicationController.ShowView(homeView);
            }

            AsyncUtilities.FireAndForget(_currentExperimentController.Init(),
                ex => _viewServices.Logger?.LogError("The current experiment could not be read", ex));
        }

        public void OpenSequenceSetupView()
        {
            _applicationController.ShowView(ViewNames.SequenceSetupView);
        }

        public void OpenAcquireXView()
        {
            _applicationController.ShowView(ViewNames.AcquireXView);
        }

        /// <summary>
        /// Asks each shown view with unsaved changes to save; false when one of them cancels the
        /// closing. A close the application asked for is not asked again.
        /// </summary>
        public bool CanClose()
        {
            if (_isCloseConfirmed)
            {
                return true;
            }

            return !DirtyViews().Any(savable => savable.Save());
        }

        private List<ISavable> DirtyViews() => _shownViews.OfType<ISavable>().Where(s => s.IsDirty()).ToList();

        private void Close()
        {
            _isCloseConfirmed = true;
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void ShowView(ChangeViewCommandArgs args)
        {
            if (!_applicationController.ViewFactories.TryGetValue(args.ViewName, out var factory))
            {
                _viewServices.Logger?.LogWarning($"There is no view {args.ViewName}");
                return;
            }

            var view = factory();
            if (view != CurrentView)
            {
                (CurrentView as ProvideCommandsViewModelBase)?.Deactivate();
                if (!_shownViews.Contains(view))
                {
                    _shownViews.Add(view);
                }

                CurrentView = view;
                _currentViewName = args.ViewName;
                (view as ProvideCommandsViewModelBase)?.Activate();
                RefreshViewEntries();
            }

            args.ViewActivatedAction?.Invoke(view);
        }

        /// <summary>
        /// The File menu's study name entry, a View menu and a toolbar button for each view, and the
        /// Action menu: the acquisition and device entries with the card entries.
        /// </summary>
        private void BuildMenusAndViewButtons()
        {
            var menuService = _viewServices.MenuService;

            var fileMenu = menuService.CreateMenuGroupItem();
            fileMenu.DisplayName = CommandStrings.File_TopMenu_MenuLabel;
            fileMenu.MenuOwner = this;
            var changeStudyName = menuService.CreateMenuCommandItem();
            changeStudyName.Command = _studyController.ChangeStudyNameCommand;
            changeStudyName.CommandParameter = new ChangeStudyNameCommandArgs();
            changeStudyName.Order = 100;
            changeStudyName.MenuOwner = this;
            _studyController.ChangeMenuItemTextCommand.Execute(changeStudyName);
            fileMenu.Items.Add(changeStudyName);

            var viewMenu = menuService.CreateMenuGroupItem();
            viewMenu.DisplayName = CommandStrings.View_TopMenu_MenuLabel;
            viewMenu.Order = 15;
            viewMenu.MenuOwner = this;

            var viewGroup = _viewServices.ToolBarService.CreateToolBarGroupItem();
            foreach (var metaData in _applicationController.ViewsMetaData.Values.OrderBy(m => m.Order))
            {
                var label = CommandStrings.ResourceManager.GetString(metaData.DisplayNameKey, CommandStrings.Culture) ?? metaData.DisplayNameKey;

                var menuItem = menuService.CreateMenuCommandItem();
                menuItem.DisplayName = label;
                menuItem.Command = ShowViewCommand;
                menuItem.CommandParameter = metaData.Id;
                menuItem.InputGestureText = metaData.InputGestureText;
                menuItem.IsCheckable = true;
                menuItem.Order = metaData.Order;
                menuItem.MenuOwner = this;
                viewMenu.Items.Add(menuItem);
                _viewMenuItems[metaData.Id] = menuItem;

                var button = _viewServices.ToolBarService.CreateToolBarToggleCommandItem();
                button.DisplayName = label;
                button.ToolTip = label;
                button.RegularImageSource = metaData.RegularImageSource;
                button.LargeImageSource = metaData.LargeImageSource;
                button.Command = ShowViewCommand;
                button.CommandParameter = metaData.Id;
                button.Order = metaData.Order;
                viewGroup.Items.Add(button);
                _viewButtons[metaData.Id] = button;
            }

            var actionMenu = _acquisitionProxyController.ActionMenu;
            actionMenu.MenuOwner = this;
            _ghController.BuildMenu(actionMenu);

            menuService.MergeMenu(new[] { fileMenu, viewMenu, actionMenu });
            _viewServices.ToolBarService.MergeToolBar(new[] { viewGroup });
            RefreshViewEntries();
        }

        /// <summary>
        /// Marks the current view's entries and shows the toolbar images in the size the user chose.
        /// </summary>
        private void RefreshViewEntries()
        {
            foreach (var entry in _viewButtons)
            {
                var isCurrent = entry.Key == _currentViewName;
                entry.Value.IsChecked = isCurrent;
                entry.Value.ChangeImage(_applicationController.UserSettings.ShowLargeIcons);
                _viewMenuItems[entry.Key].IsChecked = isCurrent;
            }
        }

        /// <summary>
        /// The tray dialog for the current view; the view takes the tray the user confirms.
        /// </summary>
        private void ShowTrayNameDialog(string trayName)
        {
            var trayNames = new ObservableCollection<string>(_autosamplerProvider.GetAutosamplerTrayNames());
            var dialog = new AutosamplerTrayNameViewModel(trayNames, trayName, _viewServices.ShowHelpService);
            if (_viewServices.DialogService.ShowModalDialog(dialog) == true && CurrentView is IUseTrayName useTrayName)
            {
                useTrayName.UpdateTrayInfo(dialog.SelectedTrayName, dialog.IsDirty);
            }
        }

        /// <summary>
        /// The device source changed: the views with unsaved changes are offered to save, then the
        /// application closes unless one of them cancels.
        /// </summary>
        private void CloseForSourceChange(CloseRequestEnum closeRequest)
        {
            if (!_ghController.BackendRequestedPromptBeforeApplicationClosing(DirtyViews(), closeRequest == CloseRequestEnum.SwitchToGh))
            {
                Close();
            }
        }

        private void ShowInitializationError(Exception exception)
        {
            _viewServices.Logger?.LogError("The application could not be initialized", exception);
            _viewServices.MessageBoxService?.Show(exception.Message, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
