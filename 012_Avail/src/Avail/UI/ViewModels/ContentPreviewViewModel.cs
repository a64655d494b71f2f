/*
 * Builds the large preview for the selected content. SetContent either keeps the stored item or
 * takes a new one. It then lets SetControl choose the control to show and creates a lazily loaded
 * large thumbnail. If BrowsablePathFactory yields a path, a WebViewWrapper bound to SourceData is
 * shown. Otherwise an Image bound to LargePreview.Value displays the thumbnail. This class creates
 * and disposes the wrapper whenever the preview switches away from it or is rebuilt.
 */
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using Avail.UI.Controls.Web;
using Avail.UI.Views;
using Hydrogen.Net;
using Hydrogen.Net.Core.Models.Path;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Avail.UI.ViewModels
{
    internal class ContentPreviewViewModel : ViewModelBase
    {
        public ContentPreviewViewModel() : base()
        { }

        private Guid _id;
        private object _sourceData;
        private object _previewContentControl;
        private IContent _content;
        private WebViewWrapper _browser;
        private Image _image;

        public Guid Id => _id;

        public object PreviewContentControl
        {
            get { return _previewContentControl; }
            set { Set(ref _previewContentControl, value); }
        }

        public object SourceData
        {
            get { return _sourceData; }
            set { Set(ref _sourceData, value); }
        }

        public SidePanelViewMode ViewMode { get; set; } = SidePanelViewMode.Half;

        public object LargePreview { get; private set; }

        private Visibility _devToolsVisibility = Visibility.Collapsed;
        public Visibility DevToolsVisibility
        {
            get { return _devToolsVisibility; }
            set { Set(ref _devToolsVisibility, value); }
        }

        /// <summary>
        /// Passing null re-renders the stored item. If no item is stored, only the browser reset
        /// and the notification happen.
        /// </summary>
        public void SetContent(IContent content = null)
        {
            _browser?.ResetBrowser();

            if (content != null)
            {
                _content = content;
                _id = content.Id;
            }

            if (_content is not null)
            {
                SetControl();

                // The loader yields the large bitmap on success and null for a failed result.
                LargePreview = new LazyProperty<object>(async (token) =>
                {
                    Result<GetThumbnailResult> thumbnail = await _content.GetLargeThumbnail(token);
                    return thumbnail.Match<object>(
                        success => success.Bitmap,
                        (_) => null);
                });
            }

            NotifyChanges();
        }

        /// <summary>
        /// A shown browser is always torn down. The content, thumbnail and id are dropped only for
        /// the Default or SearchQuery senders. The ContentSelection default keeps the item, so a
        /// later SetContent() can rebuild it.
        /// </summary>
        public void ResetContent(PreviewResetSenderEnum sender = PreviewResetSenderEnum.ContentSelection)
        {
            // This tests the control that is actually shown, not just whether _browser exists.
            if (_previewContentControl is Microsoft.Web.WebView2.Wpf.WebView2)
            {
                _browser.ResetBrowser();
                _browser.Dispose();
                _browser = null;
                _previewContentControl = null;
            }

            if (sender == PreviewResetSenderEnum.Default ||sender == PreviewResetSenderEnum.SearchQuery)
            {
                _content = null;
                LargePreview = null;
                _previewContentControl = null;
                _id = Guid.Empty;
                NotifyChanges();
            }
        }

        /// <summary>
        /// Does nothing when no browser exists. Any exception is logged and not rethrown.
        /// </summary>
        public void LaunchDevTools()
        {
            try
            {
                if (_browser != null)
                {
                    _browser.ShowDevTools();
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private void SetControl()
        {
            var path = new BrowsablePathFactory(_content).BuildStrategy();
            if (path.Path != null)
            {
                // An existing browser is disposed and replaced for every browsable item, so each
                // item gets a freshly initialized wrapper.
                if (_browser != null)
                {
                    _browser.ResetBrowser();
                    _browser.Dispose();
                    _browser = null;
                    _previewContentControl = null;
                }

                if (_browser == null)
                {
                    _browser = new WebViewWrapper(this);
                    _browser.Initialize();
                }

                // The field is set directly and the wrapper then binds to SourceData by property
                // name.
                _sourceData = _content;
                _browser.SetBinding(nameof(SourceData));
                _previewContentControl = _browser.WebView;
            }
            else
            {
                // The browser is disposed only when it is the current control. An Image from an
                // earlier item is simply replaced.
                if (_previewContentControl is Microsoft.Web.WebView2.Wpf.WebView2)
                {
                    _browser.ResetBrowser();
                    _browser.Dispose();
                    _browser = null;
                    _previewContentControl = null;
                }

                // DownOnly shrinks large thumbnails to fit but never enlarges small ones.
                _image = new Image() 
                { 
                    StretchDirection = StretchDirection.DownOnly
                };

                // This path has no explicit source, so it resolves against the Image's
                // DataContext.
                Binding binding = new Binding("LargePreview.Value")
                {
                    NotifyOnTargetUpdated = true
                };
                _ = BindingOperations.SetBinding(_image, Image.SourceProperty, binding);
                _previewContentControl = _image;
            }
        }
    }

    /// <summary>
    /// Carries dragged related-content data together with an optional target category, which
    /// defaults to null.
    /// </summary>
    public class AddRelatedContentRequest
    {
        public AddRelatedContentRequest(Models.AvailRelatedContentDragFormat data, RelatedContentCategoryViewModel category = null)
        {
            this.Data = data;
            this.Category = category;
        }

        public Models.AvailRelatedContentDragFormat Data { get; set; }
        public RelatedContentCategoryViewModel Category { get; set; }
    }
}
