/*
 * Extends ICommand with an Execute overload that also takes a cancellation token.
 */
namespace System.Windows.Input
{
    public interface ICommandCancellable : ICommand
    {
        void Execute(object cancellationToken, object parameter);
    }
}
