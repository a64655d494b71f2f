using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// Creating or editing a stream definition: the definition, the channels it can stream into
    /// and the save and cancel commands.
    /// </summary>
    public class StreamCreateViewModel : ViewModelBase
    {
        private StreamDefinitionViewModel _definition = new StreamDefinitionViewModel();
        private bool _isEdit;

        public StreamDefinitionViewModel Definition
        {
            get => _definition;
            set => Set(ref _definition, value);
        }

        public bool IsEdit
        {
            get => _isEdit;
            set => Set(ref _isEdit, value);
        }

        public ObservableCollection<ChannelViewModel> Channels { get; } = new ObservableCollection<ChannelViewModel>();

        public ICommand SaveCommand { get; set; }

        public ICommand CancelCommand { get; set; }
    }
}
