using System;
using System.Linq;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using static Hydrogen.Net.Core.Events.ContentEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// The related content side panel: loads the content related to the selected item.
    /// </summary>
    public class RelatedContentPresenter : SidePanelPresenterBase<RelatedContentView, RelatedContentPanelViewModel>
    {
        private readonly IContentService _contentService;

        public RelatedContentPresenter(IErrorCodeMapService errorCodeMapService, IContentService contentService) : base(errorCodeMapService)
        {
            SidePanelMode = SidePanelMode.RelatedContent;
            _contentService = contentService;
            OnInitialize();
        }

        protected override void RegisterEvents()
        {
            EventAggregator.GetEvent<SelectionChange>().TrySubscribe(SelectionChangeHandler, ThreadOption.UIThread);
            EventAggregator.GetEvent<DeselectionChange>().Subscribe(ViewModel.Reset, ThreadOption.UIThread);
        }

        protected override void UnregisterEvents()
        {
            EventAggregator.GetEvent<SelectionChange>().Unsubscribe(SelectionChangeHandler);
            EventAggregator.GetEvent<DeselectionChange>().Unsubscribe(ViewModel.Reset);
        }

        private async void SelectionChangeHandler(ContentSelectionArgs args)
        {
            try
            {
                var content = args?.content?.LastOrDefault();
                ViewModel.Reset();
                if (content == null)
                {
                    return;
                }
                ViewModel.Content = content;
                var response = await _contentService.GetRelatedContentAsync(content.Id);
                // A later selection may have replaced the content while this one loaded.
                if (ViewModel.Content != content || response?.Results == null)
                {
                    return;
                }
                foreach (var related in response.Results)
                {
                    ViewModel.RelatedContent.Add(new RelatedContentViewModel(related));
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to load the related content - ERROR ", e);
            }
        }
    }
}
