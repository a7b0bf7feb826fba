// Stand-in for the sequence-file reader and writer of the instrument data library (not available
// here); see README.md. A small working replacement with a plain file format of its own: a
// sequence file is one UTF-8 JSON object (enums by name, dates in ISO 8601):
//   { "Header":  { "FileDescription", "NumberOfTimesModified", "CreationDate", "ModifiedDate",
//                  "WhoCreatedLogon", "WhoModifiedLogon" },
//     "Info":    { "Bracket", "TrayConfiguration", "UserLabel": [5], "UserPrivateLabel": [20],
//                  "TypeToColumnPosition": [21], "ColumnWidth": [21] },
//     "Samples": [ { the properties of SampleInformation, "UserText": [5] }, ... ] }
// The rows are read in file order and numbered from 0. Saving counts the save, stamps the time and
// the Windows user, and on the first save of a file also the creation.
using System;
using System.Collections.Generic;
using System.IO;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.Xcalibur.Sequence.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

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
            var file = new SequenceFile(fileName);
            file.Load();
            return file;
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
            var file = new SequenceFile(fileName);
            if (openExisting && File.Exists(fileName))
            {
                file.Load();
            }
            else
            {
                file.IsOpen = true;
            }

            return file;
        }
    }

    /// <summary>
    /// Reads only the header of a data-system file.
    /// </summary>
    public static class FileHeaderReaderFactory
    {
        /// <summary>
        /// Throws when the file cannot be read.
        /// </summary>
        public static IFileHeader ReadFile(string fileName)
        {
            return SequenceFile.Read(fileName).Header;
        }
    }

    /// <summary>
    /// A sequence file in memory: what was read from it, or what is to be written to it.
    /// </summary>
    internal class SequenceFile : ISequenceFileWriter
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            Converters = { new StringEnumConverter() }
        };

        private SequenceFileContent _content = new SequenceFileContent();
        private SequenceFileError _fileError = new SequenceFileError(string.Empty);

        public SequenceFile(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        public bool IsOpen { get; set; }

        public bool IsError => _fileError.HasError;

        public IFileError FileError => _fileError;

        public IFileHeader FileHeader => _content.Header;

        public ISequenceInfo Info
        {
            get => _content.Info;
            set => _content.Info = new SequenceInfo(value);
        }

        public List<SampleInformation> Samples => _content.Samples;

        /// <summary>
        /// The content of the file; throws when it cannot be read or is no sequence file.
        /// </summary>
        public static SequenceFileContent Read(string fileName)
        {
            var content = JsonConvert.DeserializeObject<SequenceFileContent>(File.ReadAllText(fileName), Settings);
            if (content?.Header == null || content.Info == null || content.Samples == null)
            {
                throw new InvalidDataException("'" + fileName + "' is not a sequence file.");
            }

            for (var i = 0; i < content.Samples.Count; i++)
            {
                content.Samples[i].RowNumber = i;
            }

            return content;
        }

        /// <summary>
        /// Reads the file; a failure is kept as the file's error.
        /// </summary>
        public void Load()
        {
            try
            {
                _content = Read(FileName);
                IsOpen = true;
            }
            catch (Exception ex)
            {
                _fileError = new SequenceFileError(ex is FileNotFoundException || ex is DirectoryNotFoundException
                    ? "The sequence file '" + FileName + "' does not exist."
                    : "The sequence file '" + FileName + "' cannot be read: " + ex.Message);
            }
        }

        public void Save()
        {
            var header = _content.Header;
            var now = DateTime.Now;
            if (header.NumberOfTimesModified == 0)
            {
                header.CreationDate = now;
                header.WhoCreatedLogon = Environment.UserName;
            }

            header.NumberOfTimesModified++;
            header.ModifiedDate = now;
            header.WhoModifiedLogon = Environment.UserName;
            File.WriteAllText(FileName, JsonConvert.SerializeObject(_content, Settings));
        }

        public void Dispose()
        {
            IsOpen = false;
        }
    }

    /// <summary>
    /// What a sequence file holds, as it is written.
    /// </summary>
    internal class SequenceFileContent
    {
        public SequenceFileHeader Header { get; set; } = new SequenceFileHeader();

        public SequenceInfo Info { get; set; } = new SequenceInfo();

        public List<SampleInformation> Samples { get; set; } = new List<SampleInformation>();
    }

    /// <summary>
    /// The header of a sequence file.
    /// </summary>
    internal class SequenceFileHeader : IFileHeader
    {
        public string FileDescription { get; set; } = string.Empty;

        public int NumberOfTimesModified { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime ModifiedDate { get; set; }

        public string WhoCreatedLogon { get; set; } = string.Empty;

        public string WhoModifiedLogon { get; set; } = string.Empty;
    }

    /// <summary>
    /// The error of a sequence file; an empty message means there is none.
    /// </summary>
    internal class SequenceFileError : IFileError
    {
        public SequenceFileError(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

        public bool HasWarning => false;

        public int ErrorCode => HasError ? 1 : 0;

        public string ErrorMessage { get; }

        public string WarningMessage => string.Empty;
    }
}
