// Stand-in for the Windows API helpers of the framework (not available here); see README.md.
using System;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Xcalibur.Framework.UI.Utilities
{
    /// <summary>
    /// Calls into user32.dll.
    /// </summary>
    public static class WindowsApi
    {
        /// <summary>
        /// Brings the window with the given handle to the front; true when Windows did.
        /// </summary>
        public static bool SetForegroundWindow(int windowHandle) => NativeMethods.SetForegroundWindow(new IntPtr(windowHandle));

        private static class NativeMethods
        {
            [DllImport("user32.dll")]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool SetForegroundWindow(IntPtr hWnd);
        }
    }
}
