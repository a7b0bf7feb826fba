/*
 * Lists zoom commands for the X and Y axes separately, plus None.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Interfaces.Client
{
    public enum ZoomAction
    {
        None,
        ZoomInX,
        ZoomOutX,
        ZoomAllX,
        ZoomInY,
        ZoomOutY,
        ZoomAllY
    }
}
