// Stand-in for the sequence row of the instrument data library (not available here); see README.md.
namespace BrimerelFisher.CommonCore.Data.Business
{
    /// <summary>
    /// One row of a sequence: what is injected, from which vial, and how the data is processed.
    /// </summary>
    public class SampleInformation
    {
        public SampleType SampleType { get; set; }

        public string Path { get; set; }

        public string RawFileName { get; set; }

        public string InstrumentMethodFile { get; set; }

        public string ProcessingMethodFile { get; set; }

        public string CalibrationFile { get; set; }

        public string CalibrationLevel { get; set; }

        public string SampleId { get; set; }

        public string Vial { get; set; }

        public double InjectionVolume { get; set; }

        public double SampleWeight { get; set; }

        public double SampleVolume { get; set; }

        public double IstdAmount { get; set; }

        public double DilutionFactor { get; set; }
    }
}
