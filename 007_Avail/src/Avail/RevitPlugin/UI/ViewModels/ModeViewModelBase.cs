/*
 * Holds the state of one browsed file: its name, path, type, year, thumbnails and preview image,
 * the selected item and tab, and one item list per content tab. Initialize clears the current
 * lists and replaces each with a new list that copies this object's BrowserMode, FileType and
 * IsExperimentalEnabled, so those properties must be set before it is called. Clear, Refresh and
 * GetAllItems walk the same tab lists, and FindMatchingListItem searches what GetAllItems gathers,
 * first by title and then by unique id.
 */
namespace Avail.RevitPlugin.UI.ViewModels;

using System.Collections.Generic;
using AVAIL.UI.Core.Controls;
using AVAIL.UI.Core.ViewModels;
using Enums;
using System.Linq;
using AVAIL.UI.Core.Enums;

public class ModeViewModelBase : ContentViewModel
{
    private string _filename = string.Empty;
    private string _pathName = string.Empty;
    private List<string> _thumbnails = new();
    private RevitFileType _fileType;
    private int _fileYear;
    private object _imageSource;
    private ItemViewModel _selectedItem;
    private TabContentType _selectedTab = TabContentType.Families;
    /// <summary>
    /// Backs DetailItems; IsExperimentalEnabled pushes its flag into every list held here, and
    /// Clear empties it.
    /// </summary>
    private ConcurrentObservableCollection<ItemListViewModel> _listCollectionViewModels = new();
    private int _selectedTabIndex;
    private bool _isLoadingTabs;
    private bool _isExperimentalEnabled;
    private BrowserMode _browserMode;

    public List<string> Thumbnails
    {
        get => _thumbnails;
        set => Set(ref _thumbnails, value);
    }

    public BrowserMode BrowserMode
    {
        get => _browserMode;
        set => Set(ref _browserMode, value);
    }

    public RevitFileType FileType
    {
        get => _fileType;
        set => Set(ref _fileType, value);
    }

    public int FileYear
    {
        get => _fileYear;
        set => Set(ref _fileYear, value);
    }

    public string Filename
    {
        get => _filename;
        set => Set(ref _filename, value);
    }

    public string PathName
    {
        get => _pathName;
        set => Set(ref _pathName, value);
    }

    public object ImageSource
    {
        get => _imageSource;
        set => Set(ref _imageSource, value);
    }

    public ItemViewModel SelectedItem
    {
        get => _selectedItem;
        set => Set(ref _selectedItem, value);
    }

    public ConcurrentObservableCollection<ItemListViewModel> DetailItems
    {
        get => _listCollectionViewModels;
        set => Set(ref _listCollectionViewModels, value);
    }

    /// <summary>
    /// Each tab list starts as a non-null empty list, so the Clear call at the top of Initialize
    /// can run on a new instance before any list has been replaced.
    /// </summary>
    private ItemListViewModel _fabricationPartsViewModel = new(BrowserMode.ContentMode, RevitFileType.Project, false);
    private ItemListViewModel _familyTypesViewModel = new(BrowserMode.ContentMode, RevitFileType.Project, false);
    private ItemListViewModel _familyViewModel = new(BrowserMode.ContentMode, RevitFileType.Project, false);
    private ItemListViewModel _viewsViewModel = new(BrowserMode.ContentMode, RevitFileType.Project, false);
    private ItemListViewModel _sheetsViewModel = new(BrowserMode.ContentMode, RevitFileType.Project, false);
    private ItemListViewModel _schedulesViewModel = new(BrowserMode.ContentMode, RevitFileType.Project, false);
    private ItemListViewModel _groupsViewModel = new(BrowserMode.ContentMode, RevitFileType.Project, false);
    private ItemListViewModel _assembliesViewModel = new(BrowserMode.ContentMode, RevitFileType.Project, false);
    private ItemListViewModel _parametersViewModel = new(BrowserMode.ContentMode, RevitFileType.Project, false);
    private ItemListViewModel _materialsViewModel = new(BrowserMode.ContentMode, RevitFileType.Project, false);
    private ItemListViewModel _harvestViewModel = new(BrowserMode.ContentMode, RevitFileType.Project, false);

    /// <summary>
    /// SubItemList is backed by the field named for family types, and Initialize rebuilds it with
    /// TabContentType.FamilyTypes.
    /// </summary>
    public ItemListViewModel SubItemList
    {
        get => _familyTypesViewModel;
        set => Set(ref _familyTypesViewModel, value);
    }

    public ItemListViewModel FabricationPartsList
    {
        get => _fabricationPartsViewModel;
        set => Set(ref _fabricationPartsViewModel, value);
    }

    public ItemListViewModel Families
    {
        get => _familyViewModel;
        set => Set(ref _familyViewModel, value);
    }

    public ItemListViewModel Views
    {
        get => _viewsViewModel;
        set => Set(ref _viewsViewModel, value);
    }


    public ItemListViewModel Sheets
    {
        get => _sheetsViewModel;
        set => Set(ref _sheetsViewModel, value);
    }

    public ItemListViewModel Schedules
    {
        get => _schedulesViewModel;
        set => Set(ref _schedulesViewModel, value);
    }

    public ItemListViewModel Groups
    {
        get => _groupsViewModel;
        set => Set(ref _groupsViewModel, value);
    }

    public ItemListViewModel Assemblies
    {
        get => _assembliesViewModel;
        set => Set(ref _assembliesViewModel, value);
    }

    public ItemListViewModel Materials
    {
        get => _materialsViewModel;
        set => Set(ref _materialsViewModel, value);
    }

    public ItemListViewModel Harvest
    {
        get => _harvestViewModel;
        set => Set(ref _harvestViewModel, value);
    }

    public ItemListViewModel ParametersViewModel
    {
        get => _parametersViewModel;
        set => Set(ref _parametersViewModel, value);
    }

    public int SelectedTabIndex
    {
        get => _selectedTabIndex;
        set => Set(ref _selectedTabIndex, value);
    }

    public TabContentType SelectedTab
    {
        get => _selectedTab;
        set => Set(ref _selectedTab, value);
    }

    public bool IsLoadingTabs
    {
        get => _isLoadingTabs;
        set => Set(ref _isLoadingTabs, value);
    }

    /// <summary>
    /// Stored in the application settings rather than in a field and saved on every set, so the
    /// expanded state of the preview carries over to later instances and sessions.
    /// </summary>
    public bool IsExpanded
    {
        get => Properties.Settings.Default.IsContentPreviewExpanded;
        set
        {
            Properties.Settings.Default.IsContentPreviewExpanded = value;
            Properties.Settings.Default.Save();
            NotifyPropertyChanged();
        }
    }

    public bool IsExperimentalEnabled
    {
        get => _isExperimentalEnabled;
        set
        {
            // The new value is pushed to each list currently in DetailItems; tab lists built later
            // by Initialize pick it up from their object initializers instead.
            Set(ref _isExperimentalEnabled, value);
            
            foreach (ItemListViewModel list in DetailItems)
            {
                list.IsExperimentalEnabled = value;
            }
        }
    }

    /// <summary>
    /// True for every file type except Other and RPC; for example, a Project file gives true and an
    /// RPC file gives false.
    /// </summary>
    public bool IsRevitContent => FileType != RevitFileType.Other && FileType != RevitFileType.RPC;

    public virtual void Initialize(bool shouldReset = true, bool isPublisher = false)
    {
        // Clears the old lists before they are replaced, so the items held by the outgoing lists
        // and by DetailItems are emptied rather than left behind.
        Clear();

        // The constructor receives ContentMode and Project, and the object initializer then
        // assigns this object's BrowserMode and FileType, so the current values of those two
        // properties decide the list's mode and file type. Families, Views, Sheets and Materials
        // use list view; the other tabs use medium icons.
        SubItemList = new ItemListViewModel(BrowserMode.ContentMode, RevitFileType.Project, false)
        {
            BrowserMode = BrowserMode,
            FileType = FileType,
            TabContentType = TabContentType.FamilyTypes,
            ViewMode = ViewMode.IconMedium,
            IsExperimentalEnabled = IsExperimentalEnabled
        };

        Families = new ItemListViewModel(BrowserMode.ContentMode, RevitFileType.Project, false)
        {
            BrowserMode = BrowserMode,
            FileType = FileType,
            TabContentType = TabContentType.Families,
            ViewMode = ViewMode.List,
            IsExperimentalEnabled = IsExperimentalEnabled
        };

        Views = new ItemListViewModel(BrowserMode.ContentMode, RevitFileType.Project, false)
        {
            BrowserMode = BrowserMode,
            FileType = FileType,
            TabContentType = TabContentType.Views,
            ViewMode = ViewMode.List,
            IsExperimentalEnabled = IsExperimentalEnabled
        };

        Sheets = new ItemListViewModel(BrowserMode.ContentMode, RevitFileType.Project, false)
        {
            BrowserMode = BrowserMode,
            FileType = FileType,
            TabContentType = TabContentType.Sheets,
            ViewMode = ViewMode.List,
            IsExperimentalEnabled = IsExperimentalEnabled
        };

        Schedules = new ItemListViewModel(BrowserMode.ContentMode, RevitFileType.Project, false)
        {
            BrowserMode = BrowserMode,
            FileType = FileType,
            TabContentType = TabContentType.Schedules,
            ViewMode = ViewMode.IconMedium,
            IsExperimentalEnabled = IsExperimentalEnabled
        };

        Assemblies = new ItemListViewModel(BrowserMode.ContentMode, RevitFileType.Project, false)
        {
            BrowserMode = BrowserMode,
            FileType = FileType,
            TabContentType = TabContentType.Assemblies,
            ViewMode = ViewMode.IconMedium,
            IsExperimentalEnabled = IsExperimentalEnabled
        };

        Groups = new ItemListViewModel(BrowserMode.ContentMode, RevitFileType.Project, false)
        {
            BrowserMode = BrowserMode,
            FileType = FileType,
            TabContentType = TabContentType.Groups,
            ViewMode = ViewMode.IconMedium,
            IsExperimentalEnabled = IsExperimentalEnabled
        };
        
        Materials = new ItemListViewModel(BrowserMode.ContentMode, RevitFileType.Project, false)
        {
            BrowserMode = BrowserMode,
            FileType = FileType,
            TabContentType = TabContentType.Materials,
            ViewMode = ViewMode.List,
            IsExperimentalEnabled = IsExperimentalEnabled
        };

        Harvest = new ItemListViewModel(BrowserMode.ContentMode, RevitFileType.Project, false)
        {
            BrowserMode = BrowserMode,
            FileType = FileType,
            TabContentType = TabContentType.Harvest,
            ViewMode = ViewMode.IconMedium,
            IsExperimentalEnabled = IsExperimentalEnabled
        };

        // Only the parameters list receives isPublisher as its third constructor argument; every
        // other tab list gets false.
        ParametersViewModel = new ItemListViewModel(BrowserMode.ContentMode, RevitFileType.Project, isPublisher)
        {
            BrowserMode = BrowserMode,
            FileType = FileType,
            TabContentType = TabContentType.Parameters,
            ViewMode = ViewMode.IconMedium,
            IsExperimentalEnabled = IsExperimentalEnabled
        };
    }

    /// <summary>
    /// Empties the ten tab lists built by Initialize and the DetailItems collection, leaving the
    /// list objects themselves in place.
    /// </summary>
    public void Clear()
    {
        SubItemList.Clear();
        Families.Clear();
        Views.Clear();
        Sheets.Clear();
        Schedules.Clear();
        Assemblies.Clear();
        Groups.Clear();
        Materials.Clear();
        Harvest.Clear();
        ParametersViewModel.Clear();
        DetailItems.Clear();
    }

    /// <summary>
    /// Asks each of the ten tab lists to refresh its view; DetailItems is not refreshed here.
    /// </summary>
    public void Refresh()
    {
        SubItemList.RefreshView();
        Families.RefreshView();
        Views.RefreshView();
        Sheets.RefreshView();
        Schedules.RefreshView();
        Assemblies.RefreshView();
        Groups.RefreshView();
        Materials.RefreshView();
        Harvest.RefreshView();
        ParametersViewModel.RefreshView();
    }

    /// <summary>
    /// Gathers items from eight lists in a fixed order: SubItemList, Families, Views, Sheets,
    /// Schedules, Assemblies, Groups and Materials; Harvest and the parameters list are not
    /// included. The result is a new list, so callers may add or remove entries without changing
    /// the tab lists.
    /// </summary>
    public List<ItemViewModel> GetAllItems()
    {
        List<ItemViewModel> items = new();

        items.AddRange(SubItemList.ListItems);
        items.AddRange(Families.ListItems);
        items.AddRange(Views.ListItems);
        items.AddRange(Sheets.ListItems);
        items.AddRange(Schedules.ListItems);
        items.AddRange(Assemblies.ListItems);
        items.AddRange(Groups.ListItems);
        items.AddRange(Materials.ListItems);

        // The family list's own nested type list is added only while it is showing types, so its
        // entries come last and appear only in that state.
        if (Families.IsViewingTypes)
        {
            items.AddRange(Families.SubItemList.ListItems);
        }

        return items;
    }

    /// <summary>
    /// Returns the first item whose ItemTitle equals the argument, otherwise the first item whose
    /// UniqueId equals it, otherwise null. OrderByDescending is a stable sort, so a higher
    /// ItemListType wins first and items with the same list type keep the order GetAllItems gave
    /// them.
    /// </summary>
    public ItemViewModel FindMatchingListItem(string itemTitle)
    {
        // search all types
        var allItems = GetAllItems()
            .OrderByDescending(o => o.ItemListType);

        // find type or sub type
        var item = allItems.FirstOrDefault(x => x.ItemTitle == itemTitle);

        if (item == null)
        {
            // Here the argument is treated as a unique id; for example, a string that matches no
            // title but equals a Materials item's UniqueId returns that item with IsHarvestItem
            // set to true, while a title match in the step above is returned without that flag.
            item = allItems.FirstOrDefault(x => x.UniqueId == itemTitle);

            if (item != null)
            {
                // mark the searched item as a harvest item for tracking purposes
                item.IsHarvestItem = true;
            }
        }

        return item;
    }

    /// <summary>
    /// The tab lists are the ones made by the field initializers until Initialize replaces them.
    /// </summary>
    public ModeViewModelBase()
    {
    }
}
