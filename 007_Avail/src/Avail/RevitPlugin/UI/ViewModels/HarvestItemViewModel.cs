/*
 * Holds one element taken from a Revit file for display in a list: its title, ids, file type,
 * source record, image and the flags that control enabling, loading and opening. FastBitmap wraps
 * OnGetImage in a LazyProperty, so the image is fetched on demand rather than at construction.
 * OnGetImage prefers an already loaded Image and otherwise hands back the ImagePath string, so
 * consumers of FastBitmap must accept either a bitmap or a path. Most properties raise change
 * notifications through Set; SourceDTO does not.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Autodesk.Revit.DB;
using Avail.RevitPlugin.UI.Enums;
using AVAIL.UI.Core.ViewModels;
using Hydrogen.Net.Core.Models;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public class HarvestItemViewModel : ListableViewModelBase
    {
        /// <summary>
        /// Starts disabled. The lambda reads ImagePath each time it runs rather than when the
        /// constructor runs, so an ImagePath assigned after construction is still used.
        /// </summary>
        public HarvestItemViewModel()
        {
            IsEnabled = false;
            FastBitmap = new LazyProperty<object>(token => OnGetImage(ImagePath, token), null);
        }

        private string _title;
        private BitmapImage _image;
        private string _imagePath;
        private string _parentFilePath;
        private string _uniqueId;
        private ElementId _elementId;
        private string _fileType;
        private bool _isLoaded;
        private PluginContentDTO _sourceDTO;
        private bool _isEnabled;
        private bool _hasError;
        private string _listItemMessage;
        private bool _canBulkLoad;
        /// <summary>
        /// Starts true, so an item can be opened unless a caller clears the flag.
        /// </summary>
        private bool _canOpenFile = true;
        

        #region Properties

        public string Title
        {
            get { return _title; }
            set { Set(ref _title, value); }
        }

        public string UniqueId
        {
            get { return _uniqueId; }
            set { Set(ref _uniqueId, value); }
        }

        public ElementId ElementId
        {
            get { return _elementId; }
            set { Set(ref _elementId, value); }
        }

        public string FileType
        {
            get { return _fileType; }
            set { Set(ref _fileType, value); }
        }

        public PluginContentDTO SourceDTO
        {
            get { return _sourceDTO; }
            set
            {
                _sourceDTO = value;
            }
        }

        public bool IsLoaded
        {
            get { return _isLoaded; }
            set { Set(ref _isLoaded, value); }
        }

        public string ImagePath
        {
            get { return _imagePath; }
            set { Set(ref _imagePath, value); }
        }

        public string ParentFilePath
        {
            get { return _parentFilePath; }
            set { Set(ref _parentFilePath, value); }
        }

        /// <summary>
        /// File name and extension only, so C:\Models\Office.rvt gives Office.rvt; a null or empty
        /// parent path gives an empty string.
        /// </summary>
        public string ParentFileName
        {
            get
            {
                if (string.IsNullOrEmpty(_parentFilePath))
                {
                    return string.Empty;
                }
                return System.IO.Path.GetFileName(_parentFilePath);
            }
        }

        public BitmapImage Image
        {
            get
            {
                return _image;
            }
            set { Set(ref _image, value); }
        }

        public LazyProperty<object> FastBitmap { get; set; }


        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { Set(ref _isEnabled, value); }
        }

        public bool CanOpenFile
        {
            get { return _canOpenFile; }
            set { Set(ref _canOpenFile, value); }
        }

        public bool HasError
        {
            get { return _hasError; }
            set { Set(ref _hasError, value); }
        }

        public string ListItemMessage
        {
            get { return _listItemMessage; }
            set { Set(ref _listItemMessage, value); }
        }

        public bool CanBulkLoad
        {
            get { return _canBulkLoad; }
            set { Set(ref _canBulkLoad, value); }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Returns null at once if cancellation is requested; otherwise it returns Image if set,
        /// else ImagePath, else null. It awaits nothing, so it completes synchronously.
        /// </summary>
        private async Task<object> OnGetImage(string imagePath, CancellationToken token = default(CancellationToken))
        {
            if (token.IsCancellationRequested)
                return null;

            object image = null;
            if (Image != null)
            {
                image = Image;
            }
            else if (ImagePath != null)
            {
                image = ImagePath;
            }

            return image;
        }

        #endregion
    }
}
