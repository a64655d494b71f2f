using System;
using System.Windows.Input;

namespace AVAIL.UI.Core.Commands
{
    /// <summary>
    /// Command over a parameterless action. CanExecute is true when no predicate was given.
    /// CanExecuteChanged follows WPF's requery, so CommandManager.InvalidateRequerySuggested
    /// refreshes bound controls.
    /// </summary>
    public class CommandBase : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public CommandBase(Action execute) : this(execute, null)
        {
        }

        public CommandBase(Action execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public virtual bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public virtual void Execute(object parameter)
        {
            _execute?.Invoke();
        }
    }

    /// <summary>
    /// Command whose action takes the command parameter as T; the predicate takes no argument.
    /// </summary>
    public class CommandBase<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<bool> _canExecute;

        public CommandBase(Action<T> execute) : this(execute, null)
        {
        }

        public CommandBase(Action<T> execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public virtual bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        /// <summary>
        /// A null parameter is passed on as default(T).
        /// </summary>
        public virtual void Execute(object parameter)
        {
            _execute?.Invoke(parameter == null ? default : (T)parameter);
        }
    }
}
