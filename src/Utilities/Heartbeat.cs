using System;
using System.Threading;

namespace BrimerelFisher.Xcalibur.HomePage.Utilities
{
    /// <summary>
    /// The timed read and refresh loop of the real time display. Each beat runs the read and, when
    /// the read answers true, the refresh. The first beat comes after the start delay and each
    /// later one an interval after the beat before it has ended, so beats never overlap. A refresh
    /// that answers false ends the loop.
    /// </summary>
    internal class Heartbeat
    {
        private readonly Func<bool> _read;
        private readonly Func<bool> _refresh;
        private readonly TimeSpan _startDelay;
        private readonly TimeSpan _interval;
        private readonly object _lock = new object();
        private Timer _timer;

        public Heartbeat(Func<bool> read, Func<bool> refresh, TimeSpan startDelay, TimeSpan interval)
        {
            _read = read;
            _refresh = refresh;
            _startDelay = startDelay;
            _interval = interval;
        }

        /// <summary>
        /// True from start until stop, or until a refresh answers false.
        /// </summary>
        public bool IsBeating
        {
            get
            {
                lock (_lock)
                {
                    return _timer != null;
                }
            }
        }

        /// <summary>
        /// Starts the beats; does nothing while they run.
        /// </summary>
        public void StartHeartbeats()
        {
            lock (_lock)
            {
                if (_timer == null)
                {
                    _timer = new Timer(Beat);
                    _timer.Change(_startDelay, Timeout.InfiniteTimeSpan);
                }
            }
        }

        /// <summary>
        /// Stops the beats; a beat that is running ends, and no other follows.
        /// </summary>
        public void StopHeartbeats()
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        private void Beat(object state)
        {
            var goOn = !_read() || _refresh();

            lock (_lock)
            {
                // The timer this beat belongs to may have been stopped, or replaced by a new start,
                // while the beat ran.
                if (_timer == null || !ReferenceEquals(_timer, state))
                {
                    return;
                }

                if (goOn)
                {
                    _timer.Change(_interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }
    }
}
