using System;
using System.Threading;
using System.Windows.Input;

namespace AVAIL.UI.Core.Commands
{
    /// <summary>
    /// Command over an action that takes a cancellation token. Executed as a plain ICommand, the
    /// action gets CancellationToken.None.
    /// </summary>
    public class CancellableCommand : ICommandCancellable
    {
        private readonly Action<CancellationToken> _execute;
        private readonly Func<bool> _canExecute;

        public CancellableCommand(Action<CancellationToken> execute) : this(execute, null)
        {
        }

        public CancellableCommand(Action<CancellationToken> execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            Execute(CancellationToken.None, parameter);
        }

        public void Execute(object cancellationToken, object parameter)
        {
            _execute?.Invoke((CancellationToken)cancellationToken);
        }
    }

    /// <summary>
    /// Like CancellableCommand, but the action also takes the command parameter as T.
    /// </summary>
    public class CancellableCommandGeneric<T> : ICommandCancellable
    {
        private readonly Action<CancellationToken, T> _execute;
        private readonly Func<bool> _canExecute;

        public CancellableCommandGeneric(Action<CancellationToken, T> execute) : this(execute, null)
        {
        }

        public CancellableCommandGeneric(Action<CancellationToken, T> execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            Execute(CancellationToken.None, parameter);
        }

        public void Execute(object cancellationToken, object parameter)
        {
            _execute?.Invoke((CancellationToken)cancellationToken, parameter == null ? default : (T)parameter);
        }
    }
}
