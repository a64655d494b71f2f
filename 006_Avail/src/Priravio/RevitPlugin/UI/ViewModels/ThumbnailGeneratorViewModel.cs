/*
 * Holds the settings and progress state of a thumbnail generation run for a view to bind to:
 * output directory, project file, Revit visual style, image resolution, pixel size, and which
 * kinds of item to include. Each settable property passes its backing field by reference to the
 * base Set helper. Views, drafting views and sheets start included and families excluded, with
 * shaded-with-edges style, 300 DPI and the Q512 pixel size as defaults. CanStartProcess is
 * computed from the four include flags each time it is read.
 */
using Autodesk.Revit.DB;
using AVAIL.UI.Core.ViewModels;
using Avail.RevitPlugin.UI.Helpers;
using System;

using System.Linq;

using System.Collections.Generic;
using Avail.RevitPlugin.UI.ViewModels;
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Enums;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public class ThumbnailGeneratorViewModel : ViewModelBase
    {
        #region Private Fields

        private string _imageDirectory;
        private string _projectFilepath;
        private string _projectFilename;

        private int _progressValue;
        /// <summary>
        /// Progress is measured out of 100 until a caller sets a different maximum.
        /// </summary>
        private int _maxProgressValue = 100;
        private string _itemName;
        private string _message;
        private bool _isProcessing;

        private bool _isExcludingBuiltInElements;
        private bool _isOnlyNewElements;

        /// <summary>
        /// No initializer, so this starts at the enum's default (zero) value.
        /// </summary>
        private CurrentOption _currentOption;
        private VisualStyle _visualStyle = VisualStyle.ShadedWithEdges;
        private Autodesk.Revit.DB.ImageResolution _resolution = Autodesk.Revit.DB.ImageResolution.DPI_300;
        private PixelSize _pixelSize = PixelSize.Q512;

        private bool _includeViews = true;
        private bool _includeDraftingViews = true;
        private bool _includeSheets = true;
        #endregion Private Fields

        #region Public Properties


        /// <summary>
        /// Read from the stored credentials on every access rather than cached; it has no setter,
        /// and this class raises no change notification for it.
        /// </summary>
        public string ThumbnailLocation => RevitApp.Credentials.ThumbnailLocation;

        /// <summary>
        /// Defaults to false, unlike the other three include flags, so families are left out unless
        /// turned on.
        /// </summary>
        private bool _includeFamilies;

        public string ImageDirectory
        {
            get => _imageDirectory;
            set => Set(ref _imageDirectory, value);
        }

        public int ProgressValue
        {
            get => _progressValue;
            set => Set(ref _progressValue, value);
        }

        public int MaxProgressValue
        {
            get => _maxProgressValue;
            set => Set(ref _maxProgressValue, value);
        }

        public bool IsProcessing
        {
            get => _isProcessing;
            set => Set(ref _isProcessing, value);
        }

        public bool IsExcludingBuiltInElements
        {
            get => _isExcludingBuiltInElements;
            set => Set(ref _isExcludingBuiltInElements, value);
        }

        public bool IsOnlyNewElements
        {
            get => _isOnlyNewElements;
            set => Set(ref _isOnlyNewElements, value);
        }

        public string ItemName
        {
            get => _itemName;
            set => Set(ref _itemName, value);
        }

        public string Message
        {
            get => _message;
            set => Set(ref _message, value);
        }

        public string ProjectFilepath
        {
            get => _projectFilepath;
            set => Set(ref _projectFilepath, value);
        }
        public string ProjectFilename
        {
            get => _projectFilename;
            set => Set(ref _projectFilename, value);
        }

        public CurrentOption CurrentOption
        {
            get => _currentOption;
            set => Set(ref _currentOption, value);
        }

        public VisualStyle VisualStyle
        {
            get => _visualStyle;
            set => Set(ref _visualStyle, value);
        }

        public Autodesk.Revit.DB.ImageResolution Resolution
        {
            get => _resolution;
            set => Set(ref _resolution, value);
        }

        public PixelSize PixelSize
        {
            get => _pixelSize;
            set => Set(ref _pixelSize, value);
        }

        public bool IncludeViews
        {
            get => _includeViews;
            set => Set(ref _includeViews, value);
        }

        public bool IncludeDraftingViews
        {
            get => _includeDraftingViews;
            set => Set(ref _includeDraftingViews, value);
        }

        public bool IncludeSheets
        {
            get => _includeSheets;
            set => Set(ref _includeSheets, value);
        }

        public bool IncludeFamilies
        {
            get => _includeFamilies;
            set => Set(ref _includeFamilies, value);
        }

        public bool CanStartProcess
        {
            get
            {
                // True when at least one include flag is set: with only IncludeSheets true the
                // count is 1, so the result is true, and with all four false it is 0, so the
                // result is false. This class raises no change notification for this property by
                // name.
                var booleans = new List<bool> { IncludeViews, IncludeDraftingViews, IncludeSheets, IncludeFamilies };
                return booleans.Count(c => c == true) > 0;
            }
        }

        #endregion Public Properties
    }
}
