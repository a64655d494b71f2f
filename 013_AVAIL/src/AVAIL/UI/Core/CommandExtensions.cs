using System.Windows.Input;

namespace AVAIL.UI.Core
{
    public static class CommandExtensions
    {
        /// <summary>
        /// Executes the command only when it can execute with the parameter; returns whether it
        /// ran. A null command does nothing.
        /// </summary>
        public static bool TryExecute(this ICommand command, object parameter = null)
        {
            if (command == null || !command.CanExecute(parameter))
            {
                return false;
            }

            command.Execute(parameter);
            return true;
        }
    }
}
