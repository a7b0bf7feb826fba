// Stand-in for the utilities of the instrument software (not available here); see README.md.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using BrimerelFisher.Xcalibur.Framework.UI.Utilities;

namespace BrimerelFisher.Xcalibur.Utilities
{
    /// <summary>
    /// Starts other programs.
    /// </summary>
    public static class InvokeApp
    {
        /// <summary>
        /// Starts <paramref name="fileName"/> with <paramref name="arguments"/> and returns the
        /// started process (null when the shell handed the file to a running program).
        /// </summary>
        /// <param name="fileName">The program; a relative name is looked up in the program's folder first.</param>
        /// <param name="arguments">The command line arguments.</param>
        /// <param name="activateIfRunning">True brings a running instance of the program to the front instead of starting another.</param>
        /// <param name="waitForExit">True returns only after the program has ended.</param>
        /// <param name="useShellExecute">True starts the file through the shell (documents, links).</param>
        public static Process Launch(string fileName, string arguments, bool activateIfRunning = false,
            bool waitForExit = false, bool useShellExecute = false)
        {
            var path = Resolve(fileName);
            if (activateIfRunning)
            {
                var running = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(path))
                    .FirstOrDefault(p => p.MainWindowHandle != IntPtr.Zero);
                if (running != null)
                {
                    WindowsApi.SetForegroundWindow(running.MainWindowHandle.ToInt32());
                    return running;
                }
            }

            var process = Process.Start(new ProcessStartInfo(path, arguments ?? string.Empty)
            {
                UseShellExecute = useShellExecute,
                WorkingDirectory = useShellExecute ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(path)) ?? string.Empty
            });
            if (waitForExit)
            {
                process?.WaitForExit();
            }

            return process;
        }

        /// <summary>
        /// Starts <paramref name="fileName"/> and waits until it has ended.
        /// </summary>
        public static Process LaunchAsModal(string fileName, string arguments) =>
            Launch(fileName, arguments, false, true, false);

        private static string Resolve(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || Path.IsPathRooted(fileName))
            {
                return fileName;
            }

            var local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            return File.Exists(local) ? local : fileName;
        }
    }
}

namespace BrimerelFisher.Xcalibur.Common.Utilities
{
    /// <summary>
    /// Reflection helpers.
    /// </summary>
    public static class ObjectUtility
    {
        /// <summary>
        /// The value of the public property <paramref name="propertyName"/> of <paramref name="source"/>,
        /// or null when the object is null or has no such property.
        /// </summary>
        public static object GetPropertyValue(object source, string propertyName) =>
            source?.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance)?.GetValue(source);
    }
}
