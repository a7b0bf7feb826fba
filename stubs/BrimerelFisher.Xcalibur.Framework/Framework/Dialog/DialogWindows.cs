// Part of the dialog service stand-ins (see README.md): builds and drives the WPF windows that
// show views. Its methods use WPF and run only where WPF is there; windows are held as object so
// that the types load (and MEF can scan this assembly) under Mono.
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;

namespace BrimerelFisher.Xcalibur.Framework.UI.Dialog
{
    /// <summary>
    /// Creates the window showing a view model: the view found by <see cref="ViewLocator"/> (a
    /// <see cref="Window"/> view is used as the window), or else the view model itself as content.
    /// </summary>
    [PartNotDiscoverable]
    internal static class DialogWindows
    {
        /// <summary>
        /// A window (a <see cref="Window"/>) for <paramref name="viewModel"/>, set up as
        /// <paramref name="options"/> say and owned by the visible main window.
        /// </summary>
        public static object Create(object viewModel, string title, WindowOptions options)
        {
            var viewType = ViewLocator.FindViewType(viewModel.GetType());
            var view = viewType != null ? Activator.CreateInstance(viewType) : null;
            var window = view as Window ?? new Window { Content = view ?? viewModel };
            if (view is FrameworkElement element)
            {
                element.DataContext = viewModel;
            }

            window.DataContext = viewModel;
            window.Title = title ?? string.Empty;
            if (!string.IsNullOrEmpty(options.Name))
            {
                window.Name = options.Name;
            }

            window.WindowStyle = options.WindowStyle;
            window.SizeToContent = options.SizeToContent;
            window.ResizeMode = options.IsUserSizable ? ResizeMode.CanResize : ResizeMode.NoResize;
            window.ShowInTaskbar = false;

            var owner = Application.Current?.MainWindow;
            if (owner != null && owner != window && owner.IsVisible)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            if (options.IsConstrainedToContentMinMax && window.Content is FrameworkElement)
            {
                window.Loaded += new RoutedEventHandler(ConstrainToContent);
            }

            return window;
        }

        /// <summary>
        /// The title of a view model's window: its own title, else its display name.
        /// </summary>
        public static string TitleOf(object viewModel) =>
            (viewModel as IWindowViewModel)?.Title
            ?? (viewModel as IModelessWindowViewModel)?.Title
            ?? (viewModel as ViewModelBase)?.DisplayName;

        /// <summary>
        /// Limits the window to the minimum and maximum size of its content plus the window frame.
        /// </summary>
        private static void ConstrainToContent(object sender, RoutedEventArgs e)
        {
            var window = (Window)sender;
            var content = (FrameworkElement)window.Content;
            var frameWidth = window.ActualWidth - content.ActualWidth;
            var frameHeight = window.ActualHeight - content.ActualHeight;
            window.MinWidth = content.MinWidth + frameWidth;
            window.MinHeight = content.MinHeight + frameHeight;
            window.MaxWidth = content.MaxWidth + frameWidth;
            window.MaxHeight = content.MaxHeight + frameHeight;
        }
    }

    /// <summary>
    /// One shown window: closes it when its view model asks and keeps the user from closing it
    /// when that is not allowed.
    /// </summary>
    internal sealed class WindowSession
    {
        private readonly object _window;
        private readonly bool _isModal;
        private readonly WindowOptions _options;
        private readonly Func<bool> _isCloseAllowed;
        private bool _closeRequested;

        /// <summary>
        /// Drives <paramref name="window"/> (a <see cref="Window"/>); <paramref name="isCloseAllowed"/>
        /// tells whether the view model lets the user close it.
        /// </summary>
        public WindowSession(object window, bool isModal, WindowOptions options, Func<bool> isCloseAllowed)
        {
            _window = window;
            _isModal = isModal;
            _options = options;
            _isCloseAllowed = isCloseAllowed;
            ((Window)_window).Closing += OnClosing;
        }

        /// <summary>
        /// The window's title.
        /// </summary>
        public string Title => ((Window)_window).Title;

        /// <summary>
        /// Shows the window modally and returns its dialog result.
        /// </summary>
        public bool? ShowDialog() => ((Window)_window).ShowDialog();

        /// <summary>
        /// Shows the window without blocking.
        /// </summary>
        public void Show() => ((Window)_window).Show();

        /// <summary>
        /// Brings the window to the front.
        /// </summary>
        public void Activate() => ((Window)_window).Activate();

        /// <summary>
        /// Closes the window as its view model asked, with <paramref name="dialogResult"/> for a modal one.
        /// </summary>
        public void RequestClose(bool? dialogResult)
        {
            _closeRequested = true;
            var window = (Window)_window;
            if (_isModal && dialogResult.HasValue)
            {
                window.DialogResult = dialogResult;
            }
            else
            {
                window.Close();
            }
        }

        /// <summary>
        /// Adds handlers for the window's Deactivated and Closed events.
        /// </summary>
        public void Observe(EventHandler deactivated, EventHandler closed)
        {
            var window = (Window)_window;
            window.Deactivated += deactivated;
            window.Closed += closed;
        }

        /// <summary>
        /// Removes the handlers added by <see cref="Observe"/>.
        /// </summary>
        public void StopObserving(EventHandler deactivated, EventHandler closed)
        {
            var window = (Window)_window;
            window.Deactivated -= deactivated;
            window.Closed -= closed;
            window.Closing -= OnClosing;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (!_closeRequested && (!_options.IsUserClosable || !_isCloseAllowed()))
            {
                e.Cancel = true;
            }
        }
    }
}
