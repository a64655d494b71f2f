using System.Collections.ObjectModel;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// The related content side panel: the selected content and the content related to it.
    /// </summary>
    public class RelatedContentPanelViewModel : ViewModelBase
    {
        private IContent _content;

        public IContent Content
        {
            get => _content;
            set => Set(ref _content, value);
        }

        public ObservableCollection<RelatedContentViewModel> RelatedContent { get; } = new ObservableCollection<RelatedContentViewModel>();

        public void Reset()
        {
            Content = null;
            RelatedContent.Clear();
        }
    }
}
