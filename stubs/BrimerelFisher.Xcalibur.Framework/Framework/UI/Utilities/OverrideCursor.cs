// Stand-in for the cursor helper of the framework (not available here); see README.md.
// WPF-bound: its constructor takes a WPF cursor, so it cannot run under Mono.
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;

namespace BrimerelFisher.Xcalibur.Framework.UI.Utilities
{
    /// <summary>
    /// Shows a cursor over the whole application (e.g. the wait cursor) until disposed, then
    /// restores the cursor that was set before.
    /// </summary>
    [PartNotDiscoverable]
    public sealed class OverrideCursor : IDisposable
    {
        // A Cursor, kept as object so that the type loads (and MEF can scan this assembly) under Mono.
        private readonly object _previous;
        private bool _disposed;

        /// <summary>
        /// Shows <paramref name="cursor"/> over the application.
        /// </summary>
        public OverrideCursor(Cursor cursor)
        {
            _previous = Mouse.OverrideCursor;
            Mouse.OverrideCursor = cursor;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                Mouse.OverrideCursor = (Cursor)_previous;
            }
        }
    }
}
