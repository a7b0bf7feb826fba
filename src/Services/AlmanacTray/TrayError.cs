/*
 * Holds a tray error message; ToString returns it after a fixed quoted "Exception:" prefix.
 */
using System;

namespace BrimerelFisher.Xcalibur.HomePage.Services.AlmanacTray
{
    public class TrayError
    {
        public string Message { get; set; }
        public override string ToString()
        {
            return "','Exception:':'" + Message;
        }
    }
}
