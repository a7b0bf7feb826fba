// Stand-in for the menu and toolbar items of the framework (not available here); see README.md.
// The items are plain data that the main window's menu and toolbar bind to.
using System.Collections.ObjectModel;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;

namespace BrimerelFisher.Xcalibur.Framework.UI.Menu
{
    /// <summary>
    /// An entry of a menu.
    /// </summary>
    public abstract class MenuItemBase : ViewModelBase
    {
        private bool _isVisible = true;
        private bool _isEnabled = true;

        /// <summary>
        /// Entries are shown in ascending order.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// The owner of the menu the entry belongs to; merged menus keep their owner's entries together.
        /// </summary>
        public object MenuOwner { get; set; }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public object Tag { get; set; }
    }

    /// <summary>
    /// A menu entry that runs a command.
    /// </summary>
    public class MenuCommandItem : MenuItemBase
    {
        private bool _isChecked;

        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        public bool IsCheckable { get; set; }

        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }

        public string InputGestureText { get; set; }
    }

    /// <summary>
    /// A menu entry that is shown only while its command can run.
    /// </summary>
    public class MenuVisibilityCommandItem : MenuCommandItem
    {
    }

    /// <summary>
    /// A line between menu entries.
    /// </summary>
    public class MenuSeparatorItem : MenuItemBase
    {
    }

    /// <summary>
    /// A menu holding other entries, e.g. File or Help.
    /// </summary>
    public class MenuGroupItem : MenuItemBase
    {
        public ObservableCollection<MenuItemBase> Items { get; } = new ObservableCollection<MenuItemBase>();
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.ToolBar
{
    /// <summary>
    /// The states of a three-state toolbar button.
    /// </summary>
    public enum TriStateButtonState
    {
        Disabled,
        LockToOffset,
        LockDisabled
    }

    /// <summary>
    /// An entry of a toolbar.
    /// </summary>
    public abstract class ToolBarItemBase : ViewModelBase
    {
        private bool _isVisible = true;
        private bool _isEnabled = true;

        public int Order { get; set; }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public string RegularImageSource { get; set; }

        public string LargeImageSource { get; set; }

        public object Tag { get; set; }
    }

    /// <summary>
    /// A toolbar button that runs a command.
    /// </summary>
    public class ToolBarCommandItem : ToolBarItemBase
    {
        private string _toolTip;

        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        public string ToolTip
        {
            get => _toolTip;
            set => SetProperty(ref _toolTip, value);
        }
    }

    /// <summary>
    /// A toolbar button that stays pressed until pressed again.
    /// </summary>
    public class ToolBarToggleCommandItem : ToolBarCommandItem
    {
        private bool _isChecked;

        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }
    }

    /// <summary>
    /// A toolbar button with three states.
    /// </summary>
    public class ToolBarTriStateCommandItem : ToolBarCommandItem
    {
        private TriStateButtonState _state;

        public TriStateButtonState State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }
    }

    /// <summary>
    /// A group of toolbar buttons shown together.
    /// </summary>
    public class ToolBarGroupItem : ToolBarItemBase
    {
        public ObservableCollection<ToolBarItemBase> Items { get; } = new ObservableCollection<ToolBarItemBase>();
    }
}
