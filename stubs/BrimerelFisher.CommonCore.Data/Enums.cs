// Stand-in for enumerations of the instrument data library (not available here); see README.md.
// The numbers of TraceType line up with the project's ChromTraceType, which casts between them.
namespace BrimerelFisher.CommonCore.Data.Business
{
    /// <summary>
    /// The kind of detector that recorded data in a raw file.
    /// </summary>
    public enum Device
    {
        None = -1,
        MS = 0,
        MSAnalog,
        Analog,
        UV,
        Pda,
        Other
    }

    /// <summary>
    /// The trace a chromatogram is computed as. The channel blocks run in order up to their end markers.
    /// </summary>
    public enum TraceType
    {
        StartMSChromatogramTraces = -1,
        MassRange,
        TIC,
        BasePeak,
        Fragment,
        EndMSChromatogramTraces,
        Analog1,
        Analog2,
        Analog3,
        Analog4,
        Analog5,
        Analog6,
        Analog7,
        Analog8,
        EndAnalogChromatogramTraces,
        A2DChannel1,
        A2DChannel2,
        A2DChannel3,
        A2DChannel4,
        A2DChannel5,
        A2DChannel6,
        A2DChannel7,
        A2DChannel8,
        EndPCA2DChromatogramTraces,
        ChannelA,
        ChannelB,
        ChannelC,
        ChannelD,
        ChannelE,
        ChannelF,
        ChannelG,
        ChannelH,
        EndUVChromatogramTraces,
        WavelengthRange,
        TotalAbsorbance,
        SpectrumMax,
        EndPDAChromatogramTraces,
        EndAllChromatogramTraces
    }

    /// <summary>
    /// How the standards of a sequence are bracketed.
    /// </summary>
    public enum BracketType
    {
        None,
        Open,
        NonOverlapped,
        Overlapped
    }

    /// <summary>
    /// The kind of a sample row in a sequence.
    /// </summary>
    public enum SampleType
    {
        Unknown,
        Blank,
        QC,
        StdClbr,
        StdBracket,
        StdBracketStart,
        StdBracketEnd,
        Program
    }
}

namespace BrimerelFisher.CommonCore.Data
{
    /// <summary>
    /// The unit of a mass tolerance.
    /// </summary>
    public enum ToleranceUnits
    {
        mmu,
        ppm,
        amu
    }

    /// <summary>
    /// How a second trace is combined with the first.
    /// </summary>
    public enum TraceOperator
    {
        None = 0,
        Minus,
        Plus,

        /// <summary>
        /// The blank entry of an operator list: no operator.
        /// </summary>
        Undefined = None
    }
}

namespace BrimerelFisher.CommonCore.Data.Business
{
    /// <summary>
    /// The method a trace is smoothed with.
    /// </summary>
    public enum SmoothMethod
    {
        MovingMean = 0,
        Gaussian = 1
    }

}

namespace BrimerelFisher.CommonCore.Data.FilterEnums
{
    /// <summary>
    /// The mass analyzer that recorded a scan.
    /// </summary>
    public enum MassAnalyzerType
    {
        Any = -1,
        MassAnalyzerITMS,
        MassAnalyzerTQMS,
        MassAnalyzerSQMS,
        MassAnalyzerTOFMS,
        MassAnalyzerFTMS,
        MassAnalyzerSector
    }
}
