// Stand-in for the command classes of the framework (not available here); see README.md.
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;

namespace BrimerelFisher.Xcalibur.Framework.UI.ViewModel
{
    /// <summary>
    /// A command that runs an asynchronous action. While the action runs the command cannot run
    /// again.
    /// </summary>
    public class AsyncCommand : CommandBase
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        /// <summary>
        /// Creates a command that runs <paramref name="execute"/>; without <paramref name="canExecute"/> it can always run when idle.
        /// </summary>
        public AsyncCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>
        /// True while the action runs.
        /// </summary>
        public bool IsExecuting { get; private set; }

        /// <inheritdoc />
        public override bool CanExecute(object parameter) => !IsExecuting && (_canExecute == null || _canExecute());

        /// <summary>
        /// Starts the action; an exception it throws is raised on the calling synchronization context.
        /// </summary>
        public override async void Execute(object parameter) => await ExecuteAsync();

        /// <summary>
        /// Runs the action unless it is already running; the task ends when the action ends.
        /// </summary>
        public async Task ExecuteAsync()
        {
            if (IsExecuting)
            {
                return;
            }

            IsExecuting = true;
            RaiseCanExecuteChanged();
            try
            {
                await _execute();
            }
            finally
            {
                IsExecuting = false;
                RaiseCanExecuteChanged();
            }
        }
    }

    /// <summary>
    /// A command that passes everything on to the command it decorates.
    /// </summary>
    public class DecoratorCommand : ICommand
    {
        /// <summary>
        /// Decorates <paramref name="command"/>.
        /// </summary>
        public DecoratorCommand(ICommand command)
        {
            Command = command ?? throw new ArgumentNullException(nameof(command));
        }

        /// <inheritdoc />
        public event EventHandler CanExecuteChanged
        {
            add => Command.CanExecuteChanged += value;
            remove => Command.CanExecuteChanged -= value;
        }

        /// <summary>
        /// The decorated command.
        /// </summary>
        public ICommand Command { get; }

        /// <inheritdoc />
        public virtual bool CanExecute(object parameter) => Command.CanExecute(parameter);

        /// <inheritdoc />
        public virtual void Execute(object parameter) => Command.Execute(parameter);
    }

    /// <summary>
    /// A command that asks a function for its target each time it is queried or run, so it follows
    /// whichever command is current.
    /// </summary>
    public class CommandProxy : ICommand
    {
        private readonly Func<ICommand> _target;

        /// <summary>
        /// Creates a proxy whose target is the command <paramref name="target"/> returns.
        /// </summary>
        public CommandProxy(Func<ICommand> target)
        {
            _target = target ?? throw new ArgumentNullException(nameof(target));
        }

        /// <summary>
        /// Follows the command manager's requery, since the target can change between queries.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandRequery.Subscribe(value);
            remove => CommandRequery.Unsubscribe(value);
        }

        /// <inheritdoc />
        public bool CanExecute(object parameter) => _target()?.CanExecute(parameter) ?? false;

        /// <inheritdoc />
        public void Execute(object parameter) => _target()?.Execute(parameter);
    }
}
