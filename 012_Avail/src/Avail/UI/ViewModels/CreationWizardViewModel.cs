/*
 * Drives a four-step wizard that builds one stream definition. Forward and back calls move a step
 * index and a progress value in 25-point increments, then copy the current step's control and
 * button visibilities into bindable properties. The step list and its controls are static, so
 * every instance of this view model shares the same control objects. Directory, tag, filter-group
 * and channel edits go straight into the current StreamDefinition or the Channels collection.
 * Construction and ResetView both run Initialize, which replaces the definition and lands on the
 * first step by calling NavigateToNext from index -1.
 */
using AVAIL.Infrastructure;
using Avail.Stream;
using Avail.UI.Controls;
using Avail.UI.Controls.CreationWizard;
using Avail.UI.Interfaces;
using Hydrogen.Net.Core;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

namespace Avail.UI.ViewModels
{
    internal class CreationWizardViewModel : ViewModelBase, IFiltersStepViewModel
    {
        /// <summary>
        /// Index into mCreationWizardSteps, where -1 means no step is shown yet; Initialize relies
        /// on this so that its NavigateToNext lands on index 0.
        /// </summary>
        private int _currentCreationStep = -1;
        private Visibility _backButtonVisibility;
        private Visibility _nextButtonVisibility;
        private Visibility _doneButtonVisibility;
        private string _analyticsAction;
        /// <summary>
        /// Each step move adds or removes this much progress, so the four steps show 25, 50, 75 and
        /// 100.
        /// </summary>
        private const int PROGRESS_VALUE = 25;
        private const int MAX_PROGRESS = 100;
        private const int MIN_PROGRESS = 0;
        private const int MIN_STEP = 0;
        /// <summary>
        /// With four steps this limit is not reached, because the MAX_PROGRESS guard stops
        /// NavigateToNext at index 3, where progress is already 100.
        /// </summary>
        private const int MAX_STEP = 4;
        #region Data

        private System.Windows.Controls.UserControl _view = null;
        private bool _isBusyLoadingPageOfContent;
        private int _currentProgress;
        private StreamDefinitionViewModel _streamDefinition;
        private string _addTagText = string.Empty;
        private bool _invalidLocalDirectorySelected;
        private bool _invalidDFSDirectorySelected;
        private string _overlappingStreamDefinition = string.Empty;
        private FilterType _activeFilterGroupsPanel = FilterType.Include;
        private bool _invalidDFSNamespaceSelected;
        /// <summary>
        /// Steps are looked up by casting a CreationStepsEnum value to int, so the order of this
        /// list must match those enum values. Because the list is static, the step controls are
        /// created once and shared, which is why Initialize resets the Filters control instead of
        /// building a new one.
        /// </summary>
        private static readonly AsyncObservableCollection<CreationWizardStepViewModel> mCreationWizardSteps =
            new AsyncObservableCollection<CreationWizardStepViewModel>
            {
                new CreationWizardStepViewModel(
                    CreationStepsEnum.CreateStep,
                    "Create",
                    new NameAndDescription(),
                    false,
                    true,
                    false
                ),

                new CreationWizardStepViewModel(
                    CreationStepsEnum.MonitorStep,
                    "Monitor",
                    new Directories(),
                    true,
                    true,
                    false
                ),

                new CreationWizardStepViewModel(
                    CreationStepsEnum.FilterStep,
                    "Filter",
                    new Filters(),
                    true,
                    true,
                    false
                ),
                new CreationWizardStepViewModel(
                    CreationStepsEnum.TagStep,
                    "Tag",
                    new Tags(),
                    true,
                    false,
                    true
                )
            };
        #endregion

        #region Constructor(s)
        public CreationWizardViewModel()
        {
            Initialize();
        }
        #endregion

        /// <summary>
        /// Created only on the first Initialize; ResetView keeps the same collection and its items.
        /// </summary>
        public AsyncObservableCollection<ChannelViewModel> Channels { get; set; } 
        #region Properties
        public Visibility BackButtonVisibility
        {
            get { return _backButtonVisibility; }
            set { Set(ref _backButtonVisibility, value, nameof(BackButtonVisibility)); }
        }

        /// We plus one to the creation step number to display
        /// user friendly creation step values
        public int CurrentCreationStep_UI
        {
            get { return _currentCreationStep + 1; }
        }

        public int CurrentCreationStep
        {
            get { return _currentCreationStep; }
            set
            {
                Set(ref _currentCreationStep, value, nameof(CurrentCreationStep));
                // The display value is derived from the index, so it needs its own change notice;
                // for example, index 2 shows as 3.
                NotifyPropertyChanged("CurrentCreationStep_UI");
            }
        }

        public System.Windows.Controls.UserControl CurrentView
        {
            get { return _view; }
            set { Set(ref _view, value, nameof(CurrentView)); }
        }

        public Visibility NextButtonVisibility
        {
            get { return _nextButtonVisibility; }
            set { Set(ref _nextButtonVisibility, value, nameof(NextButtonVisibility)); }
        }

        public Visibility DoneButtonVisibility
        {
            get { return _doneButtonVisibility; }
            set { Set(ref _doneButtonVisibility, value, nameof(DoneButtonVisibility)); }
        }

        public StreamDefinitionViewModel StreamDefinition
        {
            get { return _streamDefinition; }
            set { Set(ref _streamDefinition, value, nameof(StreamDefinition)); }
        }

        public ContentFilterGroupViewModel SelectedFilterGroup { get; set; }

        public bool IsBusyLoadingPageOfContent
        {
            get => _isBusyLoadingPageOfContent;
            set => Set(ref _isBusyLoadingPageOfContent, value, nameof(IsBusyLoadingPageOfContent));
        }

        public AsyncObservableCollection<CreationWizardStepViewModel> CreationWizardsSteps
        {
            get { return mCreationWizardSteps; }
        }

        public string AddTagText
        {
            get
            {
                return _addTagText;
            }
            set
            {
                Set(ref _addTagText, value, nameof(AddTagText));
            }
        }

        public int CurrentProgress
        {
            get { return _currentProgress; }
            set { Set(ref _currentProgress, value, nameof(CurrentProgress)); }
        }

        /// <summary>
        /// Unlike the other properties, the setter stores the value without raising a change
        /// notice, so bindings do not refresh when it changes.
        /// </summary>
        public string AnalyticsAction
        {
            get { return _analyticsAction; }
            set
            {
                _analyticsAction = value;
            }
        }

        public IEnumerable<StreamDefinition> StreamDefinitions { get; set; }

        public List<ParameterViewModel> ExistingTags { get; set; }

        public bool InvalidLocalDirectorySelected
        {
            get { return _invalidLocalDirectorySelected; }
            set { Set(ref _invalidLocalDirectorySelected, value, nameof(InvalidLocalDirectorySelected)); }
        }

        public bool InvalidDFSDirectorySelected
        {
            get { return _invalidDFSDirectorySelected; }
            set { Set(ref _invalidDFSDirectorySelected, value, nameof(InvalidDFSDirectorySelected)); }
        }



        public string OverlappingStreamDefinition
        {
            get { return _overlappingStreamDefinition; }
            set { Set(ref _overlappingStreamDefinition, value, nameof(OverlappingStreamDefinition)); }
        }

        public FilterType ActiveFilterGroupsPanel
        {
            get { return _activeFilterGroupsPanel; }
            set { Set(ref _activeFilterGroupsPanel, value, nameof(ActiveFilterGroupsPanel)); }
        }

        public bool InvalidDFSNamespaceSelected
        {
            get { return _invalidDFSNamespaceSelected; }
            set { Set(ref _invalidDFSNamespaceSelected, value, nameof(InvalidDFSNamespaceSelected)); }
        }

        /// <summary>
        /// Null when the current definition has no stream server. It reads StreamDefinition without
        /// a null check, so it relies on Initialize or SetStartingStreamDefinition having set one.
        /// </summary>
        public string InvalidUNCMessage => StreamDefinition.StreamServer != null ? $"The selected folder does not live on the Stream server \"{StreamDefinition.StreamServer.Name.ToString()}\". Please select a folder from \"{StreamDefinition.StreamServer.Name.ToString()}\"." : null;

        /// <summary>
        /// Passes through to the current StreamDefinition, so the returned collection changes
        /// whenever StreamDefinition is replaced.
        /// </summary>
        public AsyncObservableCollection<ContentFilterGroupViewModel> InclusionFilterGroups
        { 
            get { return StreamDefinition.InclusionFilterGroups; }
        }
        public AsyncObservableCollection<ContentFilterGroupViewModel> ExclusionFilterGroups
        {
            get { return StreamDefinition.ExclusionFilterGroups; }
        }
        #endregion

        #region Public funcs
        public void NavigateToNext()
        {
            // Only the Create and Monitor steps block on errors. At index -1 neither comparison
            // matches, so short-circuiting keeps mCreationWizardSteps[-1] from being read during
            // Initialize.
            if (
                (_currentCreationStep == (int)CreationStepsEnum.CreateStep || (_currentCreationStep == (int)CreationStepsEnum.MonitorStep)) &&
                mCreationWizardSteps[_currentCreationStep].HasError()
            )
            {
                return;
            }

            // Traced from the start, step and progress go from -1/0 to 0/25, 1/50, 2/75 and 3/100;
            // the next call stops here because progress is 100.
            if (CurrentProgress >= MAX_PROGRESS || CurrentCreationStep >= MAX_STEP)
            {
                return;
            }

            // The index must change before Navigate, which reads the step at the new index.
            ++CurrentCreationStep;
            CurrentProgress += PROGRESS_VALUE;
            Navigate();
        }

        public void NavigateToPrevious()
        {
            // Stops at index 0, so Back cannot return to the -1 state; from index 1 with progress
            // 50 it moves to index 0 with 25.
            if (CurrentProgress <= MIN_PROGRESS || CurrentCreationStep <= MIN_STEP) return;
            --CurrentCreationStep;
            CurrentProgress -= PROGRESS_VALUE;
            Navigate();
        }

        public void AddFilterGroup(FilterAssociation association)
        {
            // Any panel value other than Exclude, including the default Include, adds to the
            // inclusion groups.
            if (ActiveFilterGroupsPanel == FilterType.Exclude)
            {
                StreamDefinition.AddExclusionFilterGroup(association);
            }
            else
            {
                StreamDefinition.AddInclusionFilterGroup(association);
            }
        }

        public void AddDirectory(string directory)
        {
            // Wraps the path in a new view model on every call without looking for one already
            // listed, so adding the same path twice lists it twice.
            var sdvm = new StreamDirectoryViewModel(directory, true);
            StreamDefinition.Directories.Add(sdvm);
        }

        public void RemoveDirectory(StreamDirectoryViewModel pvm)
        {
            StreamDefinition.Directories.Remove(pvm);
        }

        public void AddTag(string value)
        {
            // A null value throws here, since Trim is called on it. Surrounding whitespace is
            // dropped before storing, so "  abc " becomes the keyword "abc".
            var trimmedValue = value.Trim();
            var param = new ParameterViewModel()
            {
                Key = "Keyword",
                Value = trimmedValue
            };
            param.SetParameterValue(trimmedValue);
            StreamDefinition.Parameters.Add(param);
            // Clears the entry text so the next tag starts empty; there is no check for an
            // existing keyword, so adding the same text twice gives two parameters.
            AddTagText = string.Empty;
        }

        public void RemoveTag(ParameterViewModel pvm)
        {
            StreamDefinition.Parameters.Remove(pvm);
        }

        public void AddChannel(ChannelViewModel channel)
        {
            Channels.Add(channel);
        }

        public void ClearChannels()
        {
            Channels.Clear();
            NotifyPropertyChanged(nameof(this.Channels));
        }

        public bool ValidateFilterGroups()
        {
            // True only if every filter in every inclusion and exclusion group passes
            // IsValidInput; with no groups, or only groups without filters, All returns true.
            return InclusionFilterGroups.All(x => x.Filters.All(y => y.IsValidInput())) &&
                   ExclusionFilterGroups.All(x => x.Filters.All(y => y.IsValidInput()));
        }

        public void ResetView()
        {
            // Passing true keeps the Channels collection, while the definition, filter panel,
            // progress and step are reset and the wizard returns to the first step.
            Initialize(true);
        }

        public void SetStartingStreamDefinition(StreamDefinitionViewModel vm)
        {
            this.StreamDefinition = vm;
            // Sets only the panel value; the current step and progress stay where they are.
            ActiveFilterGroupsPanel = FilterType.Include;
            NotifyChanges();
        }

        public void SetInvalidPathMessage(int pathValidationCode)
        {
            // Takes an int, so callers pass a PathValidationCode cast to int. Each known invalid
            // code sets its own flag and clears the other two, so at most one flag is set; any
            // other code clears all three.
            switch (pathValidationCode)
            {
                case (int)PathValidationCode.InvalidDFSPath:
                    InvalidDFSDirectorySelected = true;
                    InvalidLocalDirectorySelected = false;
                    InvalidDFSNamespaceSelected = false;
                    break;
                case (int)PathValidationCode.InvalidLocalPath:
                    InvalidDFSDirectorySelected = false;
                    InvalidLocalDirectorySelected = true;
                    InvalidDFSNamespaceSelected = false;
                    break;
                case (int)PathValidationCode.InvalidDFSNamespace:
                    InvalidDFSDirectorySelected = false;
                    InvalidLocalDirectorySelected = false;
                    InvalidDFSNamespaceSelected = true;
                    break;
                default:
                    InvalidDFSDirectorySelected = false;
                    InvalidLocalDirectorySelected = false;
                    InvalidDFSNamespaceSelected = false;
                    break;
            }
        }
        #endregion

        #region Private funcs
        private void Initialize(bool isResetView = false)
        {
            if (!isResetView)
            {
                Channels = new AsyncObservableCollection<ChannelViewModel>();
            }
            this.StreamDefinition = new StreamDefinitionViewModel();
            ResetActiveFiltersPanel();
            // Sets the field directly, so no change notice fires here; the view is replaced
            // through CurrentView when NavigateToNext calls Navigate.
            _view = null;
            CurrentProgress = MIN_PROGRESS;
            // Must follow the progress reset and precede NavigateToNext, so that the call moves
            // from -1 and 0 to index 0 with progress 25.
            CurrentCreationStep = -1;
            NavigateToNext();
        }

        private void Navigate()
        {
            // Copies the step's control and its three button visibilities, so the Back, Next and
            // Done buttons follow whatever the current step defines.
            CurrentView = mCreationWizardSteps[_currentCreationStep].Control;
            BackButtonVisibility = mCreationWizardSteps[_currentCreationStep].BackButtonVisibility;
            NextButtonVisibility = mCreationWizardSteps[_currentCreationStep].NextButtonVisibility;
            DoneButtonVisibility = mCreationWizardSteps[_currentCreationStep].DoneButtonVisibility;
        }

        private void ResetActiveFiltersPanel()
        {
            ActiveFilterGroupsPanel = FilterType.Include;
            // The cast requires the Filter step's control to be a Filters instance, or an
            // InvalidCastException is thrown. Since that control is static and shared, this reset
            // applies to every wizard instance.
            var filtersUI = (Filters)mCreationWizardSteps[(int)CreationStepsEnum.FilterStep].Control;
            filtersUI.ResetSelectedFiltersPanelButton();
        }

        #endregion
    }
}
