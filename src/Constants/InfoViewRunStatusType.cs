/*
 * Members are explicitly numbered 0 through 6 with no gaps, in declaration order.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Constants
{
    internal enum InfoViewRunStatusType
    {
        RunStatus = 0,
        SequenceFileName = 1,
        Samplename = 2,
        WorkingOn = 3,
        VialPos = 4,
        RawFileName = 5,
        InstMethodName = 6,
    }
}
