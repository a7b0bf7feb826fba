// Stand-in for the menu service of the framework (not available here); see README.md. A small
// working replacement: it keeps the main window's merged menu.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;

namespace BrimerelFisher.Xcalibur.Framework.UI.Menu
{
    /// <summary>
    /// Where a view's entry sits among the views.
    /// </summary>
    public enum EnumRelativeMenuPosition
    {
        /// <summary>First, with the home view.</summary>
        Home = 0
    }

    /// <summary>
    /// Creates menu entries and keeps the main window's menu (<see cref="MenuItems"/>). Top-level
    /// groups (<see cref="MenuGroupItem"/>s that are not command entries) merged with the same display name (access-key underscores and case ignored) are shown
    /// as one group holding the entries of all of them in ascending <see cref="MenuItemBase.Order"/>;
    /// the shown group takes the largest order of its sources.
    /// </summary>
    [Export(typeof(IMenuService))]
    public class MenuService : IMenuService
    {
        private readonly ObservableCollection<MenuItemBase> _menuItems = new ObservableCollection<MenuItemBase>();
        private readonly Dictionary<string, MergedGroup> _groups = new Dictionary<string, MergedGroup>();

        /// <summary>
        /// Creates an empty menu.
        /// </summary>
        public MenuService()
        {
            MenuItems = new ReadOnlyObservableCollection<MenuItemBase>(_menuItems);
        }

        /// <inheritdoc />
        public ReadOnlyObservableCollection<MenuItemBase> MenuItems { get; }

        /// <inheritdoc />
        public MenuCommandItem CreateMenuCommandItem() => new MenuCommandItem();

        /// <inheritdoc />
        public MenuVisibilityCommandItem CreateMenuVisibilityCommandItem() => new MenuVisibilityCommandItem();

        /// <inheritdoc />
        public MenuGroupItem CreateMenuGroupItem() => new MenuGroupItem();

        /// <inheritdoc />
        public MenuSeparatorItem CreateMenuSeparatorItem() => new MenuSeparatorItem();

        /// <inheritdoc />
        public void MergeMenu(IEnumerable<MenuItemBase> menuItems)
        {
            foreach (var item in menuItems.ToList())
            {
                var key = GroupKey(item);
                if (key == null)
                {
                    if (!_menuItems.Contains(item))
                    {
                        Insert(item);
                    }

                    continue;
                }

                var source = (MenuGroupItem)item;
                if (!_groups.TryGetValue(key, out var merged))
                {
                    merged = new MergedGroup(new MenuGroupItem { DisplayName = source.DisplayName, MenuOwner = this });
                    _groups.Add(key, merged);
                }

                if (!merged.Sources.Contains(source))
                {
                    merged.Sources.Add(source);
                }

                _menuItems.Remove(merged.Shown);
                merged.Rebuild();
                Insert(merged.Shown);
            }
        }

        /// <inheritdoc />
        public void RemoveMenu(IEnumerable<MenuItemBase> menuItems)
        {
            foreach (var item in menuItems.ToList())
            {
                var key = GroupKey(item);
                if (key == null)
                {
                    _menuItems.Remove(item);
                    continue;
                }

                if (!_groups.TryGetValue(key, out var merged) || !merged.Sources.Remove((MenuGroupItem)item))
                {
                    continue;
                }

                _menuItems.Remove(merged.Shown);
                if (merged.Sources.Count == 0)
                {
                    _groups.Remove(key);
                }
                else
                {
                    merged.Rebuild();
                    Insert(merged.Shown);
                }
            }
        }

        /// <summary>
        /// The merge key of a named group, or null for entries that are shown as they are.
        /// </summary>
        private static string GroupKey(MenuItemBase item) =>
            item is MenuGroupItem group && !(item is MenuCommandItem) && !string.IsNullOrWhiteSpace(group.DisplayName)
                ? group.DisplayName.Replace("_", string.Empty).Trim().ToUpperInvariant()
                : null;

        /// <summary>
        /// Inserts the entry after all entries whose order is not larger.
        /// </summary>
        private void Insert(MenuItemBase item)
        {
            var index = 0;
            while (index < _menuItems.Count && _menuItems[index].Order <= item.Order)
            {
                index++;
            }

            _menuItems.Insert(index, item);
        }

        /// <summary>
        /// A group shown in the menu and the merged groups it shows.
        /// </summary>
        private class MergedGroup
        {
            public MergedGroup(MenuGroupItem shown)
            {
                Shown = shown;
            }

            public MenuGroupItem Shown { get; }

            public List<MenuGroupItem> Sources { get; } = new List<MenuGroupItem>();

            /// <summary>
            /// Fills the shown group with the entries of all sources, in stable ascending order.
            /// </summary>
            public void Rebuild()
            {
                Shown.Order = Sources.Max(s => s.Order);
                Shown.Items.Clear();
                foreach (var item in Sources.SelectMany(s => s.Items).OrderBy(i => i.Order))
                {
                    Shown.Items.Add(item);
                }
            }
        }
    }
}
