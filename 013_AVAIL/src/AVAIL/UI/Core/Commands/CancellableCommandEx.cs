using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Logging;

namespace AVAIL.UI.Core.Commands
{
    /// <summary>
    /// Command over an asynchronous action that takes a token of type TToken. Execute returns when
    /// the action has started; a failure of the returned task is logged.
    /// </summary>
    public class CancellableCommandEx<TToken> : ICommandCancellable
    {
        private static readonly ILog LOG = LogManager.GetLogger("AVAIL.UI.Core");

        private readonly Func<TToken, Task> _execute;
        private readonly Func<bool> _canExecute;

        public CancellableCommandEx(Func<TToken, Task> execute) : this(execute, null)
        {
        }

        public CancellableCommandEx(Func<TToken, Task> execute, Func<bool> canExecute)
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

        /// <summary>
        /// Without a token the action gets default(TToken), e.g. CancellationToken.None.
        /// </summary>
        public void Execute(object parameter)
        {
            Run(default);
        }

        public void Execute(object cancellationToken, object parameter)
        {
            Run((TToken)cancellationToken);
        }

        private void Run(TToken token)
        {
            var task = _execute?.Invoke(token);
            task?.ContinueWith(t => LOG.Error(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    /// <summary>
    /// Like CancellableCommandEx&lt;TToken&gt;, but the action and the predicate also take the command
    /// parameter as T.
    /// </summary>
    public class CancellableCommandEx<TToken, T> : ICommandCancellable
    {
        private static readonly ILog LOG = LogManager.GetLogger("AVAIL.UI.Core");

        private readonly Func<TToken, T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public CancellableCommandEx(Func<TToken, T, Task> execute) : this(execute, null)
        {
        }

        public CancellableCommandEx(Func<TToken, T, Task> execute, Func<T, bool> canExecute)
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
            return _canExecute == null || _canExecute(parameter == null ? default : (T)parameter);
        }

        public void Execute(object parameter)
        {
            Run(default, parameter);
        }

        public void Execute(object cancellationToken, object parameter)
        {
            Run((TToken)cancellationToken, parameter);
        }

        private void Run(TToken token, object parameter)
        {
            var task = _execute?.Invoke(token, parameter == null ? default : (T)parameter);
            task?.ContinueWith(t => LOG.Error(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
