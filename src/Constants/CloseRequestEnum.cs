/*
 * None is -1, so SwitchToNonGh takes 0 and SwitchToGh takes 1.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Constants
{
    internal enum CloseRequestEnum
    {
        None = -1,
        SwitchToNonGh,
        SwitchToGh
    }
}
