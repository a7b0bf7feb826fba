// Stand-in for the sequence row of the instrument data library (not available here); see README.md.
using System.Linq;
using BrimerelFisher.CommonCore.Data.Business;

namespace BrimerelFisher.CommonCore.Data.Interfaces
{
    /// <summary>
    /// The read view of a sequence row.
    /// </summary>
    public interface ISampleInformation
    {
        SampleType SampleType { get; }

        string Vial { get; }

        string CalibrationLevel { get; }

        string SampleId { get; }

        string SampleName { get; }
    }
}

namespace BrimerelFisher.CommonCore.Data.Business
{
    using BrimerelFisher.CommonCore.Data.Interfaces;

    /// <summary>
    /// One row of a sequence: what is injected, from which vial, and how the data is processed.
    /// </summary>
    public class SampleInformation : ISampleInformation
    {
        /// <summary>
        /// The number of user text columns of a row.
        /// </summary>
        public const int UserTextCount = 5;

        /// <summary>
        /// Creates an empty Unknown row with a dilution factor of 1.
        /// </summary>
        public SampleInformation()
        {
            DilutionFactor = 1;
            UserText = new string[UserTextCount];
        }

        /// <summary>
        /// A copy of the given row; the user texts are copied too.
        /// </summary>
        public SampleInformation(SampleInformation other) : this()
        {
            SampleType = other.SampleType;
            Path = other.Path;
            RawFileName = other.RawFileName;
            InstrumentMethodFile = other.InstrumentMethodFile;
            ProcessingMethodFile = other.ProcessingMethodFile;
            CalibrationFile = other.CalibrationFile;
            CalibrationLevel = other.CalibrationLevel;
            SampleId = other.SampleId;
            SampleName = other.SampleName;
            Comment = other.Comment;
            Vial = other.Vial;
            InjectionVolume = other.InjectionVolume;
            SampleWeight = other.SampleWeight;
            SampleVolume = other.SampleVolume;
            IstdAmount = other.IstdAmount;
            DilutionFactor = other.DilutionFactor;
            RowNumber = other.RowNumber;
            UserText = other.UserText?.ToArray() ?? new string[UserTextCount];
        }

        public SampleType SampleType { get; set; }

        /// <summary>
        /// The folder the raw file is written to.
        /// </summary>
        public string Path { get; set; }

        public string RawFileName { get; set; }

        public string InstrumentMethodFile { get; set; }

        public string ProcessingMethodFile { get; set; }

        public string CalibrationFile { get; set; }

        public string CalibrationLevel { get; set; }

        public string SampleId { get; set; }

        public string SampleName { get; set; }

        public string Comment { get; set; }

        public string Vial { get; set; }

        public double InjectionVolume { get; set; }

        public double SampleWeight { get; set; }

        public double SampleVolume { get; set; }

        public double IstdAmount { get; set; }

        public double DilutionFactor { get; set; }

        /// <summary>
        /// The position of the row in its sequence, as last numbered by the caller.
        /// </summary>
        public int RowNumber { get; set; }

        /// <summary>
        /// The user text columns, <see cref="UserTextCount"/> entries.
        /// </summary>
        public string[] UserText { get; set; }
    }
}
