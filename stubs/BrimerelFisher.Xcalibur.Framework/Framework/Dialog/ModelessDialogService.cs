// Stand-in for the modeless dialog service of the framework (not available here); see README.md.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using BrimerelFisher.UXLibrary.Common.Services;

namespace BrimerelFisher.Xcalibur.Framework.UI.Dialog
{
    /// <summary>
    /// Shows view models in modeless windows (the view is found as <see cref="ViewLocator"/>
    /// describes) and keeps the open ones. The view model closes its window with
    /// <c>CloseModelessWindowRequested</c> and hears about <c>HandleWindowDeactivated</c> when the
    /// window loses the focus. When <see cref="Responder"/> is set, no window is created (e.g. in
    /// tests): the dialog is only recorded as open and the responder is called.
    /// </summary>
    [Export(typeof(IModelessDialogService))]
    public class ModelessDialogService : IModelessDialogService
    {
        private readonly List<IModelessWindow> _openWindows = new List<IModelessWindow>();

        /// <summary>
        /// When set, called instead of creating a window, with the view model of the recorded dialog.
        /// </summary>
        public Action<IModelessWindowViewModel> Responder { get; set; }

        /// <summary>
        /// The windows that are open now.
        /// </summary>
        public IReadOnlyList<IModelessWindow> OpenWindows => _openWindows.ToList();

        /// <inheritdoc />
        public void ShowModelessDialog(IModelessWindowViewModel viewModel, WindowOptions options = null)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            if (Responder != null)
            {
                var recorded = new RecordedWindow(viewModel, w => _openWindows.Remove(w));
                _openWindows.Add(recorded);
                Responder(viewModel);
            }
            else
            {
                ShowWindow(viewModel, options ?? new WindowOptions());
            }
        }

        /// <inheritdoc />
        public IModelessWindow GetWindowByTitle(string title) => _openWindows.FirstOrDefault(w => w.Title == title);

        private void ShowWindow(IModelessWindowViewModel viewModel, WindowOptions options)
        {
            var session = new WindowSession(DialogWindows.Create(viewModel, viewModel.Title, options), false, options,
                () => viewModel.IsCloseAllowed);
            var handle = new SessionWindow(session);
            EventHandler<EventArgs> onCloseRequested = (sender, e) => session.RequestClose(null);
            EventHandler onDeactivated = viewModel.HandleWindowDeactivated;
            EventHandler onClosed = null;
            onClosed = (sender, e) =>
            {
                viewModel.CloseModelessWindowRequested -= onCloseRequested;
                session.StopObserving(onDeactivated, onClosed);
                _openWindows.Remove(handle);
            };

            viewModel.CloseModelessWindowRequested += onCloseRequested;
            session.Observe(onDeactivated, onClosed);
            _openWindows.Add(handle);
            session.Show();
        }

        /// <summary>
        /// An open WPF window.
        /// </summary>
        private sealed class SessionWindow : IModelessWindow
        {
            private readonly WindowSession _session;

            public SessionWindow(WindowSession session)
            {
                _session = session;
            }

            public string Title => _session.Title;

            public void Activate() => _session.Activate();

            public void Close() => _session.RequestClose(null);
        }

        /// <summary>
        /// A dialog recorded as open without a window; it closes when its view model asks.
        /// </summary>
        private sealed class RecordedWindow : IModelessWindow
        {
            private readonly IModelessWindowViewModel _viewModel;
            private readonly Action<RecordedWindow> _closed;

            public RecordedWindow(IModelessWindowViewModel viewModel, Action<RecordedWindow> closed)
            {
                _viewModel = viewModel;
                _closed = closed;
                _viewModel.CloseModelessWindowRequested += OnCloseRequested;
            }

            public string Title => _viewModel.Title;

            /// <summary>
            /// There is no window to bring to the front.
            /// </summary>
            public void Activate()
            {
            }

            public void Close()
            {
                _viewModel.CloseModelessWindowRequested -= OnCloseRequested;
                _closed(this);
            }

            private void OnCloseRequested(object sender, EventArgs e) => Close();
        }
    }
}
