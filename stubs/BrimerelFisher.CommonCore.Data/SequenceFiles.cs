// Stand-in for the sequence-file reader and writer of the instrument data library (not available
// here); see README.md. Reading and writing the files is written with the sequence services.
using System;
using System.Collections.Generic;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.Xcalibur.Sequence.Data;

namespace BrimerelFisher.CommonCore.Data.Interfaces
{
    /// <summary>
    /// The header every file of the data system carries.
    /// </summary>
    public interface IFileHeader
    {
        /// <summary>
        /// The description the user gave the file; a writer saves changes to it.
        /// </summary>
        string FileDescription { get; set; }

        int NumberOfTimesModified { get; }

        DateTime CreationDate { get; }

        DateTime ModifiedDate { get; }

        /// <summary>
        /// The logon name of who created the file.
        /// </summary>
        string WhoCreatedLogon { get; }

        /// <summary>
        /// The logon name of who saved the file last.
        /// </summary>
        string WhoModifiedLogon { get; }
    }

    /// <summary>
    /// A sequence file as read.
    /// </summary>
    public interface ISequenceFileAccess
    {
        string FileName { get; }

        bool IsOpen { get; }

        bool IsError { get; }

        IFileError FileError { get; }

        IFileHeader FileHeader { get; }

        ISequenceInfo Info { get; }

        /// <summary>
        /// The rows, in run order.
        /// </summary>
        List<SampleInformation> Samples { get; }
    }

    /// <summary>
    /// A sequence file being written: set its info, header description and rows, then save.
    /// </summary>
    public interface ISequenceFileWriter : ISequenceFileAccess, IDisposable
    {
        new ISequenceInfo Info { get; set; }

        /// <summary>
        /// Writes the file; afterwards <see cref="ISequenceFileAccess.FileHeader"/> holds the
        /// saved header and <see cref="ISequenceFileAccess.FileName"/> the name written.
        /// </summary>
        void Save();
    }
}

namespace BrimerelFisher.CommonCore.Data.Business
{
    /// <summary>
    /// Opens sequence files for reading.
    /// </summary>
    public static class SequenceFileReaderFactory
    {
        /// <summary>
        /// Reads the file; a file that cannot be read gives an accessor whose IsError is set.
        /// </summary>
        public static ISequenceFileAccess ReadFile(string fileName)
        {
            throw new NotImplementedException("file format written with the sequence/raw-data services");
        }
    }

    /// <summary>
    /// Opens sequence files for writing.
    /// </summary>
    public static class SequenceFileWriterFactory
    {
        /// <summary>
        /// A writer for the file; with <paramref name="openExisting"/> the existing file is loaded
        /// first and updated, otherwise a new file is written.
        /// </summary>
        public static ISequenceFileWriter CreateSequenceFileWriter(string fileName, bool openExisting)
        {
            throw new NotImplementedException("file format written with the sequence/raw-data services");
        }
    }

    /// <summary>
    /// Reads only the header of a data-system file.
    /// </summary>
    public static class FileHeaderReaderFactory
    {
        public static IFileHeader ReadFile(string fileName)
        {
            throw new NotImplementedException("file format written with the sequence/raw-data services");
        }
    }
}
