// Stand-in for the service utilities of the instrument software (not available here); see
// README.md.
using System;
using System.Threading;
using System.Windows.Forms;

namespace BrimerelFisher.Xcalibur.Service.Contract.Extensions
{
    /// <summary>
    /// Small helpers of the service contracts.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Runs the action; an exception is shown in a message box instead of being thrown.
        /// </summary>
        public static void TryCatchMessageBox(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Calls the method until it returns true, at most <paramref name="retries"/> times,
        /// waiting <paramref name="delayMilliseconds"/> between calls; true when a call succeeded.
        /// </summary>
        public static bool RetryMethodIfFalse(Func<bool> method, int retries, int delayMilliseconds)
        {
            for (var attempt = 1; attempt <= retries; attempt++)
            {
                if (method())
                {
                    return true;
                }

                if (attempt < retries)
                {
                    Thread.Sleep(delayMilliseconds);
                }
            }

            return false;
        }
    }
}
