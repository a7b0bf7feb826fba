// Stand-in for the sample list definitions of the instrument software (not available here); see
// README.md.
namespace Brimerel.Xcalibur.Common.SampleList
{
    /// <summary>
    /// The columns of a sample list as exported to and imported from CSV, in their file order.
    /// </summary>
    public enum HeaderColumns
    {
        SampleType,
        FileName,
        SampleId,
        Path,
        InstMethod,
        ProcMethod,
        CalibrationFile,
        Position,
        InjVolume,
        Level,
        SampleWeight,
        SampleVolume,
        IstdCorrAmt,
        DilutionFactor,
        UserLabel1,
        UserLabel2,
        UserLabel3,
        UserLabel4,
        UserLabel5,
        Comment,
        SampleName
    }
}
