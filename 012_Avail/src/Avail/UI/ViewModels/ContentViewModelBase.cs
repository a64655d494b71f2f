/*
 * Exposes one content item to the UI: its location state, preview links, lazily loaded images, and
 * an error flag with a message. SetError picks a message from the error code and quotes the first
 * location of Content in it. When an error is being cleared, SetError asks for a small thumbnail
 * refresh through UpdateThumbnail, an empty virtual hook that subclasses fill in. OpenLocation
 * starts Explorer on the first location. IsFileAvailable, IsUrl, SetError and OpenLocation all
 * read Content, so Content must be set before any of them runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Extensions;

namespace Avail.UI.ViewModels
{

    public class ContentViewModelBase : ListableViewModelBase
    {
        private IContent _content;
        private bool _hasError;
        private bool _isBusyLoadingContent;

        /// <summary>
        /// Plain field access: unlike the other properties here, assigning Content does not go
        /// through Set.
        /// </summary>
        public virtual IContent Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
            }
        }
        public bool IsBusyLoadingContent
        {
            get { return _isBusyLoadingContent; }
            set { Set(ref _isBusyLoadingContent, value); }
        }
        public string SmallPreviewUrl
        {
            get { return _smallPreviewUrl; }
            set { Set(ref _smallPreviewUrl, value); }
        }
        public string LargePreviewUrl
        {
            get { return _largePreviewUrl; }
            set { Set(ref _largePreviewUrl, value); }
        }
        public LazyProperty<object> FastBitmap { get; set; }
        public LazyProperty<object> LargePreview { get; set; }
        public LazyProperty<object> SmallPreview { get; set; }
        public bool HasError
        {
            get { return _hasError; }
            set { Set(ref _hasError, value); }
        }
        public string ErrorMessage { 
            get { return _errorMessage; }
            set { Set(ref _errorMessage, value); }
        }

        /// <summary>
        /// True only for an item that is not a navigable URL, has a location and is not cloud
        /// hosted. For example, a cloud-hosted item that has a location still gives false.
        /// </summary>
        public bool IsFileAvailable
        {
            get { return !Content.IsNavigableUrl() && Content.HasLocation() && !Content.IsCloudHosted(); }
        }

        public bool IsUrl { get { return Content.IsNavigableUrl(); } }

        private string _errorMessage = string.Empty;
        private string _smallPreviewUrl = string.Empty;
        private string _largePreviewUrl = string.Empty;

        /// <summary>
        /// isNew is true only on a change from error to no error, that is, when HasError was true
        /// and hasError is false. The message is still rewritten on every call, including one that
        /// clears the error.
        /// </summary>
        public virtual void SetError(bool hasError, int errorCode = 0)
        {
            var isNew = (HasError && !hasError);
            HasError = hasError;

            // Any code other than the five listed falls to the default message. Code 1 is the only
            // case that leaves out the first location. When Content has no location, the null from
            // FirstOrDefault concatenates as empty text.
            switch (errorCode)
            {
                case 5:
                    ErrorMessage = "You do not have permission to access\n\n" + Content.Locations.FirstOrDefault()?.Value + "\n\nContact your network administrator to request access.";
                    break;
                case 2:
                    ErrorMessage = "AVAIL cannot find the file specified at \n\n" + Content.Locations.FirstOrDefault()?.Value + "\n\nThe file has either been deleted or moved to another location, or the drive is currently unavailable.";
                    break;
                case 53:
                    ErrorMessage = "AVAIL cannot access the file \n\n" + Content.Locations.FirstOrDefault()?.Value + "\n\nThe network path was not found.";
                    break;
                case 15:
                    ErrorMessage = "AVAIL cannot access the file \n\n" + Content.Locations.FirstOrDefault()?.Value + "\n\nThe drive was not found.";
                    break;
                case 1:
                    ErrorMessage = "Content has no location to open.";
                    break;
                default :
                    ErrorMessage = "AVAIL is having trouble accessing this file.\n\n" + Content.Locations.FirstOrDefault()?.Value;
                    break;
            }
            // This runs after HasError has been updated, so the subclass thumbnail hook already
            // sees the cleared state.
            if (isNew)
            {
                UpdateThumbnail(false, "small");
            }

        }

        public virtual void UpdateThumbnail(bool skipWebProvider = false, string previewType = "small")
        {

        }
        /// <summary>
        /// Returns false without starting anything when Content has no location. It also returns
        /// false, after logging the exception, when building the path or starting Explorer throws.
        /// </summary>
        public bool OpenLocation()
        {
            bool result = false;
            if (!Content.HasLocation())
            {
                return result;
            }

            try
            {
                //Open an Explorer window with the file name, not five different uninstall and install windows ad nauseum.
                var value = Content.Locations.FirstOrDefault()?.Value;

                string arguments;

                // A URL goes to explorer.exe as a single quoted argument. A file path becomes
                // /select,"full path" so that Explorer opens the containing folder with the file
                // selected. FileInfo turns a relative path into a full one first.
                if (value.IsValidUrl())
                {
                    arguments = "\"" + value + "\"";
                }
                else
                {
                    FileInfo fi = new FileInfo(value);

                    arguments = "/select,\"" + fi.FullName + "\"";
                }

                Process.Start("explorer.exe", arguments);
                result = true;
            }
            catch (Exception ex)
            {
             LOG.Error(ex);

            }
            return result;
        }
    }

}
