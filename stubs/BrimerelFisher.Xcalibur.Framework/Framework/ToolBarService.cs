// Stand-in for the toolbar service of the framework (not available here); see README.md. A small
// working replacement: it keeps the main window's merged toolbar.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;

namespace BrimerelFisher.Xcalibur.Framework.UI.ToolBar
{
    /// <summary>
    /// Creates toolbar entries and keeps the main window's toolbar (<see cref="ToolBarItems"/>):
    /// merged entries in ascending <see cref="ToolBarItemBase.Order"/>, entries of equal order in
    /// the order they were merged.
    /// </summary>
    [Export(typeof(IToolBarService))]
    public class ToolBarService : IToolBarService
    {
        private readonly ObservableCollection<ToolBarItemBase> _toolBarItems = new ObservableCollection<ToolBarItemBase>();

        /// <summary>
        /// Creates an empty toolbar.
        /// </summary>
        public ToolBarService()
        {
            ToolBarItems = new ReadOnlyObservableCollection<ToolBarItemBase>(_toolBarItems);
        }

        /// <inheritdoc />
        public ReadOnlyObservableCollection<ToolBarItemBase> ToolBarItems { get; }

        /// <inheritdoc />
        public ToolBarCommandItem CreateToolBarCommandItem() => new ToolBarCommandItem();

        /// <inheritdoc />
        public ToolBarToggleCommandItem CreateToolBarToggleCommandItem() => new ToolBarToggleCommandItem();

        /// <inheritdoc />
        public ToolBarTriStateCommandItem CreateToolBarTriStateCommandItem() => new ToolBarTriStateCommandItem();

        /// <inheritdoc />
        public ToolBarGroupItem CreateToolBarGroupItem() => new ToolBarGroupItem();

        /// <inheritdoc />
        public void MergeToolBar(IEnumerable<ToolBarItemBase> toolBarItems)
        {
            foreach (var item in toolBarItems.ToList())
            {
                if (_toolBarItems.Contains(item))
                {
                    continue;
                }

                var index = 0;
                while (index < _toolBarItems.Count && _toolBarItems[index].Order <= item.Order)
                {
                    index++;
                }

                _toolBarItems.Insert(index, item);
            }
        }

        /// <inheritdoc />
        public void RemoveToolBar(IEnumerable<ToolBarItemBase> toolBarItems)
        {
            foreach (var item in toolBarItems.ToList())
            {
                _toolBarItems.Remove(item);
            }
        }
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.StatusBar
{
    using BrimerelFisher.UXLibrary.Common;

    /// <summary>
    /// Holds the text of the main window's status bar; the status bar binds to <see cref="StatusText"/>.
    /// </summary>
    [Export(typeof(IStatusBarService))]
    public class StatusBarService : ViewModelBase, IStatusBarService
    {
        private string _statusText;

        /// <inheritdoc />
        public string StatusText
        {
            get => _statusText;
            set => SetProperty(ref _statusText, value);
        }
    }
}
