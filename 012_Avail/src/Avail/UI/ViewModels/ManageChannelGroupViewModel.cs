namespace Avail.UI.ViewModels
{
    /// <summary>
    /// The channel group details page: the group being viewed and edited.
    /// </summary>
    public class ManageChannelGroupViewModel : ViewModelBase
    {
        private ChannelGroupViewModel _selectedChannelGroup;

        public ChannelGroupViewModel SelectedChannelGroup
        {
            get => _selectedChannelGroup;
            set => Set(ref _selectedChannelGroup, value);
        }
    }
}
