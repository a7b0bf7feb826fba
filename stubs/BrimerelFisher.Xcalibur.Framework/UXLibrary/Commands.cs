// Stand-in for the command classes of the UX library (not available here); see README.md.
using System;
using System.Windows.Input;

namespace BrimerelFisher.UXLibrary.Common
{
    /// <summary>
    /// Base of the commands: its <see cref="CanExecuteChanged"/> follows WPF's command manager, so
    /// <c>CommandManager.InvalidateRequerySuggested</c> makes bound controls ask again, and
    /// <see cref="RaiseCanExecuteChanged"/> makes them ask at once.
    /// </summary>
    public abstract class CommandBase : ICommand
    {
        private EventHandler _canExecuteChanged;

        /// <inheritdoc />
        public event EventHandler CanExecuteChanged
        {
            add
            {
                _canExecuteChanged += value;
                CommandRequery.Subscribe(value);
            }
            remove
            {
                _canExecuteChanged -= value;
                CommandRequery.Unsubscribe(value);
            }
        }

        /// <inheritdoc />
        public abstract bool CanExecute(object parameter);

        /// <inheritdoc />
        public abstract void Execute(object parameter);

        /// <summary>
        /// Tells the subscribers that <see cref="CanExecute"/> may answer differently now.
        /// </summary>
        public void RaiseCanExecuteChanged() => _canExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// A command that runs an action and asks a predicate whether it can run.
    /// </summary>
    public class RelayCommand : CommandBase
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        /// <summary>
        /// Creates a command that runs <paramref name="execute"/>; without <paramref name="canExecute"/> it can always run.
        /// </summary>
        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <inheritdoc />
        public override bool CanExecute(object parameter) => _canExecute == null || _canExecute();

        /// <inheritdoc />
        public override void Execute(object parameter) => _execute();
    }

    /// <summary>
    /// A command whose action and predicate take the command parameter, cast to <typeparamref name="T"/>.
    /// </summary>
    public class RelayCommand<T> : CommandBase
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        /// <summary>
        /// Creates a command that runs <paramref name="execute"/>; without <paramref name="canExecute"/> it can always run.
        /// </summary>
        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <inheritdoc />
        public override bool CanExecute(object parameter) => _canExecute == null || _canExecute(Cast(parameter));

        /// <inheritdoc />
        public override void Execute(object parameter) => _execute(Cast(parameter));

        /// <summary>
        /// A parameter of another type (e.g. null or the calling menu item when T is a value) gives default(T).
        /// </summary>
        private static T Cast(object parameter) => parameter is T value ? value : default;
    }

    /// <summary>
    /// A command that runs an action taking the command parameter and can always run.
    /// </summary>
    public class DelegateCommand : RelayCommand<object>
    {
        /// <summary>
        /// Creates a command that runs <paramref name="execute"/>.
        /// </summary>
        public DelegateCommand(Action<object> execute) : base(execute)
        {
        }
    }

    /// <summary>
    /// Connects command handlers to WPF's <c>CommandManager.RequerySuggested</c> when WPF is there
    /// (under Mono it is not, and the handlers are then only raised by the commands themselves).
    /// </summary>
    internal static class CommandRequery
    {
        /// <summary>
        /// Adds the handler to the command manager's requery event.
        /// </summary>
        public static void Subscribe(EventHandler handler)
        {
            if (WpfPresence.IsAvailable)
            {
                SubscribeWpf(handler);
            }
        }

        /// <summary>
        /// Removes the handler from the command manager's requery event.
        /// </summary>
        public static void Unsubscribe(EventHandler handler)
        {
            if (WpfPresence.IsAvailable)
            {
                UnsubscribeWpf(handler);
            }
        }

        private static void SubscribeWpf(EventHandler handler) => CommandManager.RequerySuggested += handler;

        private static void UnsubscribeWpf(EventHandler handler) => CommandManager.RequerySuggested -= handler;
    }
}

namespace BrimerelFisher.UXLibrary.Common
{
    /// <summary>
    /// Tells whether WPF is there (it is not under Mono), so plain code can skip its WPF part.
    /// </summary>
    internal static class WpfPresence
    {
        /// <summary>
        /// True when PresentationFramework can be loaded.
        /// </summary>
        public static readonly bool IsAvailable =
            Type.GetType("System.Windows.Application, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") != null;
    }
}
