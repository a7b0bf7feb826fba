// Stand-in for the commands of the application library's controls (not available here); see README.md.
using System;
using System.Windows.Input;

namespace BrimerelFisher.Xcalibur.AppLibrary.Control.Commands
{
    /// <summary>
    /// A command that runs an action.
    /// </summary>
    public class ActionCommand : ICommand
    {
        private readonly Action _execute;

        /// <summary>
        /// Creates the command.
        /// </summary>
        public ActionCommand(Action execute)
        {
            _execute = execute;
        }

        /// <inheritdoc />
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        /// <inheritdoc />
        public bool CanExecute(object parameter) => true;

        /// <inheritdoc />
        public void Execute(object parameter) => _execute();
    }
}
