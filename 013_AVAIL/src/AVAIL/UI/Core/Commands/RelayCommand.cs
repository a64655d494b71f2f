using System;
using System.Windows.Input;

namespace AVAIL.UI.Core.Commands
{
    /// <summary>
    /// Command over a parameterless action and predicate.
    /// </summary>
    public class RelayCommand : CommandBase
    {
        public RelayCommand(Action execute) : base(execute)
        {
        }

        public RelayCommand(Action execute, Func<bool> canExecute) : base(execute, canExecute)
        {
        }
    }

    /// <summary>
    /// Command whose action and predicate both take the command parameter as T.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public RelayCommand(Action<T> execute) : this(execute, null)
        {
        }

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute)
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
            _execute?.Invoke(parameter == null ? default : (T)parameter);
        }
    }
}
