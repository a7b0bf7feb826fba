namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
    /// <summary>
    /// The columns of a sequence exported to or imported from a CSV file, in the order they are
    /// written; the values index the CSV header labels.
    /// </summary>
    internal enum HeaderColumns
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
