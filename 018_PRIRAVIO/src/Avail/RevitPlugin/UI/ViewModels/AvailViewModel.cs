using Avail.RevitPlugin.UI.Helpers;
using AVAIL.UI.Core.ViewModels;

namespace Avail.RevitPlugin.UI.ViewModels
{
    /// <summary>
    /// State of the dock pane: the connection to the desktop app and the network, the lock and
    /// project mode toggles, the search text and the message shown at the top.
    /// </summary>
    public class AvailViewModel : ViewModelBase
    {
        private ContentModeListViewModel _contentModeListViewModel;
        private bool _isConnected;
        private bool _isNetworkConnected;
        private bool _isAvailInstalled;
        private bool _isLocked;
        private bool _isShowingCurrentDocument;
        private bool _isViewingDetail;
        private bool _seeProjectMode;
        private bool _hasError;
        private string _searchText = string.Empty;
        private string _popupMessage;

        public ContentModeListViewModel ContentModeListViewModel
        {
            get => _contentModeListViewModel;
            set => Set(ref _contentModeListViewModel, value);
        }

        /// <summary>
        /// Connected to the desktop app through the pipe.
        /// </summary>
        public bool IsConnected
        {
            get => _isConnected;
            set => Set(ref _isConnected, value);
        }

        public bool IsNetworkConnected
        {
            get => _isNetworkConnected;
            set => Set(ref _isNetworkConnected, value);
        }

        /// <summary>
        /// The user signed in to the desktop app, as last reported through the pipe.
        /// </summary>
        public bool IsAuthenticated => RevitApp.Credentials != null && RevitApp.Credentials.IsAuthenticated;

        public bool IsAvailInstalled
        {
            get => _isAvailInstalled;
            set => Set(ref _isAvailInstalled, value);
        }

        public bool IsLocked
        {
            get => _isLocked;
            set => Set(ref _isLocked, value);
        }

        public bool IsShowingCurrentDocument
        {
            get => _isShowingCurrentDocument;
            set => Set(ref _isShowingCurrentDocument, value);
        }

        public bool IsViewingDetail
        {
            get => _isViewingDetail;
            set => Set(ref _isViewingDetail, value);
        }

        public bool SeeProjectMode
        {
            get => _seeProjectMode;
            set => Set(ref _seeProjectMode, value);
        }

        public bool HasError
        {
            get => _hasError;
            set => Set(ref _hasError, value);
        }

        public string SearchText
        {
            get => _searchText;
            set => Set(ref _searchText, value);
        }

        public string PopupMessage
        {
            get => _popupMessage;
            set => Set(ref _popupMessage, value);
        }
    }
}
