// Stand-in for the service contracts of the framework and UX library (not available here); see
// README.md.
namespace BrimerelFisher.UXLibrary.Common.Logging
{
    /// <summary>
    /// Writes the program's log.
    /// </summary>
    public interface ILogger
    {
    }
}

namespace BrimerelFisher.UXLibrary.Common.Services
{
    /// <summary>
    /// Shows message boxes.
    /// </summary>
    public interface IMessageBoxService
    {
    }

    /// <summary>
    /// Shows a view model's view as a modal dialog.
    /// </summary>
    public interface IModalDialogService
    {
    }

    /// <summary>
    /// Shows the file open, file save and folder dialogs.
    /// </summary>
    public interface IFileSystemDialogService
    {
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.Menu
{
    /// <summary>
    /// Creates menu entries and merges menus into the main window's menu.
    /// </summary>
    public interface IMenuService
    {
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.ToolBar
{
    /// <summary>
    /// Creates toolbar entries.
    /// </summary>
    public interface IToolBarService
    {
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.StatusBar
{
    /// <summary>
    /// Shows texts in the main window's status bar.
    /// </summary>
    public interface IStatusBarService
    {
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.Dialog
{
    /// <summary>
    /// Shows a view model's view as a modeless window.
    /// </summary>
    public interface IModelessDialogService
    {
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.Helps
{
    /// <summary>
    /// Opens the help.
    /// </summary>
    public interface IShowHelpService
    {
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.ViewModel
{
    using BrimerelFisher.UXLibrary.Common;

    /// <summary>
    /// Creates the view models that the container composes.
    /// </summary>
    public interface IViewModelFactory
    {
    }

    /// <summary>
    /// A view whose changes can be saved.
    /// </summary>
    public interface ISavable
    {
    }

    /// <summary>
    /// The metadata of a view: its name and how it is shown.
    /// </summary>
    public interface IViewMetaDataAttribute
    {
    }

    /// <summary>
    /// The part of the application controller that the framework's services use.
    /// </summary>
    public interface IApplicationControllerBase
    {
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
