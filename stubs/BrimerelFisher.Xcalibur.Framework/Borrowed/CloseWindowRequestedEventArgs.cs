// Borrowed declaration; the owning area completes it.
using System;

namespace BrimerelFisher.UXLibrary.Common.Services
{
    /// <summary>
    /// A view model asks its window to close with the given dialog result.
    /// </summary>
    public class CloseWindowRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments.
        /// </summary>
        public CloseWindowRequestedEventArgs(bool? dialogResult)
        {
            DialogResult = dialogResult;
        }

        public bool? DialogResult { get; }
    }
}
