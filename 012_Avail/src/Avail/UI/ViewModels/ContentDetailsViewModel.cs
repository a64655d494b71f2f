/*
 * Holds the details shown for one selected content item. SetContent copies the id and titles from
 * the IContent and works out whether it is editable. It also replaces the lazily loaded small
 * thumbnail and rebuilds the Metadata, Parameters and Channels lists before calling NotifyChanges.
 * Reset drops the item and clears Parameters and Channels.
 */
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Avail.UI.Views;

namespace Avail.UI.ViewModels
{
    public class ContentDetailsViewModel : ViewModelBase
    {
        public ContentDetailsViewModel() : base()
        { }

        private Guid _id;
        private object _sourceData;

        public Guid Id => _id;

        private IContent _content;
        public IContent Content => _content;

        public ObservableCollection<KeyValueViewModel> Parameters { get; set; } = new ObservableCollection<KeyValueViewModel>();
        public ObservableCollection<KeyValueViewModel> Channels { get; set; } = new ObservableCollection<KeyValueViewModel>();
        public ObservableCollection<KeyValueViewModel> Metadata { get; set; } = new ObservableCollection<KeyValueViewModel>();

        public SidePanelViewMode ViewMode { get; set; } = SidePanelViewMode.Panel;

        private string _title;
        public string Title
        {
            get { return _title; }
            set { Set(ref _title, value); }
        }

        private string _displayTitle;
        public string DisplayTitle
        {
            get { return _displayTitle; }
            set { Set(ref _displayTitle, value); }
        }

        public object SourceData
        {
            get { return _sourceData; }
            set { Set(ref _sourceData, value); }
        }

        public bool IsEditable { get; private set; }

        public LazyProperty<object> SmallPreview { get; private set; }

        public string ThumbnailImagePath { get; set; }

        public void SetContent(IContent content)
        {
            _content = content;
            _id = content.Id;
            _title = content.Title;
            _displayTitle = content.DisplayTitle;
            // Only Visibility.Visible counts as editable, so both Hidden and Collapsed give false.
            IsEditable = _content.EditVisibility() == Visibility.Visible;
            ThumbnailImagePath = null;
            // The previous item's thumbnail loader is asked to cancel before it is replaced, so a
            // late result for the old item is not kept.
            SmallPreview?.CancelLoading();

            // The loader yields the bitmap on success and null for a failed result, so a missing
            // thumbnail shows as empty rather than as an error.
            SmallPreview = new LazyProperty<object>(async (token) =>
            {
                Result<GetThumbnailResult> thumbnail = await _content.GetSmallThumbnail(token);
                return thumbnail.Match<object>(
                    success => success.Bitmap,
                    (_) => null);
            });

            // These run after _content is assigned because each helper reads it, and each one
            // clears its own list first.
            SetMetdata();
            SetParameters();
            SetChannels();
            NotifyChanges();
        }

        /// <summary>
        /// Title, SmallPreview and Metadata are left as they were; only the id, display title,
        /// thumbnail path, Parameters and Channels are cleared.
        /// </summary>
        public void Reset()
        {
            _content = null;
            _id = Guid.Empty;
            _displayTitle = string.Empty;
            ThumbnailImagePath = null;

            Parameters.Clear();
            Channels.Clear();
            NotifyChanges();
        }

        private void SetMetdata()
        {
            Metadata.Clear();
            // The first location's value has environment variables expanded, so a value like
            // %TEMP%\clip.mov shows as the full folder path.
            if (_content.RenderLocation())
                Metadata.Add(new KeyValueViewModel("Location", Environment.ExpandEnvironmentVariables(_content.Locations.FirstOrDefault().Value)));

            // Metadata groups are flattened in order, and entries whose IsVisible is false are
            // skipped.
            foreach (var item in _content.Metadata)
                foreach (var entry in item.Collection)
                    if (entry.IsVisible)
                        Metadata.Add(new KeyValueViewModel(entry.Key, entry.Value));
        }

        private void SetParameters()
        {
            Parameters.Clear();
            Dictionary<string, string> results = new Dictionary<string, string>();

            // The sort works on a copy so the content's own list keeps its order, and a null list
            // is treated as empty.
            List<IParameter> parameters = new List<IParameter>(_content.Parameters ?? new List<IParameter>());
            parameters.Sort((x, y) => x.Value.CompareTo(y.Value));
            // Location is skipped here because the metadata list can already show it. Repeated
            // keys are merged in sorted value order, so Format=PDF and Format=DOCX become "DOCX,
            // PDF".
            foreach (IParameter item in parameters)
                if (item.Key != "Location")
                    if (!results.ContainsKey(item.Key))
                        results.Add(item.Key, item.Value);
                    else
                        results[item.Key] = $"{results[item.Key]}, {item.Value}";

            foreach (var item in results)
                Parameters.Add(new KeyValueViewModel(item));
        }

        private void SetChannels()
        {
            Channels.Clear();
            // Each channel row pairs the channel name with its author name.
            foreach (var item in _content.Channels)
                Channels.Add(new KeyValueViewModel(item.Name, item.AuthorName));
        }

    }
}
