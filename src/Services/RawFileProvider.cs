/*
 * Hands out reader accessors for a raw file while keeping one thread manager open for the most
 * recently requested file. Asking again for the same name, ignoring case, reuses that manager; a
 * different name disposes it and opens a new one. Dispose closes the current manager.
 */
using System;
using System.ComponentModel.Composition;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    [Export(typeof(IRawFileProvider))]
    internal class RawFileProvider : IRawFileProvider, IDisposable
    {
        private const string FileNameCannotBeEmpty = "File name cannot be empty";
        private const string ThreadManagerCannotBeEmpty = "Thread manager cannot be empty";

        private IRawFileThreadManager? _threadManager;
        private string _fileName;

        public IRawDataPlus ReadFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException(FileNameCannotBeEmpty);
            }

            if (string.Compare(_fileName, fileName, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                // The old manager and name are cleared before creating the new one, so if creation
                // throws, the next call finds no matching name and tries again.
                _threadManager?.Dispose();
                _threadManager = null;
                _fileName = string.Empty;
                _threadManager = RawFileReaderFactory.CreateThreadManager(fileName);
                _fileName = fileName;
            }

            if (_threadManager == null)
            {
                throw new Exception(ThreadManagerCannotBeEmpty);
            }

            // Each call gets a new accessor from the shared manager.
            return _threadManager.CreateThreadAccessor();
        }

        public void Dispose()
        {
            _fileName = string.Empty;
            _threadManager?.Dispose();
        }
    }
}
