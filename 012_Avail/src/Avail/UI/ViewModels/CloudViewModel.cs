/*
 * Drives the publish and pull wizard: each step number maps to a CloudStep bundling the command
 * for the next button, the view to show and the button's label. SetCurrentStep copies a step's
 * parts into NextCommand, ControlView and ButtonText for binding, while SetLocalChannel,
 * SetPublishedChannel, PopulateChanges and SetContentItems load the channels, the change list and
 * the content to act on. Progress through the pipeline is tracked in NumberChanges against
 * TotalChanges, and Clear resets publish info, the step counter and the change list before the
 * wizard is reused.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Avail.UI.Properties;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using Avail.UI.Views;
using Avail.UI.Views.PublishViews;
using Avail.UI.Commands;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// Plain value type grouping what one wizard step needs; copying it copies the references, so
    /// the command and view objects are shared.
    /// </summary>
    internal struct CloudStep
    {
        #region Constructors

        public CloudStep(ICommand command, UserControl control, string text)
        {
            Command = command;
            Control = control;
            ButtonText = text;
        }

        #endregion

        #region Fields, Properties

        /// <summary>
        /// Public mutable fields rather than properties; _steps stores copies, so changing a field
        /// on a retrieved copy does not alter the table.
        /// </summary>
        public ICommand Command;
        public UserControl Control;
        public string ButtonText;

        #endregion
    }

    public class CloudViewModel : ViewModelBase
    {
        #region Fields, Properties

        /// <summary>
        /// Dictionary containing the steps that will be shown when publishing or pulling an Avail Channel.
        /// </summary>
        private static readonly Dictionary<int, CloudStep> _steps = new Dictionary<int, CloudStep>
        {
            { (int)PublishSteps.Details, new CloudStep(PublishCommands.PublishChannelCommand, new PublishChannelDetailsView(), Resources.Label_publish)},
            { (int)PublishSteps.Changes, new CloudStep(PublishCommands.PublishChannelCommand, new PublishChangesView(), Resources.Label_Publish_Changes)},
            { (int)PublishSteps.Publish, new CloudStep(PublishCommands.PublishChannelCommand, new PublishCloudView(), Resources.Label_publish)},
            { (int)PublishSteps.Wait, new CloudStep(PublishCommands.CancelPublishCommand, new PublishWait(), Resources.Label_ok) },
            { (int)PublishSteps.Errors, new CloudStep(PublishCommands.CancelPublishCommand, new PublishErrors(), Resources.Label_ok) },
            { (int)PublishSteps.VirtualizeThumbnails, new CloudStep(PublishCommands.VirtualizeThumbnailsCommand, new VirtualizeThumbnailsView((int)PublishSteps.VirtualizeThumbnails), Resources.Label_upload_thumbnails) },
            { (int)PublishSteps.VirtualizeSelectedThumbnails, new CloudStep(PublishCommands.VirtualizeSelectedThumbnailsCommand, new VirtualizeThumbnailsView((int)PublishSteps.VirtualizeSelectedThumbnails), Resources.Label_upload_thumbnails)},
            { (int)PublishSteps.DeleteVirtualized, new CloudStep(PublishCommands.DeleteVirtualizedThumbnailsCommand, new VirtualizeThumbnailsView((int)PublishSteps.DeleteVirtualized), Resources.Label_delete_virtualized_thumbnails) },
            { (int)PublishSteps.DeleteSelectedVirtualized, new CloudStep(PublishCommands.DeleteSelectedVirtualizedThumbnailsCommand, new VirtualizeThumbnailsView((int)PublishSteps.DeleteSelectedVirtualized), Resources.Label_delete_virtualized_thumbnails)}
        };

        /// <summary>
        /// Clear puts CurrentStep back to this value; it is not passed to SetCurrentStep there, so
        /// the step's command, view and label stay as they were.
        /// </summary>
        private const int DEFAULT_STEP_VALUE = 0;
        /// <summary>
        /// Set only through the CurrentStep property or by Clear; SetCurrentStep does not touch it.
        /// </summary>
        private int _currentStep;
        private int _numberChanges;
        private int _totalChanges;
        private bool _canContinue;
        private string _buttonText = string.Empty;
        /// <summary>
        /// Starts at the path KnownFolders returns for the user's Downloads folder.
        /// </summary>
        private string _downloadLocation = KnownFolders.GetPath(KnownFolder.Downloads);
        private bool _isDownloadComplete = false;
        /// <summary>
        /// Created up front so SetLocalChannel can write into PublishInfo without creating it
        /// first.
        /// </summary>
        private CloudChannelInfoViewModel _publishInfo = new CloudChannelInfoViewModel();
        private bool _error;
        private string _alertMsg;
        private IChannel _localChannel;
        private IChannel _publishedChannel;
        private ChannelTypeEnum _typeToPublish;
        private List<IContent> _contentItems = new List<IContent>();
        private ICommand _nextCommand;
        private UserControl _controlView;
        private ChannelViewModel _sourceChannel;

        /// <summary>
        /// Gets or sets the text shown on the next button.
        /// </summary>
        public string ButtonText
        {
            get => _buttonText;
            set => Set(ref _buttonText, value);
        }

        /// <summary>
        /// <see cref="ICommand"/> executed by the next button.
        /// </summary>
        public ICommand NextCommand
        {
            get => _nextCommand;
            set => Set(ref _nextCommand, value);
        }

        /// <summary>
        /// <see cref="UserControl"/> shown in the Cloud/Publish Wizard.
        /// </summary>
        public UserControl ControlView
        {
            get => _controlView;
            set => Set(ref _controlView, value);
        }

        /// <summary>
        /// Gets or sets whether the publish wizard can continue. If it cannot continue it should inform the user of why that is not possible.
        /// </summary>
        public bool CanContinue
        {
            get => _canContinue;
            set => Set(ref _canContinue, value);
        }

        /// <summary>
        /// Gets or sets the current wizard step.
        /// </summary>
        public int CurrentStep
        {
            get => _currentStep;
            set => Set(ref _currentStep, value);
        }

        /// <summary>
        /// Gets or sets the number of completed changes (that is, changes that have made it through the publish pipeline).
        /// </summary>
        public int NumberChanges
        {
            get => _numberChanges;
            set => Set(ref _numberChanges, value);
        }

        /// <summary>
        /// Gets or sets the total number of changes which will need to be processed by the publish pipeline.
        /// </summary>
        public int TotalChanges
        {
            get => _totalChanges;
            set => Set(ref _totalChanges, value);
        }

        /// <summary>
        /// Gets or sets the number of changes the <see cref="CloudViewModel"/> contains.
        /// </summary>
        public int ChangesCount { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="CloudChannelInfoViewModel"/> used to publish a Channel instance.
        /// </summary>
        public CloudChannelInfoViewModel PublishInfo
        {
            get => _publishInfo;
            set => Set(ref _publishInfo, value);
        }

        /// <summary>
        /// Gets or sets the Download location.
        /// </summary>
        public string DownloadLocation
        {
            get => _downloadLocation;
            set => Set(ref _downloadLocation, value);
        }

        public bool IsDownloadComplete
        {
            get => _isDownloadComplete;
            set => Set(ref _isDownloadComplete, value);
        }
        /// <summary>
        /// Gets or sets the list of changes.
        /// </summary>
        public ObservableCollection<ChannelChangesViewModel> Changes { get; } = new ObservableCollection<ChannelChangesViewModel>();

        public string AlertMsg
        {
            get => _alertMsg;
            set => Set(ref _alertMsg, value);
        }

        public List<IContent> ContentItems
        {
            get => _contentItems;
            set => Set(ref _contentItems, value);
        }

        public ChannelTypeEnum TypeToPublish
        {
            get => _typeToPublish;
            set => Set(ref _typeToPublish, value);
        }

        /// <summary>
        /// LocalChannel and PublishedChannel have private setters and are assigned only through
        /// SetLocalChannel and SetPublishedChannel, which also call NotifyChanges; being virtual,
        /// subclasses may override the getters.
        /// </summary>
        public virtual IChannel LocalChannel
        {
            get => _localChannel;
            private set => _localChannel = value;
        }

        public virtual IChannel PublishedChannel
        {
            get => _publishedChannel;
            private set => _publishedChannel = value;
        }

        public ChannelViewModel SourceChannel
        {
            get => _sourceChannel;
            private set => Set(ref _sourceChannel, value);
        }

        public bool Error {
            get => _error;
            set => Set(ref _error, value);
        }

        #endregion

        #region Constructors

        public CloudViewModel()
        {
        }

        #endregion

        #region Methods

        public void SetPublishedChannel(IChannel channel)
        {
            _publishedChannel = channel;
            NotifyChanges();
        }

        /// <summary>
        /// Looks the step up in the static _steps table, so an unknown number throws
        /// KeyNotFoundException. Because the table is static, its view instances are built once and
        /// shared by every CloudViewModel. The backing fields are written directly and
        /// NotifyChanges is called once afterwards; CurrentStep itself is not changed here.
        /// </summary>
        public void SetCurrentStep(int step)
        {
            CloudStep cloudStep = _steps[step];

            _nextCommand = cloudStep.Command;
            _controlView = cloudStep.Control;
            _buttonText = cloudStep.ButtonText;

            NotifyChanges();
        }

        /// <summary>
        /// Requires a non-null channel, whose Name and Description are copied into PublishInfo. A
        /// new ChannelViewModel wraps the channel on every call, and PublishInfo.Status is forced
        /// to Unpublished, overriding the Published default a fresh CloudChannelInfoViewModel
        /// carries.
        /// </summary>
        public void SetLocalChannel(IChannel channel)
        {
            _localChannel = channel;
            _sourceChannel = new ChannelViewModel(_localChannel);
            PublishInfo.ChannelName = channel.Name;
            PublishInfo.ChannelDescription = channel.Description;
            PublishInfo.Status = PublishStatus.Unpublished;
            NotifyChanges();
        }

        /// <summary>
        /// With reset false the new items are appended, and ChangesCount counts the whole
        /// collection: 3 existing items plus 2 new ones gives 5. With reset true it equals
        /// changes.Count. A null changes list throws when enumerated.
        /// </summary>
        public void PopulateChanges(List<ChangeItem> changes, bool reset)
        {
            if (reset)
            {
                Changes.Clear();
            }
            foreach (ChangeItem item in changes)
            {
                Changes.Add(new ChannelChangesViewModel(item));
            }
            ChangesCount = Changes.Count();
            NotifyChanges();
        }

        /// <summary>
        /// Replaces PublishInfo with a new instance rather than clearing it, so anything holding
        /// the old one keeps its values. LocalChannel, PublishedChannel, ContentItems, ChangesCount
        /// and the step's command, view and label are left as they were.
        /// </summary>
        public void Clear()
        {
            PublishInfo = new CloudChannelInfoViewModel();
            CurrentStep = DEFAULT_STEP_VALUE;
            Changes.Clear();
            TotalChanges = 0;
            NumberChanges = 0;
            PublishInfo.PreviewImageUrl = null;
        }

        /// <summary>
        /// Refills the existing list instead of assigning a new one, so code holding the
        /// ContentItems reference sees the new items; the ContentItems setter is not used.
        /// </summary>
        public void SetContentItems(List<IContent> content)
        {
            _contentItems.Clear();
            foreach (IContent item in content)
            {
                _contentItems.Add(item);
            }
            NotifyChanges();
        }
        #endregion
    }
}
