/*
 * Forwards error messages and processing requests to subscribers of its two events, exported
 * through MEF. Error messages are raised on the WPF dispatcher thread when one exists; processing
 * requests stay on the caller's thread.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Threading;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Client;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
    [Export(typeof(ISequenceViewController))]
    class SequenceViewController : ISequenceViewController
    {
        /// <summary>
        /// Captured at construction; null without a WPF Application, so messages are then raised on
        /// the caller's thread.
        /// </summary>
        private readonly Dispatcher _dispatcher = Application.Current?.Dispatcher;
        public event EventHandler<string> RequestShowErrorMessage;
        public event EventHandler<DataProcessSettings> RequestSubmitProcessing;

        public void ShowErrorMessage(string message)
        {
            // Invoke blocks until UI-thread subscribers finish; the return stops the event firing
            // twice.
            if(_dispatcher != null && !_dispatcher.CheckAccess())
            {
                _dispatcher.Invoke(() => RequestShowErrorMessage?.Invoke(this, message));
                return;
            }

            RequestShowErrorMessage?.Invoke(this, message);
        }

        public void SubmitProcessing(DataProcessSettings settings)
        {
            RequestSubmitProcessing?.Invoke(this, settings);
        }
    }
}
