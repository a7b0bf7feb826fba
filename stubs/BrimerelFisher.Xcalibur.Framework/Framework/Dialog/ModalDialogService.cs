// Stand-in for the modal dialog service of the framework (not available here); see README.md.
using System;
using System.ComponentModel.Composition;
using BrimerelFisher.UXLibrary.Common.Services;

namespace BrimerelFisher.Xcalibur.Framework.UI.Dialog
{
    /// <summary>
    /// Shows a view model's view in a modal window (the view is found as <see cref="ViewLocator"/>
    /// describes). An <see cref="IWindowViewModel"/> closes the window with its
    /// <c>CloseWindowRequested</c> event, and its <c>IsCloseAllowed</c> decides whether the user may
    /// close it. When <see cref="Responder"/> is set, it answers instead of a window (e.g. in tests).
    /// </summary>
    [Export(typeof(IModalDialogService))]
    public class ModalDialogService : IModalDialogService
    {
        /// <summary>
        /// When set, called instead of showing a window: it gets the view model and the options and
        /// returns the dialog result. A close the view model asks for meanwhile gives its result instead.
        /// </summary>
        public Func<object, WindowOptions, bool?> Responder { get; set; }

        /// <summary>
        /// The view model of the last dialog shown.
        /// </summary>
        public object LastViewModel { get; private set; }

        /// <summary>
        /// The options of the last dialog shown (defaults when the caller gave none).
        /// </summary>
        public WindowOptions LastOptions { get; private set; }

        /// <inheritdoc />
        public bool? ShowModalDialog(object viewModel, WindowOptions options = null)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            LastViewModel = viewModel;
            LastOptions = options ?? new WindowOptions();
            return Responder != null ? Answer(viewModel, LastOptions) : ShowWindow(viewModel, LastOptions);
        }

        private bool? Answer(object viewModel, WindowOptions options)
        {
            var closeRequested = false;
            bool? requestedResult = null;
            EventHandler<CloseWindowRequestedEventArgs> onClose = (sender, e) =>
            {
                closeRequested = true;
                requestedResult = e.DialogResult;
            };

            var windowViewModel = viewModel as IWindowViewModel;
            if (windowViewModel != null)
            {
                windowViewModel.CloseWindowRequested += onClose;
            }

            try
            {
                var answer = Responder(viewModel, options);
                return closeRequested ? requestedResult : answer;
            }
            finally
            {
                if (windowViewModel != null)
                {
                    windowViewModel.CloseWindowRequested -= onClose;
                }
            }
        }

        private static bool? ShowWindow(object viewModel, WindowOptions options)
        {
            var windowViewModel = viewModel as IWindowViewModel;
            var session = new WindowSession(DialogWindows.Create(viewModel, DialogWindows.TitleOf(viewModel), options),
                true, options, () => windowViewModel?.IsCloseAllowed ?? true);
            EventHandler<CloseWindowRequestedEventArgs> onClose = (sender, e) => session.RequestClose(e.DialogResult);

            if (windowViewModel != null)
            {
                windowViewModel.CloseWindowRequested += onClose;
            }

            try
            {
                return session.ShowDialog();
            }
            finally
            {
                if (windowViewModel != null)
                {
                    windowViewModel.CloseWindowRequested -= onClose;
                }
            }
        }
    }
}
