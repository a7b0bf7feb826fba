/*
 * Names the color or severity categories a progress notification can carry, including LogOnly.
 */
using log4net;

namespace BrimerelFisher.Xcalibur.HomePage.Services.AlmanacTray
{
    public enum ProgressNotifyColor
    {
        Black,
        Error,
        Warning,
        Gray,
        Blue,
        Purple,
        LogOnly
    }
}
