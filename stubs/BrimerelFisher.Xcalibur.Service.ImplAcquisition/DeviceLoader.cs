// Stand-in for the device driver loader of the acquisition service (not available here); see
// README.md. Plain stand-in: drivers and support programs are not touched; it keeps, for the
// machine, whether the drivers are loaded and which support programs run, and reports progress.
using System;
using System.Collections.Generic;
using BrimerelFisher.UXLibrary.Common.Logging;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquisition
{
    /// <summary>
    /// Loads and unloads the device drivers and starts or stops the acquisition support programs.
    /// </summary>
    public class DeviceLoader
    {
        private static readonly object Lock = new object();
        private static readonly HashSet<string> RunningPrograms = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static bool _driversLoaded = true;

        /// <summary>
        /// Creates the loader. The stand-in reports through <see cref="ProgressChanged"/> only and
        /// does not write to the logger.
        /// </summary>
        public DeviceLoader(ILogger logger)
        {
        }

        /// <summary>
        /// A step of the loading or unloading, as text.
        /// </summary>
        public event Action<string> ProgressChanged;

        /// <summary>
        /// The drivers were loaded (true) or unloaded (false); the acquisition service drops its
        /// clients while they are unloaded.
        /// </summary>
        public static event Action<bool> DriversLoadedChanged;

        /// <summary>
        /// True while the drivers are loaded (the machine state this stand-in keeps).
        /// </summary>
        public static bool AreDriversLoaded
        {
            get
            {
                lock (Lock)
                {
                    return _driversLoaded;
                }
            }
        }

        /// <summary>
        /// True while the named support program runs.
        /// </summary>
        public static bool IsProgramRunning(string programName)
        {
            lock (Lock)
            {
                return RunningPrograms.Contains(programName);
            }
        }

        /// <summary>
        /// Unloads the drivers; true when they are unloaded.
        /// </summary>
        public bool UnloadDevices()
        {
            ProgressChanged?.Invoke("Unloading device drivers");
            lock (Lock)
            {
                _driversLoaded = false;
            }

            DriversLoadedChanged?.Invoke(false);

            return true;
        }

        /// <summary>
        /// Loads the drivers; true when they are loaded.
        /// </summary>
        public bool LoadDevices()
        {
            ProgressChanged?.Invoke("Loading device drivers");
            lock (Lock)
            {
                _driversLoaded = true;
            }

            DriversLoadedChanged?.Invoke(true);

            return true;
        }

        /// <summary>
        /// Starts (<paramref name="start"/> true) or stops the support program; the error text,
        /// empty on success.
        /// </summary>
        public string KillOrStartTheAcqTraySupportProgram(string programName, bool start)
        {
            ProgressChanged?.Invoke((start ? "Starting " : "Stopping ") + programName);
            lock (Lock)
            {
                if (start)
                {
                    RunningPrograms.Add(programName);
                }
                else
                {
                    RunningPrograms.Remove(programName);
                }
            }

            return string.Empty;
        }
    }
}
