/*
 * Declares a receiver that logs progress notifications passed as NotifyEventArgs.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Services.AlmanacTray
{
    interface ITrayLogSink
    {
        void LogProgressNotification(NotifyEventArgs notifyArgs);
    }
}
