/*
 * Holds the presenters for channel, content and channel-group details, and Reset clears the view
 * models of the channel and content presenters, skipping any presenter or view model that is null.
 */
using Avail.UI.Presenters;

namespace Avail.UI.ViewModels
{
    internal class DetailsViewModel : ViewModelBase
    {
        public ChannelDetailsPresenter ChannelDetailsPresenter { get; set; }

        public ContentDetailsPresenter ContentDetailsPresenter { get; set; }

        public ChannelGroupDetailsPresenter ChannelGroupDetailsPresenter { get; set; }

        public void Reset()
        {
            ChannelDetailsPresenter?.ViewModel?.Reset();
            ContentDetailsPresenter?.ViewModel?.Reset();
        }
    }
}
