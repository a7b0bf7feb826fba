// Stand-in for the sequence data types of the sequence library (not available here); see README.md.
// These are the in-memory sequence objects; reading and writing sequence files is done by the
// sequence file reader and writer.
using System;
using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;

namespace BrimerelFisher.Xcalibur.Sequence.Data
{
    /// <summary>
    /// The information a sequence carries besides its rows.
    /// </summary>
    public interface ISequenceInfo
    {
        BracketType Bracket { get; }

        /// <summary>
        /// The name of the autosampler tray the sequence was made for.
        /// </summary>
        string TrayConfiguration { get; }

        /// <summary>
        /// The names of the user text columns, <see cref="SequenceInfo.UserLabelCount"/> entries.
        /// </summary>
        string[] UserLabel { get; }

        /// <summary>
        /// Values the programs keep with the sequence, <see cref="SequenceInfo.UserPrivateLabelCount"/>
        /// entries; entry 14 holds the sequence extension info as JSON.
        /// </summary>
        string[] UserPrivateLabel { get; }

        /// <summary>
        /// The grid position of each column, indexed by column type.
        /// </summary>
        short[] TypeToColumnPosition { get; }

        /// <summary>
        /// The width of each column, indexed by column type; a negative width hides the column.
        /// </summary>
        short[] ColumnWidth { get; }
    }

    /// <summary>
    /// The editable information of a sequence.
    /// </summary>
    public interface ISequenceInfoEdit : ISequenceInfo, IDeepCloneable<ISequenceInfoEdit>
    {
        new BracketType Bracket { get; set; }

        new string TrayConfiguration { get; set; }
    }

    /// <summary>
    /// A sequence: its rows (samples), its information and what its file header says.
    /// </summary>
    public interface ISequenceData
    {
        /// <summary>
        /// The rows of the sequence, in run order.
        /// </summary>
        List<SampleInformation> Samples { get; }

        ISequenceInfoEdit Info { get; set; }

        /// <summary>
        /// The full name of the sequence file, or empty for a sequence not yet saved.
        /// </summary>
        string SequenceFileName { get; }

        void SetSequenceFileName(string sequenceFileName);

        /// <summary>
        /// The description from the file header.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// How many times the file has been saved.
        /// </summary>
        int NumberofSaves { get; set; }

        DateTime CreatedDate { get; set; }

        DateTime ModifiedDate { get; set; }

        /// <summary>
        /// The logon name of who saved the file last.
        /// </summary>
        string LastSavedby { get; set; }
    }

    /// <summary>
    /// The information of a sequence, held in memory.
    /// </summary>
    [Serializable]
    public class SequenceInfo : ISequenceInfoEdit
    {
        /// <summary>
        /// The number of user text column names.
        /// </summary>
        public const int UserLabelCount = 5;

        /// <summary>
        /// The number of private values.
        /// </summary>
        public const int UserPrivateLabelCount = 20;

        /// <summary>
        /// The number of column types the grid layout arrays cover.
        /// </summary>
        public const int ColumnCount = 21;

        /// <summary>
        /// Creates information for a sequence without bracketing, with empty labels, the columns in
        /// their own order and no widths set.
        /// </summary>
        public SequenceInfo()
        {
            TrayConfiguration = string.Empty;
            UserLabel = Enumerable.Repeat(string.Empty, UserLabelCount).ToArray();
            UserPrivateLabel = Enumerable.Repeat(string.Empty, UserPrivateLabelCount).ToArray();
            TypeToColumnPosition = Enumerable.Range(0, ColumnCount).Select(i => (short)i).ToArray();
            ColumnWidth = new short[ColumnCount];
        }

        /// <summary>
        /// A deep copy of the given information.
        /// </summary>
        public SequenceInfo(ISequenceInfo other) : this()
        {
            if (other != null)
            {
                Bracket = other.Bracket;
                TrayConfiguration = other.TrayConfiguration;
                UserLabel = other.UserLabel?.ToArray() ?? UserLabel;
                UserPrivateLabel = other.UserPrivateLabel?.ToArray() ?? UserPrivateLabel;
                TypeToColumnPosition = other.TypeToColumnPosition?.ToArray() ?? TypeToColumnPosition;
                ColumnWidth = other.ColumnWidth?.ToArray() ?? ColumnWidth;
            }
        }

        public BracketType Bracket { get; set; }

        public string TrayConfiguration { get; set; }

        public string[] UserLabel { get; set; }

        public string[] UserPrivateLabel { get; set; }

        public short[] TypeToColumnPosition { get; set; }

        public short[] ColumnWidth { get; set; }

        public ISequenceInfoEdit DeepClone()
        {
            return new SequenceInfo(this);
        }
    }

    /// <summary>
    /// A sequence held in memory.
    /// </summary>
    public class SequenceData : ISequenceData, IDeepCloneable<ISequenceData>
    {
        /// <summary>
        /// Creates an empty, unsaved sequence.
        /// </summary>
        public SequenceData()
        {
            Samples = new List<SampleInformation>();
            Info = new SequenceInfo();
            Description = string.Empty;
            LastSavedby = string.Empty;
        }

        public List<SampleInformation> Samples { get; set; }

        public ISequenceInfoEdit Info { get; set; }

        public string SequenceFileName { get; private set; }

        public string Description { get; set; }

        public int NumberofSaves { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime ModifiedDate { get; set; }

        public string LastSavedby { get; set; }

        public void SetSequenceFileName(string sequenceFileName)
        {
            SequenceFileName = sequenceFileName;
        }

        /// <summary>
        /// A copy whose info and rows can be changed without touching this sequence.
        /// </summary>
        public ISequenceData DeepClone()
        {
            var clone = new SequenceData
            {
                Samples = Samples?.Select(s => s == null ? null : new SampleInformation(s)).ToList() ?? new List<SampleInformation>(),
                Info = Info?.DeepClone(),
                Description = Description,
                NumberofSaves = NumberofSaves,
                CreatedDate = CreatedDate,
                ModifiedDate = ModifiedDate,
                LastSavedby = LastSavedby
            };
            clone.SetSequenceFileName(SequenceFileName);
            return clone;
        }
    }

    /// <summary>
    /// The header values of a sequence file.
    /// </summary>
    public class SequenceHeader
    {
        public string Description { get; set; }

        public int NumberofSaves { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// The logon name of who saved (or created) the file.
        /// </summary>
        public string LastSavedby { get; set; }
    }

    /// <summary>
    /// Makes sequence objects.
    /// </summary>
    public class SequenceFactory
    {
        private SequenceFactory()
        {
        }

        /// <summary>
        /// The one factory.
        /// </summary>
        public static SequenceFactory Instance { get; } = new SequenceFactory();

        /// <summary>
        /// An empty, unsaved sequence.
        /// </summary>
        public ISequenceData CreateSequenceData()
        {
            return new SequenceData();
        }

        /// <summary>
        /// A sequence of the given file, with a copy of the information and the given row list.
        /// </summary>
        public ISequenceData CreateSequenceData(string sequenceFileName, ISequenceInfo info, List<SampleInformation> samples)
        {
            var sequence = new SequenceData
            {
                Info = new SequenceInfo(info),
                Samples = samples ?? new List<SampleInformation>()
            };
            sequence.SetSequenceFileName(sequenceFileName);
            return sequence;
        }

        /// <summary>
        /// An editable deep copy of the information.
        /// </summary>
        public ISequenceInfoEdit CloneSequenceInfo(ISequenceInfo info)
        {
            return new SequenceInfo(info);
        }
    }
}

namespace BrimerelFisher.CommonCore.Data
{
    /// <summary>
    /// An object that can make a deep copy of itself.
    /// </summary>
    public interface IDeepCloneable<out T>
    {
        T DeepClone();
    }
}

namespace BrimerelFisher.Xcalibur.Sequence.Processing.FileOperation.Exceptions
{
    /// <summary>
    /// Thrown when a sequence file cannot be read or written.
    /// </summary>
    public class SequenceFileOperationException : Exception
    {
        public SequenceFileOperationException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
