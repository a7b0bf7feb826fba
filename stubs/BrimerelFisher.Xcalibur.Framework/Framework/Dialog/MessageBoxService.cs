// Stand-in for the message box service of the UX library (not available here); see README.md.
// WPF-bound: its methods take WPF's message box types, so it cannot run under Mono. Its fields
// hold no WPF types, so the assembly can still be scanned by MEF there.
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using BrimerelFisher.UXLibrary.Common.Services;

namespace BrimerelFisher.Xcalibur.Framework.UI.Dialog
{
    /// <summary>
    /// Shows WPF message boxes on the UI thread, owned by the visible main window. Exported
    /// through <see cref="WpfServiceExports"/>.
    /// </summary>
    [PartNotDiscoverable]
    public class MessageBoxService : IMessageBoxService, IMessageBoxServiceAsync
    {
        /// <inheritdoc />
        public MessageBoxResult Show(string messageBoxText) =>
            Show(messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None, null);

        /// <inheritdoc />
        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) =>
            Show(messageBoxText, caption, button, MessageBoxImage.None, null);

        /// <inheritdoc />
        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) =>
            Show(messageBoxText, caption, button, icon, null);

        /// <inheritdoc />
        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon,
            MessageBoxResult? defaultResult) =>
            new Request(null, messageBoxText, caption, (int)button, (int)icon, (int?)defaultResult).ShowOnUiThread();

        /// <inheritdoc />
        public MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) =>
            new Request(owner, messageBoxText, caption, (int)button, (int)icon, null).ShowOnUiThread();

        /// <inheritdoc />
        public Task<MessageBoxResult> ShowAsync(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            var request = new Request(null, messageBoxText, caption, (int)button, (int)icon, null);
            var dispatcher = Application.Current?.Dispatcher;
            return dispatcher == null
                ? Task.FromResult(request.Show())
                : dispatcher.InvokeAsync(new Func<MessageBoxResult>(request.Show)).Task;
        }

        /// <summary>
        /// One message box to show; the WPF values are kept as numbers and the owner as object.
        /// </summary>
        [PartNotDiscoverable]
        private sealed class Request
        {
            private readonly object _owner;
            private readonly string _text;
            private readonly string _caption;
            private readonly int _button;
            private readonly int _icon;
            private readonly int? _defaultResult;

            public Request(object owner, string text, string caption, int button, int icon, int? defaultResult)
            {
                _owner = owner;
                _text = text;
                _caption = caption ?? string.Empty;
                _button = button;
                _icon = icon;
                _defaultResult = defaultResult;
            }

            public MessageBoxResult ShowOnUiThread()
            {
                var dispatcher = Application.Current?.Dispatcher;
                return dispatcher == null || dispatcher.CheckAccess() ? Show() : dispatcher.Invoke(new Func<MessageBoxResult>(Show));
            }

            public MessageBoxResult Show()
            {
                var owner = (Window)_owner ?? VisibleMainWindow();
                var button = (MessageBoxButton)_button;
                var icon = (MessageBoxImage)_icon;
                var preselected = (MessageBoxResult)(_defaultResult ?? (int)MessageBoxResult.None);
                return owner != null
                    ? MessageBox.Show(owner, _text, _caption, button, icon, preselected)
                    : MessageBox.Show(_text, _caption, button, icon, preselected);
            }

            private static Window VisibleMainWindow()
            {
                var window = Application.Current?.MainWindow;
                return window != null && window.IsVisible ? window : null;
            }
        }
    }
}
