using System.Windows;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// The main window's regions: the channels view, the marketplace, the status bar and a full
    /// view (login, publish, manage portal...) shown over them while it is open.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        private object _mainContent;
        private object _marketplaceContent;
        private object _statusBarContent;
        private object _fullViewContent;

        public object MainContent
        {
            get => _mainContent;
            set => Set(ref _mainContent, value);
        }

        public object MarketplaceContent
        {
            get => _marketplaceContent;
            set => Set(ref _marketplaceContent, value);
        }

        public object StatusBarContent
        {
            get => _statusBarContent;
            set => Set(ref _statusBarContent, value);
        }

        public object FullViewContent
        {
            get => _fullViewContent;
            set
            {
                Set(ref _fullViewContent, value);
                NotifyPropertyChanged(nameof(FullViewVisibility));
            }
        }

        public Visibility FullViewVisibility => _fullViewContent != null ? Visibility.Visible : Visibility.Collapsed;
    }
}
