/*
 * Drives a multi-step indexing wizard shown inside the view's content control. StartNavigation
 * starts four loads at once while a wait page is shown: file types, global exclusion filters,
 * channel parameters and dynamic paths. It then opens either the intro page or the first real
 * step. Commands from IndexCommands route user actions to handlers that edit the shared view model
 * (tags, filter groups, file-type selection). Forward and back moves change the step counter and
 * then switch on CurrentIndexStep to choose the page to show. Finishing or skipping copies the
 * collected choices into the view model's IndexJob and hands it to the index content service; both
 * finishing and cancelling then clear the view model and publish a full-view close event.
 */
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using Avail.UI.Commands;
using Avail.UI.Interfaces;
using Avail.UI.Properties;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using Avail.UI.Views.IndexViews;
using Hydrogen.Net.Core.Events;
using static Hydrogen.Net.Core.Events.ChannelEvents;
using static Hydrogen.Net.Core.Events.NavigationEvents;
using Hydrogen.Net.Core.Extensions;
using Hydrogen.Net.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// Implements IStatusProvider by forwarding Status to the view model rather than storing it.
    /// </summary>
    public class IndexPresenter : PresenterBase<IndexContentView, IndexContentViewModel>, IStatusProvider
    {
        #region ICommands

        /// <summary>
        /// Each field keeps the exact RelayCommand instance passed to Register, so
        /// UnregisterCommands can hand the same object back.
        /// </summary>
        private ICommand mAddFilterCommand;
        private ICommand mAddIndexTagCommand;
        private ICommand mAddExistingTagCommand;
        private ICommand mCancelIndexCommand;
        private ICommand mRemoveIndexTagCommand;
        private ICommand mRemoveFilterCommand;
        private ICommand mSkipCommand;
        private ICommand mToggleImportFolderTagsCommand;
        private ICommand mToggleShowFirstStepCommand;
        private ICommand mAddFilterGroupCommand;
        private ICommand mRemoveFilterGroupCommand;
        private ICommand mActivateExclusionsPanelCommand;
        private ICommand mActivateInclusionsPanelCommand;
        private ICommand mGoBackToPreviousStepCommand;
        private ICommand mNavigateToNextStepCommand;
        #endregion
        public Status Status
        {
            get { return ViewModel.Status; }
            set
            {
                ViewModel.Status = value;
            }
        }

        /// <summary>
        /// Services are public settable properties, so they can be replaced after construction;
        /// every handler reads them at call time.
        /// </summary>
        public IIndexContentService IndexContentService { get; set; }
        public IParameterService ParameterService { get; set; }
        public IAccountService AccountService { get; set; }
        public IDynamicPathService DynamicPathService { get; set; }
        /// <summary>
        /// The services are assigned before OnInitialize runs, so they are already set when
        /// initialization and the chained OnLoad execute.
        /// </summary>
        public IndexPresenter(IErrorCodeMapService errorCodeMapService, IIndexContentService indexContentService, IParameterService parameterService, IAccountService accountService, IDynamicPathService dynamicPathService) : base(errorCodeMapService)
        {
            this.IndexContentService = indexContentService;
            this.ParameterService = parameterService;
            this.AccountService = accountService;
            this.DynamicPathService = dynamicPathService;
            OnInitialize();
        }
        /// <summary>
        /// OnLoad is called directly from here, so loading happens as part of construction.
        /// </summary>
        public override void OnInitialize()
        {
            base.OnInitialize();
            OnLoad();
        }
        public override void OnLoad()
        {
            base.OnLoad();
        }
        public override void OnUnload()
        {
            base.OnUnload();
        }
        /// <summary>
        /// Each command is stored in its field within the same expression that registers it. Skip
        /// shares CanNavigateToNextStep with Next, so Skip is only enabled when Next is.
        /// </summary>
        public override void RegisterCommands()
        {
            IndexCommands.AddIndexTagCommand.Register(mAddIndexTagCommand = new RelayCommand<string>(OnAddTag));
            IndexCommands.AddExistingTagCommad.Register(mAddExistingTagCommand = new RelayCommand<ParameterViewModel>(OnAddExistingTag));
            IndexCommands.CancelIndexCommand.Register(mCancelIndexCommand = new RelayCommand(OnCancel));
            IndexCommands.GoBackToPreviousStepCommand.Register(mGoBackToPreviousStepCommand = new RelayCommand(OnGoBackToPreviousStep, CanGoBackToPreviousStep));
            IndexCommands.NavigateToNextStepCommand.Register(mNavigateToNextStepCommand = new RelayCommand(OnNavigateToNextStep, CanNavigateToNextStep));
            IndexCommands.RemoveIndexTagCommand.Register(mRemoveIndexTagCommand = new RelayCommand<ParameterViewModel>(OnRemoveTag));
            IndexCommands.SkipCommand.Register(mSkipCommand = new RelayCommand(SkipToEnd, CanNavigateToNextStep));
            IndexCommands.ToggleShowFirstStepCommand.Register(mToggleShowFirstStepCommand = new RelayCommand(OnToggleShowFirstStep));
            IndexCommands.ToggleImportFolderTagsCommand.Register(mToggleImportFolderTagsCommand = new RelayCommand(OnToggleImportFolderTags));
            IndexCommands.AddFilterCommand.Register(mAddFilterCommand = new RelayCommand<int>(OnAddFilterCommand, CanAddFilter));
            IndexCommands.RemoveFilterCommand.Register(mRemoveFilterCommand = new RelayCommand<ContentFilterViewModel>(OnRemoveFilterCommand, CanRemoveFilter));
            IndexCommands.AddFilterGroupCommand.Register(mAddFilterGroupCommand = new RelayCommand<int>(OnAddFilterGroupCommand, CanAddFilterGroup));
            IndexCommands.RemoveFilterGroupCommand.Register(mRemoveFilterGroupCommand = new RelayCommand<ContentFilterGroupViewModel>(OnRemoveFilterGroupCommand, CanRemoveFilterGroup));
            IndexCommands.ActivateExclusionsPanelCommand.Register(mActivateExclusionsPanelCommand = new RelayCommand(OnActivateExclusionsPanelCommand, CanActivateExclusionsPanel));
            IndexCommands.ActivateInclusionsPanelCommand.Register(mActivateInclusionsPanelCommand = new RelayCommand(OnActivateInclusionsPanelCommand, CanActivateInclusionsPanel));
        }

        /// <summary>
        /// Unregisters the instances stored by RegisterCommands; any command added there needs a
        /// matching line here.
        /// </summary>
        public override void UnregisterCommands()
        {
            IndexCommands.AddIndexTagCommand.Unregister(mAddIndexTagCommand);
            IndexCommands.AddExistingTagCommad.Unregister(mAddExistingTagCommand);
            IndexCommands.CancelIndexCommand.Unregister(mCancelIndexCommand);
            IndexCommands.GoBackToPreviousStepCommand.Unregister(mGoBackToPreviousStepCommand);
            IndexCommands.NavigateToNextStepCommand.Unregister(mNavigateToNextStepCommand);
            IndexCommands.RemoveIndexTagCommand.Unregister(mRemoveIndexTagCommand);
            IndexCommands.SkipCommand.Unregister(mSkipCommand);
            IndexCommands.ToggleShowFirstStepCommand.Unregister(mToggleShowFirstStepCommand);
            IndexCommands.ToggleImportFolderTagsCommand.Unregister(mToggleImportFolderTagsCommand);
            IndexCommands.AddFilterCommand.Unregister(mAddFilterCommand);
            IndexCommands.RemoveFilterCommand.Unregister(mRemoveFilterCommand);
            IndexCommands.AddFilterGroupCommand.Unregister(mAddFilterGroupCommand);
            IndexCommands.RemoveFilterGroupCommand.Unregister(mRemoveFilterGroupCommand);
            IndexCommands.ActivateExclusionsPanelCommand.Unregister(mActivateExclusionsPanelCommand);
            IndexCommands.ActivateInclusionsPanelCommand.Unregister(mActivateInclusionsPanelCommand);
        }

        #region Event Handling
        /// <summary>
        /// Channel selection changes flow into the view model so later parameter loads use the
        /// current channel.
        /// </summary>
        protected override void RegisterEvents()
        {
            EventAggregator.GetEvent<SelectionChange>().Subscribe(OnChannelSelectionChange);
        }
        protected override void UnregisterEvents()
        {
            EventAggregator.GetEvent<SelectionChange>().Unsubscribe(OnChannelSelectionChange);
        }
        #endregion

        #region Command Callbacks


        /// <summary>
        /// These can-execute predicates return true, so their commands are enabled whenever they
        /// are bound.
        /// </summary>
        private bool CanAddFilter(int a)
        {
            return true;
        }

        private bool CanRemoveFilter(ContentFilterViewModel a)
        {
            return true;
        }
        private bool CanAddFilterGroup(int a)
        {
            return true;
        }
        private bool CanRemoveFilterGroup(ContentFilterGroupViewModel a)
        {
            return true;
        }
        private bool CanActivateExclusionsPanel()
        {
            return true;
        }

        private bool CanActivateInclusionsPanel()
        {
            return true;
        }
        /// <summary>
        /// Stores the channel that BuildParametersList passes to the parameter service.
        /// </summary>
        private void OnChannelSelectionChange(IChannel channel)
        {
            ViewModel.SetChannel(channel);
        }
        /// <summary>
        /// Groups tag values by key into the job's GlobalTags, creating a list the first time a key
        /// appears and appending after that. For example, tags Keyword=a and Keyword=b produce
        /// GlobalTags["Keyword"] = [a, b]. Duplicate values are kept.
        /// </summary>
        private void AddTagsToIndexJob()
        {
            foreach (var tag in ViewModel.IndexTags)
            {
                if (!ViewModel.IndexJob.GlobalTags.ContainsKey(tag.Key))
                {
                    var newTagValueList = new List<string>();
                    ViewModel.IndexJob.GlobalTags.Add(tag.Key, newTagValueList);
                }
                ViewModel.IndexJob.GlobalTags[tag.Key].Add(tag.Value);
            }
        }
        /// <summary>
        /// Adds the plan-wide exclusion group first, and only when it is non-empty. The user's
        /// exclusion and inclusion groups follow in view-model order, each cast to
        /// ContentFilterGroup.
        /// </summary>
        private void AddFiltersToIndexJob()
        {
            if (!ViewModel.GlobalFiltersGroup.IsEmpty)
                ViewModel.IndexJob.ExclusionFilterGroups.Add(ViewModel.GlobalFiltersGroup);
            foreach (var filter in ViewModel.ExclusionFilterGroups)
            {
                ViewModel.IndexJob.ExclusionFilterGroups.Add((ContentFilterGroup)filter);
            }
            foreach (var filter in ViewModel.InclusionFilterGroups)
            {
                ViewModel.IndexJob.InclusionFilterGroups.Add((ContentFilterGroup)filter);
            }
        }
        /// <summary>
        /// File types the user left unselected become extension exclusions. For example, pdf
        /// selected and tmp unselected adds only "tmp".
        /// </summary>
        private void AddExtensionExclusionsToIndexJob()
        {
            foreach (var fileType in ViewModel.FileTypes)
            {
                if (!fileType.IsFileTypeSelected)
                {
                    ViewModel.IndexJob.ExtensionExclusions.Add(fileType.FileTypeName);
                }
            }
        }
        /// <summary>
        /// The three Add steps must run before ProcessIndexJob so the job carries tags, filters and
        /// exclusions. ResetIndexing comes after the hand-off because it clears the view model the
        /// job was built from. The job's folder-tag flag is copied from the view model here.
        /// </summary>
        private void SendIndexJob()
        {
            AddTagsToIndexJob();
            AddFiltersToIndexJob();
            AddExtensionExclusionsToIndexJob();
            this.ViewModel.IndexJob.CanImportFolderTags = this.ViewModel.CanImportFolderTags;
            IndexContentService.ProcessIndexJob(ViewModel.IndexJob);
            ResetIndexing();
            EventAggregator.GetEvent<FullViewCloseEvent>().Publish();
        }
        #endregion

        /// <summary>
        /// Each load task is created before anything is awaited, so all four run concurrently while
        /// the wait page is displayed. Exceptions are logged and not rethrown. The finally block
        /// clears IsBusy even when a load throws.
        /// </summary>
        public async Task StartNavigation()
        {
            try
            {
                ViewModel.IsBusy = true;
                var loadFileTypesTask = InitializeFileTypes(ViewModel.IndexJob.SourceToScan.ToList());
                var loadFiltersTask = GetGlobalFilters();
                // These three parameter keys are left out of the existing-tag list offered to the
                // user.
                var loadParametersTask = BuildParametersList("File Extension", "Location", "Flag");
                var loadDynamicPaths = GetDynamicPaths();
                Navigate(new IndexWait());
                await Task.WhenAll(loadFileTypesTask, loadFiltersTask, loadParametersTask, loadDynamicPaths);
                ViewModel.IsBusy = false;
                // The persisted setting decides whether the intro page is shown or the wizard
                // advances straight to step 1.
                if (Settings.Default.ShowIndexingFirstStep)
                    Navigate(new IndexFirstStep(ViewModel));
                else
                    NavigateToNextStep();
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
            finally
            {
                ViewModel.IsBusy = false;
            }
        }

        /// <summary>
        /// When the first source is a web URL, the whole drop is treated as one selected "url" type
        /// with count 1. Otherwise the per-extension counts come from GetFileTypes. Either way,
        /// found and total counts are refreshed once all types are added.
        /// </summary>
        private async Task InitializeFileTypes(List<string> fileDropList)
        {
            IList<FileTypeViewModel> fileTypes = new List<FileTypeViewModel>();
            if (fileDropList[0].IsWebUrl())
            {
                fileTypes.Add(new FileTypeViewModel()
                {
                    IsFileTypeSelected = true,
                    FileTypeName = "url",
                    Count = 1
                });
            }
            else
            {
                fileTypes = await GetFileTypes(fileDropList);
            }
            foreach (var fileType in fileTypes)
            {
                ViewModel.AddFileType(fileType);
            }
            ViewModel.UpdateFoundContentCount();
            ViewModel.UpdateTotalItemsCount();
        }

        /// <summary>
        /// The command parameter is an int cast to FilterAssociation. The new filter goes into
        /// whichever group is currently selected.
        /// </summary>
        private void OnAddFilterCommand(int association)
        {
            ViewModel.SelectedFilterGroup.AddFilter((FilterAssociation)association);
        }

        /// <summary>
        /// When removing a filter leaves its group with zero filters, the group itself is removed,
        /// so the panel never holds an empty selected group.
        /// </summary>
        private void OnRemoveFilterCommand(ContentFilterViewModel filter)
        {
            ViewModel.SelectedFilterGroup.RemoveFilter(filter);
            if (ViewModel.SelectedFilterGroup.Filters.Count == 0)
            {
                ViewModel.RemoveFilterGroup(ViewModel.SelectedFilterGroup);
            }
        }

        /// <summary>
        /// The int parameter is cast to FilterAssociation and passed on to the view model to create
        /// the group.
        /// </summary>
        public void OnAddFilterGroupCommand(int association)
        {
            ViewModel.AddFilterGroup((FilterAssociation)association);
        }

        public void OnRemoveFilterGroupCommand(ContentFilterGroupViewModel groupToRemove)
        {
            ViewModel.RemoveFilterGroup(groupToRemove);
        }

        /// <summary>
        /// Switches which filter-group panel (exclude or include) the view model treats as active.
        /// </summary>
        public void OnActivateExclusionsPanelCommand()
        {
            ViewModel.ActiveFilterGroupsPanel = FilterType.Exclude;
        }

        public void OnActivateInclusionsPanelCommand()
        {
            ViewModel.ActiveFilterGroupsPanel = FilterType.Include;
        }

        /// <summary>
        /// Stores the service result directly on the job, so it travels with it to ProcessIndexJob.
        /// </summary>
        private async Task GetDynamicPaths()
        {
            ViewModel.IndexJob.DynamicPaths = await DynamicPathService.GetDynamicPathsAsync();
        }

        /// <summary>
        /// Clears ExistingTags before refilling, so repeated loads replace the list rather than
        /// growing it. Each parameter for the current channel is kept unless its key is in
        /// exclusions.
        /// </summary>
        private async Task BuildParametersList(params string[] exclusions)
        {
            var parameters = await ParameterService.GetParametersAsync(ViewModel.Channel);
            ViewModel.ExistingTags.Clear();
            foreach (IChannelParameter channelParameter in parameters)
            {
                if (ShouldInclude(channelParameter, exclusions))
                {
                    ViewModel.ExistingTags.Add(ParameterViewModel.CreateParameterViewModel(channelParameter));
                }
            }
        }

        /// <summary>
        /// Errors are logged and swallowed, so this task completes normally and does not fault the
        /// WhenAll in StartNavigation.
        /// </summary>
        private async Task GetGlobalFilters()
        {
            try {
                var filters = await AccountService.GetPlanGlobalExclusionsAsync();
                ViewModel.AddGlobalExclusionFilters(filters);
            }
            catch (Exception e)
            {
                LOG.Error($"Error in GetGlobalFilters in IndexPresenter: {e}");
            }
        }

        /// <summary>
        /// An empty exclusion array includes every parameter; otherwise the key must not exactly
        /// match an entry. For example, key "Location" is dropped when called from StartNavigation.
        /// </summary>
        private bool ShouldInclude(IChannelParameter param, string[] exclusions)
        {
            if (exclusions.Count() <= 0)
                return true;

            return !exclusions.Contains(param.Key);
        }
        /// <summary>
        /// Sends the job from whatever step is current, using the data collected so far.
        /// </summary>
        private void SkipToEnd()
        {
            SendIndexJob();
        }
        /// <summary>
        /// Blank or whitespace-only input is ignored. The trimmed text becomes a "Keyword"
        /// parameter. Clearing AddTagText afterwards also matters for step 3, where Next requires
        /// that text to be empty.
        /// </summary>
        private void OnAddTag(string tag)
        {
            if (!string.IsNullOrWhiteSpace(tag))
            {
                var parameter = new ParameterViewModel()
                {
                    Key = "Keyword",
                    Value = tag.Trim()
                };
                parameter.SetParameterValue(tag.Trim());
                ViewModel.AddIndexTag(parameter);
                ViewModel.AddTagText = string.Empty;
            }
        }
        /// <summary>
        /// A null selection is ignored. Otherwise the tag is added and the input text is cleared,
        /// as in OnAddTag.
        /// </summary>
        private void OnAddExistingTag(ParameterViewModel tag)
        {
            if (tag != null)
            {
                ViewModel.AddIndexTag(tag);
                ViewModel.AddTagText = string.Empty;
            }
        }
        private void OnRemoveTag(ParameterViewModel tag)
        {
            ViewModel.RemoveIndexTag(tag);
        }
        /// <summary>
        /// Cancelling resets and closes the wizard without sending the job.
        /// </summary>
        private void OnCancel()
        {
            ResetIndexing();
            EventAggregator.GetEvent<FullViewCloseEvent>().Publish();
        }

        /// <summary>
        /// Navigate(null) removes the current page from the content control.
        /// </summary>
        private void ResetIndexing()
        {
            ViewModel.Clear();
            Navigate(null);
        }
        #region WizardNavigation

        private void OnNavigateToNextStep()
        {
            NavigateToNextStep();
        }
        /// <summary>
        /// Progress is increased first, and the switch uses the new step. For example, Next from
        /// step 3 raises it to 4, which sends the job. Step 2 refreshes the file types to index
        /// before showing filters, and step 3 relabels the button to Done.
        /// </summary>
        private void NavigateToNextStep()
        {
            ViewModel.IncreaseProgress();
            switch (ViewModel.CurrentIndexStep)
            {
                case 1:
                    if (ViewModel.FileTypes.Count == 0)
                    {
                        ViewModel.CanContinue = false;
                        Navigate(new IndexWait());
                    }
                    ViewModel.CanContinue = true;
                    Navigate(new IndexSelectContentStep(ViewModel));
                    break;
                case 2:
                    ViewModel.UpdateFileTypesToIndex();
                    Navigate(new IndexFiltersStep(ViewModel));
                    break;
                case 3:
                    ViewModel.ButtonText = Resources.Label_Done;
                    Navigate(new IndexAddTagsStep(ViewModel));
                    break;
                case 4:
                    SendIndexJob();
                    break;
            }
        }

        /// <summary>
        /// Gates Next (and Skip) per step. Step 1 needs at least one file type, step 2 needs valid
        /// filter groups, and step 3 needs no unsubmitted tag text. Any other step is allowed only
        /// below 4, so step 0 returns true.
        /// </summary>
        private bool CanNavigateToNextStep()
        {
            if (ViewModel.CurrentIndexStep == 1)
            {
                return System.Linq.Enumerable.Any(ViewModel.FileTypes);
            }
            if (ViewModel.CurrentIndexStep == 2)
            {
                return ViewModel.ValidateFilterGroups();
            }
            if (ViewModel.CurrentIndexStep == 3)
            {
                return string.IsNullOrEmpty(ViewModel.AddTagText);
            }
            return ViewModel.CurrentIndexStep < 4;
        }

        private void OnGoBackToPreviousStep()
        {
            GoBackToPreviousStep();
        }

        /// <summary>
        /// Progress is decreased first, then the page for the new step is shown. Steps 0–2 restore
        /// the Next label that step 3 replaced with Done; step 3 leaves the button text as it is.
        /// </summary>
        private void GoBackToPreviousStep()
        {
            ViewModel.DecreaseProgress();
            switch (ViewModel.CurrentIndexStep)
            {
                case 0:
                    ViewModel.ButtonText = Resources.Label_next;
                    Navigate(new IndexFirstStep(ViewModel));
                    break;
                case 1:
                    ViewModel.ButtonText = Resources.Label_next;
                    Navigate(new IndexSelectContentStep(ViewModel));
                    break;
                case 2:
                    ViewModel.ButtonText = Resources.Label_next;
                    Navigate(new IndexFiltersStep(ViewModel));
                    break;
                case 3:
                    Navigate(new IndexAddTagsStep(ViewModel));
                    break;

            }
        }

        /// <summary>
        /// Back is enabled only above step 1, so the command cannot return from step 1 to the intro
        /// page.
        /// </summary>
        private bool CanGoBackToPreviousStep()
        {
            return (ViewModel.CurrentIndexStep > 1 );
        }

        /// <summary>
        /// Replaces the content of the view's indexContentControl; a null page leaves it empty.
        /// </summary>
        public void Navigate(UserControl nextPage)
        {
            this.View.indexContentControl.Content = nextPage;
        }

        #endregion
        /// <summary>
        /// Flips the persisted intro-page setting and saves it at once. StartNavigation reads it
        /// the next time the wizard starts.
        /// </summary>
        private void OnToggleShowFirstStep()
        {
            var prevSetting = Settings.Default.ShowIndexingFirstStep;
            Settings.Default.ShowIndexingFirstStep = !prevSetting;
            Settings.Default.Save();
        }
        /// <summary>
        /// Sets the job's flag to the inverse of the view model's CanImportFolderTags. SendIndexJob
        /// later assigns the job's flag from the view model's value.
        /// </summary>
        private void OnToggleImportFolderTags()
        {
            ViewModel.IndexJob.CanImportFolderTags = !ViewModel.CanImportFolderTags;
        }
        /// <summary>
        /// The service lookup and list building run inside a task from Task.Factory.StartNew. Each
        /// extension key becomes a type with its count, preselected unless
        /// ViewModel.ExtensionExclusions contains it.
        /// </summary>
        private Task<IList<FileTypeViewModel>> GetFileTypes(List<string> files)
        {
            var fileTypeTask = Task.Factory.StartNew<IList<FileTypeViewModel>>(() =>
            {
                var fileTypes = new List<FileTypeViewModel>();
                var fileTypeMap = IndexContentService.GetFileTypes(files);
                foreach (var fileType in fileTypeMap)
                {
                    fileTypes.Add(new FileTypeViewModel()
                    {
                        FileTypeName = fileType.Key,
                        Count = fileType.Value,
                        IsFileTypeSelected = !ViewModel.ExtensionExclusions.Contains(fileType.Key)
                    });
                }
                return fileTypes;
            });
            return fileTypeTask;
        }
    }
}
