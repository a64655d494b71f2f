using AVAIL.Infrastructure.Interfaces;
using Avail.UI.ViewModels;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// A presenter whose view is shown in the side panel; SidePanelMode names the panel it fills.
    /// </summary>
    public abstract class SidePanelPresenterBase<TView, TViewModel> : PresenterBase<TView, TViewModel>
        where TView : IView
        where TViewModel : IViewModel
    {
        protected SidePanelPresenterBase(IErrorCodeMapService errorCodeMapService) : base(errorCodeMapService)
        {
        }

        public SidePanelMode SidePanelMode { get; protected set; }
    }
}
