// Stand-in for the commands of the sequence grid editor (not available here); see README.md.
using System;
using System.Windows.Input;

namespace BrimerelFisher.Xcalibur.Sequence.ViewModels
{
    /// <summary>
    /// A command that runs the given actions.
    /// </summary>
    internal class EditorCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        /// <summary>
        /// Creates the command.
        /// </summary>
        public EditorCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <inheritdoc />
        public event EventHandler CanExecuteChanged;

        /// <inheritdoc />
        public bool CanExecute(object parameter) => _canExecute(parameter);

        /// <inheritdoc />
        public void Execute(object parameter) => _execute(parameter);

        /// <summary>
        /// Raises <see cref="CanExecuteChanged"/>.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
