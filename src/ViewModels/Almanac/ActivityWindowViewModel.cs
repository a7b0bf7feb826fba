/*
 * Turns progress notifications into colored lines in a log window and offers a command to clear
 * that window. Init must hand over the SmartFeedback target first; until then
 * LogProgressNotification still filters but writes nothing. Each notification passes a log-only
 * filter, then the repeated-error suppression, which keeps state across calls, then a color
 * mapping before it is appended.
 */
using System.Windows.Input;
using System.Windows.Media;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.Xcalibur.HomePage.Services.AlmanacTray;
using BrimerelFisher.Xcalibur.HomePage.Views.Almanac;


namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Almanac
{
    /// <summary>
    /// 'Contoller' for ActivityWindow
    /// </summary>
    [System.ComponentModel.Composition.Export]
    internal class ActivityWindowViewModel : ViewModelBase, ITrayLogSink
    {
        public ICommand ClearCommand { get; }

        /// <summary> /// access to log window ///  </summary>
        private SmartFeedback _feedback;

        public ActivityWindowViewModel()
            {
            ClearCommand = new DelegateCommand(ClearCommandExecute);
            }

        public void Init(SmartFeedback feedback)
        {
            _feedback = feedback;
        }
 
        /// <summary>
        /// Builds "[source] message" and appends it with a newline; error lines also get the
        /// current local time, e.g. "[Src] Msg. See log at 14:05:09".
        /// </summary>
        public void LogProgressNotification(NotifyEventArgs notifyEventArgs)
        {
            if (notifyEventArgs.Color == ProgressNotifyColor.LogOnly)
            {
                // logonly entry are never shown.
                return;
            }

            var informationMsg = "[" + notifyEventArgs.EventSource + "] " + notifyEventArgs.Message;

            if (SameAsLastErrorMessage(notifyEventArgs.Color, informationMsg))
            {
                return;
            }

            // Black, and any color not matched below, stays black; LogOnly never gets this far.
            var msgColor = Colors.Black;

            switch (notifyEventArgs.Color)
            {
                case ProgressNotifyColor.Error:
                    msgColor = Colors.Red;
                    break;
                case ProgressNotifyColor.Warning:
                    msgColor = Colors.DarkOrange;
                    break;
                case ProgressNotifyColor.Gray:
                    msgColor = Colors.Gray;
                    break;
                case ProgressNotifyColor.Blue:
                    msgColor = Colors.Blue;
                    break;
                case ProgressNotifyColor.Purple:
                    msgColor = Colors.Purple;
                    break;
            }

            string postErrorMessage = null;
            if (notifyEventArgs.Color == ProgressNotifyColor.Error)
                postErrorMessage = ". See log at " + System.DateTime.Now.ToString("HH:mm:ss");

            // A null postErrorMessage concatenates as empty, so non-error lines end right after
            // the message.
            _feedback?.Text(informationMsg + postErrorMessage + "\n", color: msgColor);
        }



        private void ClearCommandExecute(object para)
        {
            _feedback.Clear();
        }



        #region Error Log suppression

        /// <summary>
        /// Error are shown in the log window. If there are lots the same error back-to-back show only the first one once.
        /// </summary>
        private string _lastErrorMsg;

        private int _sameErrorMsgCount;
        
        /// <summary>
        /// Returns true only for an error identical to the previous error after more than seven
        /// repeats: the first occurrence sets the count to 0, repeats 1 to 7 are still shown, and
        /// from the ninth identical error in a row on they are hidden. Black, Gray, Blue and Purple
        /// messages clear the remembered error; Warning leaves the state untouched, so warnings
        /// between identical errors do not break the run.
        /// </summary>
        private bool SameAsLastErrorMessage(ProgressNotifyColor notifyColor , string currMsg)
        {
            // only the 'Error' color are special processed
            switch (notifyColor)
            {
                case ProgressNotifyColor.Black:
                case ProgressNotifyColor.Gray:
                case ProgressNotifyColor.Blue:
                case ProgressNotifyColor.Purple:
                    // reset
                    _lastErrorMsg = null;
                    return false;

                case ProgressNotifyColor.Error:
                    if (currMsg != null && currMsg.Equals(_lastErrorMsg) )
                    {
                        _sameErrorMsgCount++;

                        if (_sameErrorMsgCount > 7)
                        {
                            // we show error messages reoccurred up to few times, we ignore more of them.
                            return true;
                        }
                    }
                    else
                    {
                        // A different error starts a new run, which is also where the count
                        // restarts after a non-error message cleared the remembered error.
                        _sameErrorMsgCount= 0;
                        _lastErrorMsg = currMsg;
                    }
                    return false;
            }

            return false;
        }
        #endregion
    }
}
