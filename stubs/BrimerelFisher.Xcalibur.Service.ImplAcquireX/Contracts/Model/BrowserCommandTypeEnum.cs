// Stand-in for the command types of the AcquireX pages (not available here); see README.md.
namespace BrimerelFisher.Xcalibur.AcquireX.Contracts.Model
{
    /// <summary>
    /// The commands the AcquireX pages send; each value is the permission id the command is
    /// checked against.
    /// </summary>
    public enum BrowserCommandTypeEnum : uint
    {
        StartAcquisition = 32859,
        StopAcquisition = 32860,
        PauseAcquisition = 32861
    }
}
