/*
 * Pairs a view with its view model for a presenter.
 */
namespace AVAIL.UI.Core
{
    public interface IPresenter
    {
        IView View { get; }
        IViewModel ViewModel { get; }
    }
}
