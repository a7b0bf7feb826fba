// Stand-in for the instrument-method file reader of the instrument data library (not available
// here); see README.md. A small working replacement on a text file of its own: a line "[<device>]"
// starts the method of that device (e.g. "[TNG-Calcium]"), and the lines up to the next such line
// are its method text. A file that cannot be read is not open; lines before the first device, or a
// device named twice, make it an error.
using System;
using System.Collections.Generic;
using System.IO;
using BrimerelFisher.CommonCore.Data.Interfaces;

namespace BrimerelFisher.CommonCore.Data.Interfaces
{
    /// <summary>
    /// The part of an instrument method that belongs to one device.
    /// </summary>
    public interface IDeviceMethod
    {
        /// <summary>
        /// The device's method as readable text, lines separated by CRLF.
        /// </summary>
        string MethodText { get; }
    }

    /// <summary>
    /// An instrument method file as read.
    /// </summary>
    public interface IInstrumentMethodAccess
    {
        bool IsOpen { get; }

        bool IsError { get; }

        /// <summary>
        /// The device methods, keyed by device name.
        /// </summary>
        IDictionary<string, IDeviceMethod> Devices { get; }
    }
}

namespace BrimerelFisher.CommonCore.Data.Business
{
    /// <summary>
    /// Opens instrument method files for reading.
    /// </summary>
    public static class InstrumentMethodReaderFactory
    {
        /// <summary>
        /// Reads the instrument method file: its devices, each with its method text.
        /// </summary>
        public static IInstrumentMethodAccess ReadFile(string fileName)
        {
            var method = new InstrumentMethodAccess();
            string[] lines;
            try
            {
                lines = File.ReadAllLines(fileName);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return method;
            }

            method.IsOpen = true;
            string device = null;
            var text = new List<string>();
            foreach (var line in lines)
            {
                if (line.StartsWith("[") && line.TrimEnd().EndsWith("]"))
                {
                    method.Add(device, text);
                    device = line.Trim().Trim('[', ']');
                    text = new List<string>();
                }
                else if (device == null)
                {
                    method.IsError |= line.Trim().Length > 0;
                }
                else
                {
                    text.Add(line);
                }
            }

            method.Add(device, text);
            return method;
        }

        /// <summary>
        /// An instrument method file as read.
        /// </summary>
        private sealed class InstrumentMethodAccess : IInstrumentMethodAccess
        {
            public bool IsOpen { get; set; }

            public bool IsError { get; set; }

            public IDictionary<string, IDeviceMethod> Devices { get; } = new Dictionary<string, IDeviceMethod>();

            /// <summary>
            /// Adds the device's method, its lines joined by CRLF; a device named twice is an error.
            /// </summary>
            public void Add(string device, List<string> lines)
            {
                if (device == null)
                {
                    return;
                }

                if (Devices.ContainsKey(device))
                {
                    IsError = true;
                    return;
                }

                Devices.Add(device, new DeviceMethod { MethodText = string.Join("\r\n", lines) });
            }
        }

        /// <summary>
        /// The method of one device.
        /// </summary>
        private sealed class DeviceMethod : IDeviceMethod
        {
            public string MethodText { get; set; }
        }
    }
}
