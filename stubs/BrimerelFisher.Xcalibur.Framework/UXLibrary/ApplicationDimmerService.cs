// Stand-in for the application dimmer of the UX library (not available here); see README.md.
using System;
using System.ComponentModel.Composition;
using System.Windows;

namespace BrimerelFisher.UXLibrary.Common.Services
{
    /// <summary>
    /// Dims the main window (half opacity, input disabled) while at least one dimmer is alive.
    /// Without a WPF application (e.g. in tests) it only counts the dimmers.
    /// </summary>
    [Export(typeof(IApplicationDimmerService))]
    public class ApplicationDimmerService : IApplicationDimmerService
    {
        private readonly object _lock = new object();
        private int _dimmerCount;

        /// <summary>
        /// The number of dimmers not yet disposed.
        /// </summary>
        public int DimmerCount
        {
            get
            {
                lock (_lock)
                {
                    return _dimmerCount;
                }
            }
        }

        /// <inheritdoc />
        public IDisposable CreateDimmer()
        {
            lock (_lock)
            {
                _dimmerCount++;
                if (_dimmerCount == 1)
                {
                    SetDimmed(true);
                }
            }

            return new Dimmer(this);
        }

        private void Release()
        {
            lock (_lock)
            {
                _dimmerCount--;
                if (_dimmerCount == 0)
                {
                    SetDimmed(false);
                }
            }
        }

        private static void SetDimmed(bool dimmed)
        {
            if (WpfPresence.IsAvailable)
            {
                SetMainWindowDimmed(dimmed);
            }
        }

        private static void SetMainWindowDimmed(bool dimmed)
        {
            var application = Application.Current;
            if (application == null)
            {
                return;
            }

            if (!application.Dispatcher.CheckAccess())
            {
                application.Dispatcher.Invoke(new Action<bool>(SetMainWindowDimmed), dimmed);
                return;
            }

            var window = application.MainWindow;
            if (window != null)
            {
                window.Opacity = dimmed ? 0.5 : 1.0;
                window.IsEnabled = !dimmed;
            }
        }

        /// <summary>
        /// Keeps the application dimmed until disposed.
        /// </summary>
        private sealed class Dimmer : IDisposable
        {
            private ApplicationDimmerService _owner;

            public Dimmer(ApplicationDimmerService owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                _owner?.Release();
                _owner = null;
            }
        }
    }
}
