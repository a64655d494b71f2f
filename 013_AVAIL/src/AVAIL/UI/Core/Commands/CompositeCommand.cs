using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace AVAIL.UI.Core.Commands
{
    /// <summary>
    /// A command that stands for the commands registered with it: it can execute only when it has
    /// registered commands and every one of them can execute, and executing it executes each of
    /// them in registration order.
    /// </summary>
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> _registeredCommands = new List<ICommand>();

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>
        /// Registering the same command twice keeps one entry. The command is returned, so callers
        /// can keep it for Unregister.
        /// </summary>
        public virtual ICommand Register(ICommand command)
        {
            lock (_registeredCommands)
            {
                if (!_registeredCommands.Contains(command))
                {
                    _registeredCommands.Add(command);
                }
            }
            return command;
        }

        public virtual void Unregister(ICommand command)
        {
            lock (_registeredCommands)
            {
                _registeredCommands.Remove(command);
            }
        }

        /// <summary>
        /// A snapshot, so commands may register or unregister while the composite executes.
        /// </summary>
        protected ICommand[] GetRegisteredCommands()
        {
            lock (_registeredCommands)
            {
                return _registeredCommands.Where(c => c != null).ToArray();
            }
        }

        public virtual bool CanExecute(object parameter)
        {
            var commands = GetRegisteredCommands();
            return commands.Length > 0 && commands.All(c => c.CanExecute(parameter));
        }

        public virtual void Execute(object parameter)
        {
            foreach (var command in GetRegisteredCommands())
            {
                command.Execute(parameter);
            }
        }
    }
}
