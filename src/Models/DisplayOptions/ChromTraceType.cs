namespace BrimerelFisher.Xcalibur.HomePage.Models.DisplayOptions
{
    /// <summary>
    /// The trace types offered in the display options. Up to EndAllTraces the numbers are those of
    /// the data library's TraceType, so the two are cast into each other; each channel block runs
    /// in order up to its End marker.
    /// </summary>
    internal enum ChromTraceType
    {
        None = -1,
        MassRange = 0,
        TIC = 1,
        BasePeak = 2,
        Fragment = 3,
        EndMassSpecTraces = 4,
        Analog1 = 5,
        Analog2 = 6,
        Analog3 = 7,
        Analog4 = 8,
        Analog5 = 9,
        Analog6 = 10,
        Analog7 = 11,
        Analog8 = 12,
        EndAnalogChromatogramTraces = 13,
        A2DChannel1 = 14,
        A2DChannel2 = 15,
        A2DChannel3 = 16,
        A2DChannel4 = 17,
        A2DChannel5 = 18,
        A2DChannel6 = 19,
        A2DChannel7 = 20,
        A2DChannel8 = 21,
        EndPCA2DChromatogramTraces = 22,
        ChannelA = 23,
        ChannelB = 24,
        ChannelC = 25,
        ChannelD = 26,
        ChannelE = 27,
        ChannelF = 28,
        ChannelG = 29,
        ChannelH = 30,
        EndUVChromatogramTraces = 31,
        WavelengthRange = 32,
        TotalAbsorbance = 33,
        SpectrumMax = 34,
        EndPdaTraces = 35,
        EndAllTraces = 36,

        /// <summary>
        /// Status-log metrics, which the data library has no trace type for: the screens take a
        /// type between 1001 and 2000 for a metric.
        /// </summary>
        MetricsSprayCurrent = 1002,
        MetricsSprayCurrentWithUnit = 1003,
        EndMetricsTraces = 1004
    }
}
