// Borrowed declaration; the owning area completes it.
using System;

namespace BrimerelFisher.UXLibrary.Common.Services
{
    /// <summary>
    /// A view model shown in a window that it asks to close.
    /// </summary>
    public interface IWindowViewModel
    {
        /// <summary>
        /// Raised when the view model asks its window to close.
        /// </summary>
        event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;

        bool IsCloseAllowed { get; }

        string Title { get; }
    }
}
