// Stand-in for the service contracts of the framework and UX library (not available here); see
// README.md.
namespace BrimerelFisher.UXLibrary.Common.Logging
{
    using System;

    /// <summary>
    /// Writes the program's log. Messages with arguments are composite format strings
    /// (<see cref="string.Format(string, object[])"/>).
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Writes an informational message.
        /// </summary>
        void LogInformation(string message, params object[] args);

        /// <summary>
        /// Writes a warning.
        /// </summary>
        void LogWarning(string message, params object[] args);

        /// <summary>
        /// Writes an error message.
        /// </summary>
        void LogError(string message, params object[] args);

        /// <summary>
        /// Writes an error message with the exception that caused it.
        /// </summary>
        void LogError(string message, Exception exception);

        /// <summary>
        /// Writes an exception as an error.
        /// </summary>
        void LogError(Exception exception);

        /// <summary>
        /// Writes a message in the given category.
        /// </summary>
        void Log(string message, LogCategory category);
    }
}

namespace BrimerelFisher.UXLibrary.Common.Services
{
    using System.Threading.Tasks;
    using System.Windows;

    /// <summary>
    /// Shows message boxes. The arguments and results are WPF's message box types.
    /// </summary>
    public interface IMessageBoxService
    {
        /// <summary>
        /// Shows a message with an OK button.
        /// </summary>
        MessageBoxResult Show(string messageBoxText);

        /// <summary>
        /// Shows a message with a caption and the given buttons.
        /// </summary>
        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button);

        /// <summary>
        /// Shows a message with a caption, the given buttons and an icon.
        /// </summary>
        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);

        /// <summary>
        /// Shows a message; <paramref name="defaultResult"/> (null: the box's own default) is the
        /// button that is preselected.
        /// </summary>
        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult? defaultResult);

        /// <summary>
        /// Shows a message owned by <paramref name="owner"/>.
        /// </summary>
        MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);
    }

    /// <summary>
    /// Shows message boxes without blocking the caller's thread.
    /// </summary>
    public interface IMessageBoxServiceAsync
    {
        /// <summary>
        /// Shows the message on the UI thread; the task ends with the button the user pressed.
        /// </summary>
        Task<MessageBoxResult> ShowAsync(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);
    }

    /// <summary>
    /// Shows a view model's view as a modal dialog.
    /// </summary>
    public interface IModalDialogService
    {
        /// <summary>
        /// Shows the view of <paramref name="viewModel"/> in a modal window and returns the dialog
        /// result once it is closed (see the implementation for how the view is found).
        /// </summary>
        bool? ShowModalDialog(object viewModel, WindowOptions options = null);
    }

    /// <summary>
    /// Shows the file open, file save and folder dialogs.
    /// </summary>
    public interface IFileSystemDialogService
    {
        /// <summary>
        /// Lets the user pick files; returns the chosen paths, or an empty array when cancelled.
        /// </summary>
        string[] ShowFileOpenDialog(Window owner, FileOpenDialogOptions options);

        /// <summary>
        /// Lets the user choose a file to save to; returns the path, or null when cancelled.
        /// </summary>
        string ShowFileSaveDialog(Window owner, FileSaveDialogOptions options);

        /// <summary>
        /// Lets the user pick a folder; returns its path, or null when cancelled.
        /// </summary>
        string ShowSelectDirectoryDialog(Window owner, SelectDirectoryDialogOptions options);
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.Menu
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Creates menu entries and merges menus into the main window's menu.
    /// </summary>
    public interface IMenuService
    {
        /// <summary>
        /// The main window's menu: the merged top-level entries, in ascending <see cref="MenuItemBase.Order"/>.
        /// </summary>
        ReadOnlyObservableCollection<MenuItemBase> MenuItems { get; }

        /// <summary>
        /// Creates a menu entry that runs a command.
        /// </summary>
        MenuCommandItem CreateMenuCommandItem();

        /// <summary>
        /// Creates a menu entry that is shown only while its command can run.
        /// </summary>
        MenuVisibilityCommandItem CreateMenuVisibilityCommandItem();

        /// <summary>
        /// Creates a menu holding other entries.
        /// </summary>
        MenuGroupItem CreateMenuGroupItem();

        /// <summary>
        /// Creates a separator line.
        /// </summary>
        MenuSeparatorItem CreateMenuSeparatorItem();

        /// <summary>
        /// Adds the entries to the main window's menu; groups with the display name of a group
        /// already there are shown as one group.
        /// </summary>
        void MergeMenu(IEnumerable<MenuItemBase> menuItems);

        /// <summary>
        /// Takes entries added by <see cref="MergeMenu"/> out of the main window's menu again.
        /// </summary>
        void RemoveMenu(IEnumerable<MenuItemBase> menuItems);
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.ToolBar
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Creates toolbar entries and holds the main window's toolbar.
    /// </summary>
    public interface IToolBarService
    {
        /// <summary>
        /// The main window's toolbar: the merged entries, usually <see cref="ToolBarGroupItem"/>s.
        /// </summary>
        ReadOnlyObservableCollection<ToolBarItemBase> ToolBarItems { get; }

        /// <summary>
        /// Creates a button that runs a command.
        /// </summary>
        ToolBarCommandItem CreateToolBarCommandItem();

        /// <summary>
        /// Creates a button that stays pressed until pressed again.
        /// </summary>
        ToolBarToggleCommandItem CreateToolBarToggleCommandItem();

        /// <summary>
        /// Creates a button with three states.
        /// </summary>
        ToolBarTriStateCommandItem CreateToolBarTriStateCommandItem();

        /// <summary>
        /// Creates a group of buttons.
        /// </summary>
        ToolBarGroupItem CreateToolBarGroupItem();

        /// <summary>
        /// Adds the entries to the main window's toolbar.
        /// </summary>
        void MergeToolBar(IEnumerable<ToolBarItemBase> toolBarItems);

        /// <summary>
        /// Takes entries added by <see cref="MergeToolBar"/> out of the main window's toolbar again.
        /// </summary>
        void RemoveToolBar(IEnumerable<ToolBarItemBase> toolBarItems);
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.StatusBar
{
    using System.ComponentModel;

    /// <summary>
    /// Holds the text of the main window's status bar.
    /// </summary>
    public interface IStatusBarService : INotifyPropertyChanged
    {
        /// <summary>
        /// The text the status bar shows.
        /// </summary>
        string StatusText { get; set; }
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.Dialog
{
    /// <summary>
    /// Shows a view model's view as a modeless window.
    /// </summary>
    public interface IModelessDialogService
    {
        /// <summary>
        /// Shows the view of <paramref name="viewModel"/> in a window that does not block the caller.
        /// </summary>
        void ShowModelessDialog(IModelessWindowViewModel viewModel, BrimerelFisher.UXLibrary.Common.Services.WindowOptions options = null);

        /// <summary>
        /// The open window with the given title, or null when none is open.
        /// </summary>
        IModelessWindow GetWindowByTitle(string title);
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.Helps
{
    /// <summary>
    /// Opens the help.
    /// </summary>
    public interface IShowHelpService
    {
        /// <summary>
        /// Opens the help file at the given topic (see <see cref="ApplicationHelpTopics"/>).
        /// </summary>
        void ShowHelpByTopic(string topic);

        /// <summary>
        /// Opens the help file at its start page.
        /// </summary>
        void ShowHelpFile();
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.ViewModel
{
    /// <summary>
    /// Creates the view models that the container composes.
    /// </summary>
    public interface IViewModelFactory
    {
        /// <summary>
        /// The view model of type <typeparamref name="T"/> from the container: the shared instance,
        /// created on first use, or a new one for parts that are not shared.
        /// </summary>
        T GetOrCreateViewModel<T>() where T : class;

        /// <summary>
        /// Same as <see cref="GetOrCreateViewModel{T}"/>.
        /// </summary>
        T CreateOrGetExistingViewModel<T>() where T : class;
    }

    /// <summary>
    /// A view whose changes can be saved before it is closed.
    /// </summary>
    public interface ISavable
    {
        /// <summary>
        /// True when the view holds unsaved changes.
        /// </summary>
        bool IsDirty();

        /// <summary>
        /// Asks the user whether to save, and saves; returns true when closing should be cancelled.
        /// </summary>
        bool Save();

        /// <summary>
        /// Forgets the unsaved changes.
        /// </summary>
        void ClearDirtyFlag();
    }

    /// <summary>
    /// The metadata of a view: its name, menu position and toolbar images.
    /// </summary>
    public interface IViewMetaDataAttribute
    {
        /// <summary>
        /// The key the view is listed and created by.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The key of the localized menu label of the view (a CommandStrings resource name).
        /// </summary>
        string DisplayNameKey { get; }

        /// <summary>
        /// Position of the view among the views; lower comes first, the home view is 0.
        /// </summary>
        int Order { get; }

        /// <summary>
        /// The small toolbar image.
        /// </summary>
        string RegularImageSource { get; }

        /// <summary>
        /// The large toolbar image.
        /// </summary>
        string LargeImageSource { get; }

        /// <summary>
        /// The shortcut text shown next to the view's menu entry, or null.
        /// </summary>
        string InputGestureText { get; }
    }

    /// <summary>
    /// The part of the application controller that the framework's services use.
    /// </summary>
    public interface IApplicationControllerBase
    {
        /// <summary>
        /// Raised once the start-up steps that run after the main window is shown have ended.
        /// </summary>
        event System.EventHandler ApplicationInitialized;

        /// <summary>
        /// Raised with false to disable the application's commands and with true to enable them again.
        /// </summary>
        event System.EventHandler<bool> ApplicationEnabling;

        /// <summary>
        /// Raised when a start-up step that runs after the main window is shown fails.
        /// </summary>
        event System.EventHandler<System.Exception> ApplicationInitializationError;

        /// <summary>
        /// What the application knows of the system it runs on.
        /// </summary>
        BrimerelFisher.Xcalibur.Service.Contract.Application.ISystemModel SystemModel { get; }

        /// <summary>
        /// The settings of the user.
        /// </summary>
        BrimerelFisher.Xcalibur.Service.Contract.Application.IUserSettings UserSettings { get; }
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI
{
    using BrimerelFisher.UXLibrary.Common.Logging;
    using BrimerelFisher.UXLibrary.Common.Services;
    using BrimerelFisher.Xcalibur.Framework.UI.Dialog;
    using BrimerelFisher.Xcalibur.Framework.UI.Helps;
    using BrimerelFisher.Xcalibur.Framework.UI.Menu;
    using BrimerelFisher.Xcalibur.Framework.UI.StatusBar;
    using BrimerelFisher.Xcalibur.Framework.UI.ToolBar;
    using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;

    /// <summary>
    /// The services every view uses.
    /// </summary>
    public interface IViewCoreServices
    {
        IViewModelFactory ViewModelFactory { get; }

        IMenuService MenuService { get; }

        IToolBarService ToolBarService { get; }

        IStatusBarService StatusBarService { get; }

        IModalDialogService DialogService { get; }

        IModelessDialogService ModelessDialogService { get; }

        IMessageBoxService MessageBoxService { get; }

        IFileSystemDialogService FileDialogService { get; }

        IShowHelpService ShowHelpService { get; }

        ILogger Logger { get; }
    }
}
