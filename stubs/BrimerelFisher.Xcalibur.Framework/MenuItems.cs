// Stand-in for the menu and toolbar items of the framework (not available here); see README.md.
// The items are plain data that the main window's menu and toolbar bind to.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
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

        /// <summary>
        /// Free text carried by the entry, e.g. the file of a recent-file entry.
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// A copy of the entry (and, for groups, of all entries below it) without the copy's change subscribers.
        /// </summary>
        public MenuItemBase DeepClone()
        {
            var clone = (MenuItemBase)Activator.CreateInstance(GetType());
            CopyTo(clone);
            return clone;
        }

        /// <summary>
        /// Copies this entry's settings to <paramref name="target"/>, an entry of the same type.
        /// </summary>
        protected virtual void CopyTo(MenuItemBase target)
        {
            target.DisplayName = DisplayName;
            target.Order = Order;
            target.MenuOwner = MenuOwner;
            target.IsVisible = IsVisible;
            target.IsEnabled = IsEnabled;
            target.Tag = Tag;
        }
    }

    /// <summary>
    /// A menu holding other entries, e.g. File or Help. Command entries are groups too (their
    /// entries show as a submenu).
    /// </summary>
    public class MenuGroupItem : MenuItemBase
    {
        public ObservableCollection<MenuItemBase> Items { get; } = new ObservableCollection<MenuItemBase>();

        /// <inheritdoc />
        protected override void CopyTo(MenuItemBase target)
        {
            base.CopyTo(target);
            var group = (MenuGroupItem)target;
            foreach (var item in Items)
            {
                group.Items.Add(item.DeepClone());
            }
        }
    }

    /// <summary>
    /// A menu entry that runs a command. Marked as no MEF part so that MEF does not read the
    /// WPF-typed <see cref="KeyBinding"/> when it scans the assembly (e.g. under Mono).
    /// </summary>
    [PartNotDiscoverable]
    public class MenuCommandItem : MenuGroupItem
    {
        private bool _isChecked;

        // Kept as object so that the class loads where WPF is missing (e.g. under Mono).
        private object _keyBinding;

        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        public bool IsCheckable { get; set; }

        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }

        public string InputGestureText { get; set; }

        /// <summary>
        /// The keyboard shortcut of the entry; the main window adds it to its input bindings.
        /// </summary>
        public KeyBinding KeyBinding
        {
            get => (KeyBinding)_keyBinding;
            set => _keyBinding = value;
        }

        /// <inheritdoc />
        protected override void CopyTo(MenuItemBase target)
        {
            base.CopyTo(target);
            var item = (MenuCommandItem)target;
            item.Command = Command;
            item.CommandParameter = CommandParameter == this ? item : CommandParameter;
            item.IsCheckable = IsCheckable;
            item.IsChecked = IsChecked;
            item.InputGestureText = InputGestureText;
            item._keyBinding = _keyBinding;
        }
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
        private string _regularImageSource;
        private string _largeImageSource;
        private bool _useLargeImage;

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

        public string RegularImageSource
        {
            get => _regularImageSource;
            set
            {
                if (SetProperty(ref _regularImageSource, value))
                {
                    OnPropertyChanged(nameof(ImageSource));
                }
            }
        }

        public string LargeImageSource
        {
            get => _largeImageSource;
            set
            {
                if (SetProperty(ref _largeImageSource, value))
                {
                    OnPropertyChanged(nameof(ImageSource));
                }
            }
        }

        /// <summary>
        /// The image the button shows: <see cref="LargeImageSource"/> after <c>ChangeImage(true)</c>,
        /// otherwise <see cref="RegularImageSource"/>.
        /// </summary>
        public string ImageSource => _useLargeImage ? LargeImageSource : RegularImageSource;

        public object Tag { get; set; }

        /// <summary>
        /// Switches the shown image between the large and the regular one.
        /// </summary>
        public void ChangeImage(bool useLargeImage)
        {
            if (_useLargeImage != useLargeImage)
            {
                _useLargeImage = useLargeImage;
                OnPropertyChanged(nameof(ImageSource));
            }
        }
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

        /// <summary>
        /// Run when the button's tooltip opens.
        /// </summary>
        public ICommand ToolTipOpeningCommand { get; set; }

        /// <summary>
        /// Run when the button's tooltip closes.
        /// </summary>
        public ICommand ToolTipClosingCommand { get; set; }
    }

    /// <summary>
    /// A toolbar button that stays pressed until pressed again.
    /// </summary>
    public class ToolBarToggleCommandItem : ToolBarCommandItem
    {
        private bool _isChecked;

        public virtual bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }
    }

    /// <summary>
    /// A toggle button with a third state (see <see cref="TriStateButtonState"/>): checked is the
    /// lock, <see cref="TriStateButtonState.LockDisabled"/>, unchecked is
    /// <see cref="TriStateButtonState.Disabled"/>, and <see cref="TriStateButtonState.LockToOffset"/>
    /// is the partial lock between them, shown unchecked.
    /// </summary>
    public class ToolBarTriStateCommandItem : ToolBarToggleCommandItem
    {
        private TriStateButtonState _state;

        public override bool IsChecked
        {
            get => base.IsChecked;
            set
            {
                base.IsChecked = value;
                State = value ? TriStateButtonState.LockDisabled : TriStateButtonState.Disabled;
            }
        }

        public TriStateButtonState State
        {
            get => _state;
            set
            {
                if (SetProperty(ref _state, value) && value == TriStateButtonState.LockToOffset)
                {
                    base.IsChecked = false;
                }
            }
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
