/*
 * Backs the stream list screen: it holds the stream definitions and servers and exposes a
 * ListCollectionView over the definitions, which the creator filter and sort selections drive. The
 * constructor creates the collection and its view, then picks default filter and sort values,
 * whose setters apply the filter and the sort to that view. Choosing a sort option rebuilds the
 * direction list and selects its first entry, which in turn re-sorts. Several methods write
 * backing fields directly and then call NotifyChanges instead of going through the property
 * setters.
 */
using Avail.Stream;
using Avail.UI.Helpers;
using Avail.UI.Models;
using AVAIL.Infrastructure;
using Hydrogen.Net.Core;
using Hydrogen.Net.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Avail.UI.ViewModels
{
  public class StreamMainViewModel : ViewModelBase
  {
    #region Fields/Properties

    private StreamServerViewModel _streamServer;
    private StreamDefinitionViewModel mSelectedStreamDefinition;
    private double _iconRatio;
    private bool _isSearching;
    private bool _isFiltered;
    private string _searchValue;
    private string _streamName;
    private ViewMode _viewMode = ViewMode.LargeIcon;
    private Visibility _scrollOffsetVisibility;
    private ListCollectionView _definitionsCollectionView;
    private ObservableCollection<SortDirection> _sortDirections;
    private SortOption _selectedSortOption;
    private SortDirection _selectedSortDirection;
    private CreatedByFilter _selectedCreatedByFilter;
    /// <summary>
    /// Supplies the created-by filter choices, read once in SetSortDescriptions.
    /// </summary>
    private CreatedByFilterHelper CreatedByFilterHelper = new CreatedByFilterHelper();
    public StreamServerViewModel SelectedStreamServer
    {
      get => _streamServer;
      set => Set(ref _streamServer, value);
    }

    public StreamDefinitionViewModel SelectedStreamDefinition
    {
      get => mSelectedStreamDefinition;
      set => Set(ref mSelectedStreamDefinition, value);
    }

    /// <summary>
    /// The instance is replaced once in InitializeCollections and afterwards only cleared and
    /// refilled, so DefinitionsCollectionView stays bound to the same collection.
    /// </summary>
    public AsyncObservableCollection<StreamDefinitionViewModel> StreamDefinitions { get; private set; } = new AsyncObservableCollection<StreamDefinitionViewModel>();
    public AsyncObservableCollection<StreamServerViewModel> StreamServers { get; private set; } = new AsyncObservableCollection<StreamServerViewModel>();
    public ObservableCollection<string> OwnerDescriptions { get; set; }
    public ListCollectionView DefinitionsCollectionView
    {
      get => _definitionsCollectionView;
      set => Set(ref _definitionsCollectionView, value);
    }
    public double IconRatio
    {
      get => _iconRatio;
      set => Set(ref _iconRatio, value);
    }
    public ViewMode ViewMode
    {
      get => _viewMode;
      set => Set(ref _viewMode, value);
    }
    public bool IsSearching
    {
      get => _isSearching;
      set => Set(ref _isSearching, value);
    }
    public bool IsFiltered
    {
      get => _isFiltered;
      set => Set(ref _isFiltered, value);
    }
    public string SearchValue
    {
      get => _searchValue;
      set => Set(ref _searchValue, value);
    }
    public string ServerName
    {
      get => _streamName;
      set => Set(ref _streamName, value);
    }
    public Visibility ScrollOffsetVisibilty
    {
      get => _scrollOffsetVisibility;
      set
      {
        Set(ref _scrollOffsetVisibility, value);
      }
    }
    public ObservableCollection<CreatedByFilter> CreatedByFilters { get; set; }
    /// <summary>
    /// Every assignment, including the default set during construction, re-applies the creator
    /// filter to DefinitionsCollectionView.
    /// </summary>
    public CreatedByFilter SelectedCreatedByFilter
    {
      get => _selectedCreatedByFilter;
      set
      {
        Set(ref _selectedCreatedByFilter, value);
        ProcessCreatorFilter();
      }
    }
    public ObservableCollection<SortOption> SortOptions { get; set; }
    /// <summary>
    /// A non-null option replaces SortDirections with that option's DirectionOptions and selects
    /// the first, whose setter re-sorts the view; a null option leaves the directions and the
    /// current sort as they were.
    /// </summary>
    public SortOption SelectedSortOption
    {
      get { return _selectedSortOption; }
      set
      {
        Set(ref _selectedSortOption, value);
        if (_selectedSortOption != null)
        {
          SortDirections = new(_selectedSortOption.DirectionOptions);
          SelectedSortDirection = SortDirections.FirstOrDefault();
        }
      }
    }

    public ObservableCollection<SortDirection> SortDirections
    {
      get => _sortDirections;
      set => Set(ref _sortDirections, value);
    }

    public SortDirection SelectedSortDirection
    {
      get => _selectedSortDirection;
      set
      {
        Set(ref _selectedSortDirection, value);
        if (_selectedSortDirection != null)
        {
          SetListSort(_selectedSortDirection);
        }
      }
    }
    #endregion Fields/Properties

    /// <summary>
    /// Initializes the <see cref="StreamMainViewModel"/> class.
    /// </summary>
    public StreamMainViewModel()
    {
      InitializeCollections();
    }

    #region Methods

    /// <summary>
    /// Sets the search text and the searching flag without raising per-property events;
    /// NotifyChanges is called once afterwards.
    /// </summary>
    public void SetSearch(string terms)
    {
      _searchValue = terms;
      _isSearching = true;
      NotifyChanges();
    }

    public void ClearStreamDefinitions()
    {
      // Clear the Stream Definitions.
      StreamDefinitions.Clear();
      NotifyChanges();
    }

    /// <summary>
    /// Clears and refills the existing collection rather than replacing it, keeping the collection
    /// view attached; each model gets a new StreamDefinitionViewModel.
    /// </summary>
    public void SetStreamDefinitions(IEnumerable<StreamDefinition> streamDefinitions)
    {
      // Clear current Stream Definitions.
      StreamDefinitions.Clear();

      // Add stream definitions,
      foreach (var def in streamDefinitions)
      {
        StreamDefinitions.Add(new StreamDefinitionViewModel(def));
      }

      // Let consumers know we have changed.
      NotifyChanges();
    }

    public void AddStreamDefinition(StreamDefinition streamDef)
    {
      StreamDefinitions.Add(new StreamDefinitionViewModel(streamDef));
      NotifyChanges();
    }

    public void RemoveStreamDefintion(StreamDefinitionViewModel streamDefinitionVm)
    {
      StreamDefinitions.Remove(streamDefinitionVm);
      NotifyChanges();
    }

    public void SetStreamServers(IEnumerable<StreamServer> streamServers)
    {
      StreamServers.Clear();

      // Servers are ordered by the model's Name, while each view model displays DisplayName, so
      // the shown order can differ from an alphabetical order of the shown names.
      streamServers = streamServers.OrderBy(x => x.Name);
      foreach (var server in streamServers)
      {
        StreamServers.Add(new StreamServerViewModel(server));
      }
      NotifyChanges();
    }

    /// <summary>
    /// ServerName is copied from the view model's Name; a null argument throws
    /// NullReferenceException.
    /// </summary>
    public void SetSelectedStreamServer(StreamServerViewModel streamServer)
    {
      _streamServer = streamServer;
      _streamName = streamServer.Name;
      NotifyChanges();
    }

    /// <summary>
    /// The view must exist before SetSortDescriptions runs, because selecting the default filter
    /// and sort works on DefinitionsCollectionView straight away.
    /// </summary>
    private void InitializeCollections()
    {
      StreamDefinitions = new AsyncObservableCollection<StreamDefinitionViewModel>();
      DefinitionsCollectionView = new ListCollectionView(StreamDefinitions);
      SetSortDescriptions();
    }

    private void SetSortDescriptions()
    {
      // Created by filters
      var createdByFilters = CreatedByFilterHelper.CreatedByFilters;

      CreatedByFilters = new(createdByFilters);
      SelectedCreatedByFilter = CreatedByFilters.FirstOrDefault();

      var sortOptions = new List<SortOption>()
      {
        Helpers.SortOptions.NameSort,
        Helpers.SortOptions.TargetChannelSort
      };
      SortOptions = new ObservableCollection<SortOption>(sortOptions);
      SelectedSortOption = SortOptions.FirstOrDefault();
    }

    private void SetListSort(SortDirection sortDirection)
    {
      // Only one sort is active at a time: existing descriptions are cleared and a single one is
      // added, using the selected option's Description as the property path to sort by.
      if (DefinitionsCollectionView != null && SelectedSortOption != null)
      {
        // Setting this allows grouping if we want to or not
        DefinitionsCollectionView.IsLiveGrouping = true;

        DefinitionsCollectionView.SortDescriptions.Clear();
        string propertyName = SelectedSortOption.Description;
        var direction = sortDirection.Direction;
        DefinitionsCollectionView.SortDescriptions.Add(new SortDescription(propertyName, direction));
      }
    }

    private void ProcessCreatorFilter()
    {
      try
      {
        // IsFiltered is true for any choice except None. A null selection or a missing view throws
        // here, and the exception is only logged.
        IsFiltered = SelectedCreatedByFilter.CreatorEnum != CreatorEnum.None;
        DefinitionsCollectionView.Filter = CreatorFilter;
        DefinitionsCollectionView.Refresh();
      }
      catch (Exception ex)
      {
        LOG.Error(ex);
      }
    }

    /// <summary>
    /// Decides per item whether the view shows it, comparing the item's Email with the signed-in
    /// user's email after lower-casing both with the invariant culture. Example: an item whose
    /// Email differs from the user's only in letter case is shown under CurrentUser and hidden
    /// under OtherUsers. Any exception, such as a null Email, is logged and the item is hidden
    /// because displayItem stays false.
    /// </summary>
    private bool CreatorFilter(object item)
    {
      bool displayItem = false;
      try
      {
        //Get the resource from the list item
        var resource = item as StreamDefinitionViewModel;
        var userId = ApplicationContext.LocalCredentials.AvailUserId.ToString();
        switch (SelectedCreatedByFilter.CreatorEnum)
        {
          //Created by other filter, display items that do not match the user email
          case CreatorEnum.OtherUsers:
            displayItem = resource.Email.ToLowerInvariant() != ApplicationContext.LocalCredentials.Email.ToLowerInvariant();
            break;
          //Created by me filter, display items that match the user email
          case CreatorEnum.CurrentUser:
            displayItem = resource.Email.ToLowerInvariant() == ApplicationContext.LocalCredentials.Email.ToLowerInvariant();
            break;
          //No Filter, display everything
          default:
            displayItem = true;
            break;
        }
      }
      catch (Exception ex)
      {
        LOG.Error(ex);
      }
      return displayItem;
    }

    #endregion Methods
  }

}
