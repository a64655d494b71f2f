using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using static Hydrogen.Net.Core.Events.StreamEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// The side panel with the details of the stream definition selected in the streams view.
    /// </summary>
    public class StreamDefinitionDetailsPresenter : SidePanelPresenterBase<StreamDefinitionDetailsView, StreamDefinitionViewModel>
    {
        public StreamDefinitionDetailsPresenter(IErrorCodeMapService errorCodeMapService) : base(errorCodeMapService)
        {
            SidePanelMode = SidePanelMode.StreamDefinitionDetails;
            OnInitialize();
        }

        protected override void RegisterEvents()
        {
            EventAggregator.GetEvent<StreamDefinitionSelectionEvent>().Subscribe(StreamDefinitionSelectionHandler, ThreadOption.UIThread);
        }

        protected override void UnregisterEvents()
        {
            EventAggregator.GetEvent<StreamDefinitionSelectionEvent>().Unsubscribe(StreamDefinitionSelectionHandler);
        }

        /// <summary>
        /// The payload is the selected StreamDefinitionViewModel; anything else clears the panel.
        /// </summary>
        private void StreamDefinitionSelectionHandler(object selection)
        {
            ViewModel = selection as StreamDefinitionViewModel ?? new StreamDefinitionViewModel();
            View.DataContext = ViewModel;
        }
    }
}
