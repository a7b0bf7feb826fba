// Stand-in for the column numbering of the sequence grid editor (not available here); see README.md.
namespace BrimerelFisher.Xcalibur.Sequence.ViewModels
{
    /// <summary>
    /// The columns of the sequence grid, numbered as in the stored column arrangement and widths.
    /// </summary>
    public enum SampleColumnName
    {
        SampleType,
        FileName,
        SampleId,
        Path,
        InstMeth,
        ProcMeth,
        CalibrationFile,
        Position,
        InjVol,
        Level,
        SampleWeight,
        SampleVolume,
        IstdAmount,
        DilutionFactor,
        UserLabel1,
        UserLabel2,
        UserLabel3,
        UserLabel4,
        UserLabel5,
        Comment,
        SampleName,
        NanoCardPos
    }
}
