/*
 * Drives a three-step indexing flow: choosing files, filtering them and tagging them. It holds the
 * discovered file types and the subset selected for indexing, the inclusion and exclusion filter
 * groups, the tags, and the IndexJob built by SetNewIndexJob. Progress and CurrentIndexStep move
 * together through IncreaseProgress and DecreaseProgress. The collections are created once in
 * Initialize and afterwards only cleared, so Clear returns the instance to its starting state with
 * the same collection objects still bound.
 */
using Avail.UI.Interfaces;
using Hydrogen.Net.Core;
using Hydrogen.Net.Core.Extensions;
using Hydrogen.Net.Core.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Windows;

using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure;
using IIndexJob = AVAIL.Infrastructure.Interfaces.IIndexJob;
using IndexJob = Hydrogen.Net.Core.Models.IndexJob;
using IIndexFilter = AVAIL.Infrastructure.Interfaces.IIndexFilter;

namespace Avail.UI.ViewModels
{
	public class IndexContentViewModel : ViewModelBase, IStatusProvider, IFiltersStepViewModel
	{
		#region FIELDS

		/// <summary>
		/// Step numbers paired with their labels; SetIndexSteps turns each pair into an
		/// IndexStepsViewModel.
		/// </summary>
		private readonly Dictionary<int, string> _indexSteps = new Dictionary<int, string>
		{
			{ 1, Properties.Resources.Label_select_files },
			{ 2, Properties.Resources.Label_filter_files },
			{ 3, Properties.Resources.Label_add_tags }
		};

	    private string _addTagText = string.Empty;
	    private string _buttonText = string.Empty;
	    private int _currentIndexStep;
	    private int _foundContentCount;
	    private int _indexProgress;
	    private int _totalItemsCount;
	    private int _contentThreshold;
	    private bool _canImportFolderTags = true;
	    private bool _canContinue = true;
	    private FilterType _activeFilterGroupsPanel;
		/// <summary>
		/// Read and split on ';' when the instance is created, so the ContentExclusionList setting
		/// must exist; "exe;dll" gives two entries.
		/// </summary>
		public string[] ExtensionExclusions = ConfigurationManager.AppSettings.Get("ContentExclusionList").Split(';');
	    private IIndexJob _indexJob;
	    private IChannel _channel;
		#endregion
		
		#region PROPERTIES

		public ObservableCollection<FileTypeViewModel> FileTypes { get; set; }
		public ObservableCollection<FileTypeViewModel> FileTypesToIndex { get; set; }
		public AsyncObservableCollection<ContentFilterGroupViewModel> InclusionFilterGroups { get; set; }
		public AsyncObservableCollection<ContentFilterGroupViewModel> ExclusionFilterGroups { get; set; }
		public ObservableCollection<ParameterViewModel> IndexTags { get; set; }
		public ObservableCollection<IndexStepsViewModel> IndexSteps { get; set; }
		public ContentFilterGroup GlobalFiltersGroup { get; set; } = new ContentFilterGroup();
		public List<ParameterViewModel> ExistingTags { get; set; }
		public ContentFilterGroupViewModel SelectedFilterGroup { get; set; } = new ContentFilterGroupViewModel();

		public IIndexJob IndexJob
		{
			get { return _indexJob; }
			set { Set(ref _indexJob, value, "IndexJob"); }
		}

		public string AddTagText
		{
			get { return _addTagText; }
			set { Set(ref _addTagText, value, "AddTagText"); }
		}

		public string ButtonText
		{
			get { return _buttonText; }
			set { Set(ref _buttonText, value, "ButtonText"); }
		}

		public bool CanContinue
		{
			get { return _canContinue; }
			set { Set(ref _canContinue, value, "CanContinue"); }
		}
		
		public bool CanImportFolderTags
		{
			get { return _canImportFolderTags; }
			set { Set(ref _canImportFolderTags, value, "CanImportFolderTags"); }
		}

		public int ContentThreshold
		{
			get { return _contentThreshold; }
			set { Set(ref _contentThreshold, value, "ContentThreshold"); }
		}

		/// <summary>
		/// The setter is private; SetChannel writes the field and then calls NotifyChanges instead
		/// of raising a single property notification.
		/// </summary>
		public virtual IChannel Channel
		{
			get {return _channel; }
		    private set { _channel = value; }
		}

		public int CurrentIndexStep
		{
			get { return _currentIndexStep; }
			set { Set(ref _currentIndexStep, value, "CurrentIndexStep"); }
		}

		public int FoundContentCount
		{
			get { return _foundContentCount; }
			set { Set(ref _foundContentCount, value, "FoundContentCount"); }
		}

		/// <summary>
		/// Computed on each read with no notification of its own; with a threshold of 100, a total
		/// of 120 exceeds it and a total of 100 does not.
		/// </summary>
		public bool IsLimitExceeded
		{
		  get { return TotalItemsCount > ContentThreshold; }
		}

		public int Progress
		{
			get { return _indexProgress; }
			set { Set(ref _indexProgress, value, "Progress"); }
		}

		public int TotalItemsCount
		{
			get { return _totalItemsCount; }
			set { Set(ref _totalItemsCount, value, "TotalItemsCount"); }
		}

		public Status Status { get; set; }

		public FilterType ActiveFilterGroupsPanel
		{
			get { return _activeFilterGroupsPanel; }
			set { Set(ref _activeFilterGroupsPanel, value, "ActiveFilterGroupsPanel"); }
		}
		#endregion
		public IndexContentViewModel()
		{
			Initialize();
		}

		#region METHODS

		public void SetChannel(IChannel channel)
		{
			_channel = channel;
			NotifyChanges();
		}

		/// <summary>
		/// Uses the channel argument rather than the Channel property, and stores the threshold
		/// both on the job and on this view model.
		/// </summary>
		public void SetNewIndexJob(IChannel channel, IList<string> itemsList, int threshold)
		{
			IndexJob = new IndexJob
			{
				ID = Guid.NewGuid(),
				SourceToScan = itemsList.IndexTransform(),
				DestinationChannel = channel.Transform(),
				ContentThreshold = threshold
			};

			ContentThreshold = threshold;
			ButtonText = Properties.Resources.Label_next;
		}


		/// <summary>
		/// The group's Type selects the collection it is removed from. When the first of several
		/// groups is removed, the next one becomes first, so its association is reset to None. For
		/// example, removing A from [A, B(And), C(Or)] leaves B with None. Removing any other group
		/// leaves its neighbours unchanged.
		/// </summary>
		public void RemoveFilterGroup(ContentFilterGroupViewModel groupToRemove)
		{
			var currentGroup = groupToRemove.Type == FilterType.Exclude ? ExclusionFilterGroups : InclusionFilterGroups;
			
			if (currentGroup.Count > 1 && currentGroup.FirstOrDefault() == groupToRemove)
			{
				currentGroup[1].PreviousGroupAssociation = FilterAssociation.None;
				currentGroup.Remove(groupToRemove);

				return;
			}

			currentGroup.Remove(groupToRemove);
		}

		public void AddExclusionFilterGroup(FilterAssociation association)
		{
			ExclusionFilterGroups.Add(new ContentFilterGroupViewModel(association, FilterType.Exclude));
			NotifyChanges();
		}

		public void AddInclusionFilterGroup(FilterAssociation association)
		{
			InclusionFilterGroups.Add(new ContentFilterGroupViewModel(association, FilterType.Include));
			NotifyChanges();
		}

		/// <summary>
		/// Any panel value other than Exclude adds to the inclusion groups.
		/// </summary>
		public void AddFilterGroup(FilterAssociation association)
		{
			if (ActiveFilterGroupsPanel == FilterType.Exclude)
			{
				AddExclusionFilterGroup(association);
				return;
			}

			AddInclusionFilterGroup(association);
		}

		/// <summary>
		/// File types whose name is null, empty or whitespace are ignored.
		/// </summary>
		public void AddFileType(FileTypeViewModel fileType)
		{
			if (!string.IsNullOrWhiteSpace(fileType.FileTypeName))
			{
				FileTypes.Add(fileType);
			}
		}

		public void AddIndexTag(ParameterViewModel tag)
		{
			IndexTags.Add(tag);
		}

		public void RemoveIndexTag(ParameterViewModel tag)
		{
			IndexTags.Remove(tag);
		}

		/// <summary>
		/// Each step is 33 points, so three steps reach 99, not 100; neither value is bounded here.
		/// </summary>
		public void IncreaseProgress()
		{
			Progress += 33;
			CurrentIndexStep += 1;
		}

		public void DecreaseProgress()
		{
			Progress -= 33;
			CurrentIndexStep -= 1;
		}
		
		/// <summary>
		/// Rebuilds the list from scratch with the selected FileTypes instances, so both lists
		/// share the same objects.
		/// </summary>
		public void UpdateFileTypesToIndex()
		{
			if (FileTypesToIndex.Count > 0)
			{
				FileTypesToIndex.Clear();
			}

		    foreach (var fileType in FileTypes)
		    {
		        if (fileType.IsFileTypeSelected)
		        {
		            FileTypesToIndex.Add(fileType);
		        }
			}
		}

		/// <summary>
		/// Counts every file type; UpdateTotalItemsCount counts only the selected ones. With counts
		/// 10 (selected) and 5 (not selected), this gives 15 and that gives 10.
		/// </summary>
		public void UpdateFoundContentCount()
		{
			FoundContentCount = FileTypes.Sum(item => item.Count);
		}

		public void UpdateTotalItemsCount()
		{
			TotalItemsCount = FileTypes.Where(it => it.IsFileTypeSelected).Sum(item => item.Count);
		}

		/// <summary>
		/// Every filter in every inclusion and exclusion group must pass IsValidInput; having no
		/// groups, or a group with no filters, counts as valid.
		/// </summary>
		public bool ValidateFilterGroups()
		{
			if(InclusionFilterGroups.All(x => x.Filters.All(y => y.IsValidInput())))
			{
				return ExclusionFilterGroups.All(x => x.Filters.All(y => y.IsValidInput()));
			}

			return false;
		}

	    public void Clear()
		{
		    IndexJob = null;
		    CurrentIndexStep = 0;
			Progress = 0;
			CanImportFolderTags = true;
			CanContinue = true;
			FileTypes.Clear();
			FileTypesToIndex.Clear();
			InclusionFilterGroups.Clear();
			ExclusionFilterGroups.Clear();
			IndexTags.Clear();
		    ExistingTags.Clear();
			// Replaced rather than cleared, unlike the collections above.
			GlobalFiltersGroup = new ContentFilterGroup();
		}

		public void ResetActiveFiltersPanel()
		{
			ActiveFilterGroupsPanel = FilterType.Include;
		}

		/// <summary>
		/// Passes the Filter of each global exclusion filter to GlobalFiltersGroup.SetFilters.
		/// </summary>
		public void AddGlobalExclusionFilters(IEnumerable<IGlobalExclusionFilter> filters)
		{
			GlobalFiltersGroup.SetFilters(filters.Select(x => x.Filter).ToList());
		}
		#endregion

		#region PRIVATE METHODS

		/// <summary>
		/// The only place the collections are created; Clear empties them but never replaces them.
		/// </summary>
		private void Initialize()
		{
			FileTypes = new ObservableCollection<FileTypeViewModel>();
			FileTypesToIndex = new ObservableCollection<FileTypeViewModel>();
			InclusionFilterGroups = new AsyncObservableCollection<ContentFilterGroupViewModel>();
			ExclusionFilterGroups = new AsyncObservableCollection<ContentFilterGroupViewModel>();
		    IndexTags = new ObservableCollection<ParameterViewModel>();
		    ExistingTags = new List<ParameterViewModel>();
		    IndexSteps = new ObservableCollection<IndexStepsViewModel>();

		    SetIndexSteps();
		}

	    private void SetIndexSteps()
	    {
		    foreach (var keyPair in _indexSteps)
		    {
			    IndexSteps.Add(new IndexStepsViewModel(keyPair.Value, keyPair.Key));
		    }
	    }

	    #endregion
	}
}
