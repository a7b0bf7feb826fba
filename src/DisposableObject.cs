using System;

namespace BrimerelFisher.Xcalibur.HomePage
{
    /// <summary>
    /// Base of the parts that release what they hold when disposed, once.
    /// </summary>
    internal abstract class DisposableObject : IDisposable
    {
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
        }

        /// <summary>
        /// Releases the resources of the part.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
