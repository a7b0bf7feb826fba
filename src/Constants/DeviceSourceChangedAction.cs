/*
 * Three close actions: close only, save then close, or save-as then close.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Constants
{
    internal enum DeviceSourceChangedAction
    {
        Close,
        SaveAndClose,
        SaveAsAndClose
    }
}
