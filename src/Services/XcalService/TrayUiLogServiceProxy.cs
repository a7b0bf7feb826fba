/*
 * Forwards log notifications from the hosted tray page to the host. It is registered as the async
 * script object "trayUILogService" and turns each call into a NotifyEventArgs raised through
 * TrayUiNotifyEvent.
 */
using System;
using Newtonsoft.Json;
using BrimerelFisher.Xcalibur.BrowserSupport;
using BrimerelFisher.Xcalibur.HomePage.Services.AlmanacTray;

namespace BrimerelFisher.Xcalibur.HomePage.Services.XcalService
{
    internal class TrayUiLogServiceProxy
    {
        public event Action<NotifyEventArgs> TrayUiNotifyEvent;

        private readonly IBrowserService _browser;

        public TrayUiLogServiceProxy(IBrowserService browser)
        {
            _browser = browser;
            _browser.RegisterAsyncJsObject("trayUILogService", this);
        }

        public void LogNotify(
            string eventSource,
            string message,
            ProgressNotifyColor notifyColor,
            string jsonException)
        {
            TrayError error = null;
            // A null or empty JSON string means there is no error; otherwise Json.NET deserializes
            // it into a TrayError.
            if (!string.IsNullOrEmpty(jsonException))
            {
                error = JsonConvert.DeserializeObject<TrayError>(jsonException);
            }
            RaiseNotify(eventSource, notifyColor, message, error);
        }

        public void LogError(
            string eventSource,
            Exception ex,
            string message = null)
        {
            // Only ex.Message is kept, so ex must not be null.
            RaiseNotify(eventSource, ProgressNotifyColor.Error, message,
                new TrayError { Message = ex.Message });
        }

        private void RaiseNotify(string eventSource, ProgressNotifyColor notifyColor,
            string message, TrayError error = null)
        {
            // With no subscriber, nothing is built or raised.
            if (TrayUiNotifyEvent != null)
            {
                // The error text is appended to the message: "Upload failed" with error "disk
                // full" becomes "Upload failed,error:'disk full'". A null message leaves just
                // ",error:'disk full'".
                if (!string.IsNullOrEmpty(error?.Message))
                {
                    message = message + ",error:'" + error.Message + "'";
                }

                var notifyArgs = new NotifyEventArgs
                {
                    Message = message,
                    EventSource = eventSource,
                    Exception = error,
                    Color = notifyColor
                };

                TrayUiNotifyEvent(notifyArgs);
            }
        }
    }
}
