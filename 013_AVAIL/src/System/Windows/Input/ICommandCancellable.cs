/*
 * Adds to ICommand an Execute that also takes a cancellation token, passed as an object.
 */
namespace System.Windows.Input
{
    public interface ICommandCancellable : ICommand
    {
        void Execute(object cancellationToken, object parameter);
    }
}
