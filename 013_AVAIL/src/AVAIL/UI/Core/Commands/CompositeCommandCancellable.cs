using System.Threading;
using System.Windows.Input;

namespace AVAIL.UI.Core.Commands
{
    /// <summary>
    /// A composite command whose runs can be cancelled. Each Execute starts a new run with its own
    /// token and cancels the run before it; cancellable registered commands get the token, and
    /// once it is cancelled no further registered command is executed.
    /// </summary>
    public class CompositeCommandCancellable : CompositeCommand, ICommandCancellable
    {
        private readonly object _runLock = new object();
        private CancellationTokenWrapper _currentRun;

        public override void Execute(object parameter)
        {
            var run = new CancellationTokenWrapper();
            CancellationTokenWrapper previous;
            lock (_runLock)
            {
                previous = _currentRun;
                _currentRun = run;
            }
            previous?.Cancel();

            Execute(run.Token, parameter);
        }

        /// <summary>
        /// The token must be a CancellationToken.
        /// </summary>
        public void Execute(object cancellationToken, object parameter)
        {
            var token = (CancellationToken)cancellationToken;
            foreach (var command in GetRegisteredCommands())
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                if (command is ICommandCancellable cancellable)
                {
                    cancellable.Execute(token, parameter);
                }
                else
                {
                    command.Execute(parameter);
                }
            }
        }

        /// <summary>
        /// Cancels the run started by the last Execute, if any.
        /// </summary>
        public void Cancel()
        {
            CancellationTokenWrapper run;
            lock (_runLock)
            {
                run = _currentRun;
                _currentRun = null;
            }
            run?.Cancel();
        }
    }
}
