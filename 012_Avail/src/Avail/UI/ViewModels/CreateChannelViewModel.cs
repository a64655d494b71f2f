/*
 * Holds the editable fields for a new channel. The text properties and the preview image are
 * stored through the base class's Set, and the two collections hold the key strings and the
 * parameter template items. Each text field starts as an empty string rather than null, while the
 * preview image starts null until one is assigned. The collections are created once and have no
 * setters, so callers add or remove items in place and any watcher follows those changes through
 * ObservableCollection.
 */
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace Avail.UI.ViewModels
{
    public class CreateChannelViewModel : ViewModelBase
    {
        #region Fields

        private string _name = string.Empty;
        private string _description = string.Empty;
        private string _authorName = string.Empty;
        private BitmapImage _previewImage;
        private string _downloadLocation = string.Empty;
        private readonly ObservableCollection<string> _keyStrings = new ObservableCollection<string>();
        private readonly ObservableCollection<ParameterTemplateItemViewModel> _parameterTemplateItems = new ObservableCollection<ParameterTemplateItemViewModel>();

        #endregion

        #region Properties

        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        public string Description
        {
            get => _description;
            set => Set(ref _description, value);
        }

        public string AuthorName
        {
            get => _authorName;
            set => Set(ref _authorName, value);
        }

        public BitmapImage PreviewImage
        {
            get => _previewImage;
            set => Set(ref _previewImage, value);
        }

        public string DownloadLocation
        {
            get => _downloadLocation;
            set => Set(ref _downloadLocation, value);
        }

        /// <summary>
        /// The same instance lasts for the object's whole lifetime, so bindings taken once stay
        /// valid.
        /// </summary>
        public ObservableCollection<string> KeyStrings => _keyStrings;

        public ObservableCollection<ParameterTemplateItemViewModel> ParameterTemplateItems => _parameterTemplateItems;

        #endregion

        #region Constructors

        public CreateChannelViewModel() { }

        #endregion
    }
}
