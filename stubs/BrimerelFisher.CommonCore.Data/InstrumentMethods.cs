// Stand-in for the instrument-method file reader of the instrument data library (not available
// here); see README.md. Reading the files is written with the sequence/method services.
using System;
using System.Collections.Generic;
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
        public static IInstrumentMethodAccess ReadFile(string fileName)
        {
            throw new NotImplementedException("file format written with the sequence/raw-data services");
        }
    }
}
