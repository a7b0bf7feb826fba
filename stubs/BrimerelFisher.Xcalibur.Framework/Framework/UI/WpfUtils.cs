// Stand-in for the WPF helpers of the framework (not available here); see README.md.
using System;
using System.Windows;
using BrimerelFisher.UXLibrary.Common;

namespace BrimerelFisher.Xcalibur.Framework.UI
{
    /// <summary>
    /// Helpers for code that must run on the WPF UI thread.
    /// </summary>
    public static class WpfUtils
    {
        /// <summary>
        /// Runs the action on the UI thread and waits for it. Without a WPF application (e.g. in
        /// tests) it runs on the calling thread.
        /// </summary>
        public static void SafeInvoke(Action action)
        {
            if (WpfPresence.IsAvailable)
            {
                InvokeOnDispatcher(action);
            }
            else
            {
                action();
            }
        }

        private static void InvokeOnDispatcher(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }
}
