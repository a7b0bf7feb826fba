// Stand-in for the dialog base of the application library's controls (not available here); see README.md.
using System;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.AppLibrary.Control.Commands;

namespace BrimerelFisher.Xcalibur.AppLibrary.Control
{
    /// <summary>
    /// A dialog with OK and Cancel that asks its window to close with the matching result.
    /// </summary>
    public abstract class DialogViewModelBase : ViewModelBase, IWindowViewModel
    {
        /// <summary>
        /// Creates the dialog.
        /// </summary>
        protected DialogViewModelBase()
        {
            OkCommand = new ActionCommand(() => Close(true));
            CancelCommand = new ActionCommand(() => Close(false));
        }

        /// <inheritdoc />
        public event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;

        /// <inheritdoc />
        public bool IsCloseAllowed => true;

        /// <inheritdoc />
        public abstract string Title { get; }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// Asks the window to close with the given result.
        /// </summary>
        protected void Close(bool? dialogResult) => CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(dialogResult));
    }
}
