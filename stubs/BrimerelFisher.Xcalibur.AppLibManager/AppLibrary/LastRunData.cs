// Stand-in for the last-run files of the application library (not available here); see README.md.
namespace BrimerelFisher.Xcalibur.AppLibrary
{
    /// <summary>
    /// The files the acquisition used last; an application's parameter may name one of them.
    /// </summary>
    public class LastRunData
    {
        public string LastUsedInstrumentMethodFile { get; set; }

        public string LastCompletedSeqFile { get; set; }

        public string LastCompletedRawFile { get; set; }

        public string InProcessSeqFile { get; set; }

        public string LastReprocessedSeq { get; set; }
    }

    /// <summary>
    /// Which last-run file an application takes as its parameter.
    /// </summary>
    public enum LastRunParameter
    {
        None,
        LastUsedInstrumentMethodFile,
        LastCompletedSeqFile,
        LastCompletedRawFile,
        InProcessSeqFile,
        LastReprocessedSeq
    }
}
