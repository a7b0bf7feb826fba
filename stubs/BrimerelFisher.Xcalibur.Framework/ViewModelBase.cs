// Stand-in for the view-model base classes of the UX library (not available here); see README.md.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BrimerelFisher.UXLibrary.Common
{
    /// <summary>
    /// Base of all view models: raises <see cref="PropertyChanged"/> when a property is set.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        private string _displayName;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name shown for the view model, e.g. in a window title, a menu entry or a toolbar button.
        /// </summary>
        public virtual string DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        /// <summary>
        /// Stores the value and raises <see cref="PropertyChanged"/> when it differs from the old one.
        /// </summary>
        /// <returns>true when the value changed.</returns>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for the named property.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A view model that releases what it holds when disposed.
    /// </summary>
    public abstract class DisposableViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Raised once, after the view model has been disposed; views use it to release their own resources.
        /// </summary>
        public event EventHandler Disposed;

        /// <summary>
        /// True once <see cref="Dispose()"/> has run.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <inheritdoc />
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            Dispose(true);
            IsDisposed = true;
            GC.SuppressFinalize(this);
            Disposed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Releases the resources of the view model.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
