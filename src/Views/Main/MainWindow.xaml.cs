/*
 * Hosts the view of whichever view model MainWindowViewModel.CurrentView holds; it creates that
 * view the first time the view model is shown and reuses it afterwards. It also keeps the window's
 * input bindings in step with the menu tree. A MainWindowViewModel set as DataContext gets
 * handlers for its property changes, close requests and menu collection changes, after which the
 * current view is shown and the bindings are built. Closing is cancelled when the view model's
 * CanClose returns false.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BrimerelFisher.Xcalibur.Framework.UI.Dialog;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.Main;

namespace BrimerelFisher.Xcalibur.HomePage.Views.Main
{
    /// <summary>
    /// The main window. It shows the current view of its <see cref="MainWindowViewModel"/> in the
    /// view found for it by name (<see cref="ViewLocator"/>), keeps one view per view model, and
    /// adds the keyboard shortcuts of the menu's entries to its input bindings.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class MainWindow
    {
        /// <summary>
        /// Views keyed by view model. Entries are only ever added, so each view model keeps its
        /// view, and that view's state, for the window's lifetime.
        /// </summary>
        private readonly Dictionary<object, object> _views = new Dictionary<object, object>();
        /// <summary>
        /// The bindings this class added, kept so that they can be removed again without touching
        /// other input bindings.
        /// </summary>
        private readonly List<InputBinding> _menuBindings = new List<InputBinding>();

        public MainWindow()
        {
            InitializeComponent();
        }

        private MainWindowViewModel ViewModel => DataContext as MainWindowViewModel;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is MainWindowViewModel viewModel)
            {
                viewModel.PropertyChanged += OnViewModelPropertyChanged;
                viewModel.CloseRequested += (s, a) => Close();
                ((INotifyCollectionChanged)viewModel.MenuItems).CollectionChanged += (s, a) => UpdateMenuBindings();
                ShowCurrentView();
                UpdateMenuBindings();
            }
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MainWindowViewModel.CurrentView))
            {
                ShowCurrentView();
            }
        }

        private void ShowCurrentView()
        {
            var viewModel = ViewModel?.CurrentView;
            if (viewModel == null)
            {
                ViewHost.Content = null;
                return;
            }

            if (!_views.TryGetValue(viewModel, out var view))
            {
                var viewType = ViewLocator.FindViewType(viewModel.GetType());
                // When no view type is found, the view model itself becomes the content, which WPF
                // then renders through a data template or as its text.
                view = viewType != null ? Activator.CreateInstance(viewType) : viewModel;
                if (view is FrameworkElement element)
                {
                    element.DataContext = viewModel;
                }

                _views.Add(viewModel, view);
            }

            ViewHost.Content = view;
        }

        /// <summary>
        /// Replaces the shortcuts of the menu entries; an entry's shortcut without a command runs the
        /// entry's command.
        /// </summary>
        private void UpdateMenuBindings()
        {
            // The old menu bindings come out first, so a rebuilt menu leaves no duplicate or stale
            // shortcuts.
            foreach (var binding in _menuBindings)
            {
                InputBindings.Remove(binding);
            }

            _menuBindings.Clear();
            // Entries walks the groups depth-first, so shortcuts of submenu entries are bound too.
            // This line needs ViewModel to be set.
            foreach (var item in Entries(ViewModel.MenuItems).OfType<MenuCommandItem>().Where(i => i.KeyBinding != null))
            {
                var binding = item.KeyBinding;
                if (binding.Command == null)
                {
                    // The item's own KeyBinding object is changed in place, taking the entry's
                    // command and parameter.
                    binding.Command = item.Command;
                    binding.CommandParameter = item.CommandParameter;
                }

                _menuBindings.Add(binding);
                InputBindings.Add(binding);
            }
        }

        /// <summary>
        /// Lists each item before its children. Example: a group G holding A and B yields G, A, B,
        /// and nested groups recurse the same way.
        /// </summary>
        private static IEnumerable<MenuItemBase> Entries(IEnumerable<MenuItemBase> items) =>
            items.SelectMany(i => new[] { i }.Concat(i is MenuGroupItem group ? Entries(group.Items) : Enumerable.Empty<MenuItemBase>()));

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (ViewModel != null && !ViewModel.CanClose())
            {
                e.Cancel = true;
            }
        }
    }
}
