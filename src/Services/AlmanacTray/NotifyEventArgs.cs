/*
 * Carries a tray notification's message, its source, a progress color and an optional TrayError.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Services.AlmanacTray
{
    public class NotifyEventArgs
    {
        public string Message { get; set; }
        public string EventSource { get; set; }
        public ProgressNotifyColor Color { get; set; }
        public TrayError Exception { get; set; }
    }
}
