/*
 * Wraps one Revit element or type (a view, sheet, schedule, group, material, assembly, family,
 * family type, link, import, image or system type) as a bindable list item for the plugin's UI.
 * Each element-specific constructor first runs the parameterless one, which creates the lazy image
 * loader and the children view. It then fills in the title, item type, list type, category and
 * ids, and most of them also set a Guid derived from the element's IFC alternate GUID. The copy
 * constructor shares most of its source's reference-typed state instead of cloning it. Copied
 * element ids are kept per document in CopiedIdMapping, keyed by the active document's title, and
 * SetItemStatus matches the item's parameter pair against a lookup table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using AVAIL.UI.Core.Controls;
using AVAIL.UI.Core.Extensions;
using AVAIL.UI.Core.Helpers;
using AVAIL.UI.Core.ViewModels;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Interfaces;
using Autodesk.Revit.UI;

namespace Avail.RevitPlugin.UI.ViewModels
{
    /// <summary>
    /// Implements IParent, so an item can be another item's Parent; ParentToolTip reads ItemTitle
    /// through that interface. Most setters go through Set, which raises change notification for
    /// bindings. UniqueId, OmniclassNumber, Index and the auto-properties assign directly, so a UI
    /// bound to them is not refreshed when they change.
    /// </summary>
    public class ItemViewModel : ListableViewModelBase, IParent
    {
        #region Public Properties

        /// <summary>
        /// Maps a document title to an element id. TryGetCopiedId and UpdateMapping always key it
        /// by the active document's Title, so two open documents with the same title share one
        /// entry. The copy constructor hands the same dictionary instance to the copy, so a write
        /// through either item is seen by both.
        /// </summary>
        public Dictionary<string, ElementId> CopiedIdMapping { get; set; } = new Dictionary<string, ElementId>();
        /// <summary>
        ///     Returns the Parent of this item
        /// </summary>
        public IParent Parent
        {
            get => _parent;
            set => Set(ref _parent, value);
        }

        public string ParentToolTip
        {
            get
            {
                // With no parent there is no tooltip; otherwise the result is, for example, "On
                // Sheet: A101 - Ground Floor" when the parent's title is "A101 - Ground Floor".
                if (_parent == null)
                {
                    return null;
                }

                // Built on every read from the current parent; the Parent setter notifies only
                // Parent, so a binding to this text is not told that it changed.
                return "On Sheet: " + _parent.ItemTitle;
            }
        }

        /// <summary>
        ///     Gets and sets the Item's ID
        /// </summary>
        public ElementId Id
        {
            get => _elementId;
            set => Set(ref _elementId, value);
        }

        /// <summary>
        ///     Gets and sets the Item's Title
        /// </summary>
        public string ItemTitle
        {
            get => _itemTitle;
            set => Set(ref _itemTitle, value);
        }

        /// <summary>
        ///     Gets and sets whether the item is enabled
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set => Set(ref _isEnabled, value);
        }

        /// <summary>
        ///     Gets and sets the Item's unique ID
        /// </summary>
        public string UniqueId
        {
            get => _uniqueId;
            set => _uniqueId = value;
        }
        /// <summary>
        /// A plain field with no change notification. It is filled from the OMNICLASS_CODE
        /// parameter by the Family and ElementType constructors, and stays empty everywhere else.
        /// </summary>
        public string OmniclassNumber
        {
            get => _omniclassNumber;
            set => _omniclassNumber = value;
        }
        /// <summary>
        ///     Gets and sets the Item's index
        /// </summary>
        public int Index
        {
            get => _index;
            set => _index = value;
        }

        /// <summary>
        ///     Gets and sets whether the item is a placeholder sheet
        /// </summary>
        public bool IsPlaceholder { get; set; }
        /// <summary>
        /// Set from ExporterIFCUtils.CreateAlternateGUID through the FromIfcGUID extension. The
        /// Revit and CAD link constructors set it to Guid.Empty, and the FamilyType constructor
        /// never sets it, so it keeps the default of Guid.Empty there too.
        /// </summary>
        public Guid IfcGuid { get; set; }
        /// <summary>
        ///     Gets and sets the copied element ID for the active document
        /// </summary>
        public ElementId CurrentCopiedId
        {
            // Returns null when the active document has no entry, or when reading the active
            // document throws (for example, when no document is open).
            get
            {
                  TryGetCopiedId(out var currentId);
                  return currentId;
            }
            // Replaces or adds the active document's entry. A failed lookup of the active document
            // is swallowed, so the assignment can silently do nothing.
            set
            {
                UpdateMapping(value);
            }
        }

        /// <summary>
        ///     Item is in the harvester window
        /// </summary>
        public bool IsHarvestItem
        {
            get => _isHarvestItem;
            set => Set(ref _isHarvestItem, value);
        }

        /// <summary>
        ///     This is an item list for all the types associated with the family
        /// </summary>
        public ItemListViewModel SubItemList
        {
            get => _familyTypesViewModel;
            set => Set(ref _familyTypesViewModel, value);
        }

        /// <summary>
        ///     This is a child list of elements associated with the family
        /// </summary>
        public ConcurrentObservableCollection<ItemViewModel> Children
        {
            get => _children;
            set => Set(ref _children, value);
        }

        /// <summary>
        /// Taken once in Initialize from whatever collection Children held at that moment.
        /// Assigning a new Children collection later does not rebuild this view.
        /// </summary>
        public ListCollectionView ChildrenListCollectionView { get; private set; } = null;

        /// <summary>
        ///     Gets and sets the expanded state of the item
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set => Set(ref _isExpanded, value);
        }

        /// <summary>
        ///     Gets and sets the Filter Visibility state of the item
        /// </summary>
        public bool IsVisible
        {
            // Defaults to true. The documentation above says it is combined with IsVisibleResult,
            // so an item is hidden when either flag is false.
            get => _isVisible;
            set => Set(ref _isVisible, value);
        }

        /// <summary>
        ///     Gets and sets the Filter Result Visibility state of the item, should be used in conjunction
        ///     with `IsVisible` for combined filtering
        /// </summary>
        public bool IsVisibleResult
        {
            get => _isVisibleResult;
            set => Set(ref _isVisibleResult, value);
        }

        /// <summary>
        ///     Gets or sets the item subtitle
        /// </summary>
        public string ItemSubTitle
        {
            get => _itemSubTitle;
            set => Set(ref _itemSubTitle, value);
        }

        /// <summary>
        ///     Gets and sets the Item's status
        /// </summary>
        public ItemStatus ItemStatus
        {
            get => _itemStatus;
            set => Set(ref _itemStatus, value);
        }

        /// <summary>
        ///     Gets or sets the item type
        /// </summary>
        public ItemType ItemType
        {
            get => _itemType;
            set => Set(ref _itemType, value);
        }

        /// <summary>
        ///     Gets or sets the item list type
        /// </summary>
        public ItemListType ItemListType
        {
            get => _itemListType;
            set => Set(ref _itemListType, value);
        }

        /// <summary>
        ///     Gets or sets the item category
        /// </summary>
        public string Category
        {
            get => _category;
            set => Set(ref _category, value);
        }

        /// <summary>
        ///     Gets or sets the category tooltip
        /// </summary>
        public string CategoryTooltip
        {
            get => _categoryTooltip;
            set => Set(ref _categoryTooltip, value);
        }

        /// <summary>
        ///     Gets the item Images
        /// </summary>
        public BitmapImage ItemImage
        {
            get => _itemImage;
            set => Set(ref _itemImage, value);
        }

        /// <summary>
        ///     Gets the item image path
        /// </summary>
        public string ImagePath
        {
            get => _imagePath;
            set => Set(ref _imagePath, value);
        }

        /// <summary>
        ///     Gets the item Path
        /// </summary>
        public string ItemPath
        {
            get => _itemPath;
            set => Set(ref _itemPath, value);
        }

        /// <summary>
        ///     Async fetched bitmap image
        /// </summary>
        public LazyProperty<object> FastBitmap { get; set; }

        /// <summary>
        ///     The type ID associated with the list item
        /// </summary>
        public ElementId TypeId
        {
            get => _typeId;
            set => Set(ref _typeId, value);
        }

        /// <summary>
        ///     The viewport ID associated with the list item
        /// </summary>
        public ElementId ViewportId
        {
            get => _viewportId;
            set => Set(ref _viewportId, value);
        }

        /// <summary>
        ///     Returns the level of the object
        /// </summary>
        public string Level
        {
            get => _level;
            set => Set(ref _level, value);
        }

        public string ParameterKey
        {
            get => _parameterKey;
            set => Set(ref _parameterKey, value);
        }

        public string ParameterValue
        {
            get => _parameterValue;
            set => Set(ref _parameterValue, value);
        }

        public Autodesk.Revit.DB.FamilySymbol FamilySymbol { get; set; }

        public List<ElementId> InstanceIds { get => _instanceIds; set => Set(ref _instanceIds, value); }
        public GroupType GroupType { get; set; }
        public AssemblyType AssemblyType { get; set; }
        /// <summary>
        /// Also raises a change notification for HasInstances, because that value is derived from
        /// this count and has no setter of its own to do it.
        /// </summary>
        public int InstanceCount { get => _instanceCount; set { Set(ref _instanceCount, value); NotifyPropertyChanged(nameof(HasInstances)); } }
        public BuiltInCategory BuiltInCategory { get => _builtInCategory; set => Set(ref _builtInCategory, value); }

        /// <summary>
        ///     Gets and sets the Item's search IDs
        /// </summary>
        public HashSet<ElementId> SearchIds { get => _searchIds; set => Set(ref _searchIds, value); }

        /// <summary>
        ///     Gets and sets whether the item is in use
        /// </summary>
        public bool IsInUse { get => _isInUse; set => Set(ref _isInUse, value); }

        /// <summary>
        ///     Gets if the item has any element instances
        /// </summary>
        public bool HasInstances => InstanceCount > 0;
        /// <summary>
        ///     The sheet number of a sheet item
        /// </summary>
        public string ItemNumber { get; set; }
        #endregion Public Properties

        #region Private Variables

        private bool _isExpanded;
        private bool _isVisible = true;
        private bool _isVisibleResult = true;
        private string _itemTitle;
        private string _itemSubTitle;
        private ItemStatus _itemStatus;
        private IParent _parent;
        private ItemType _itemType;
        /// <summary>
        /// Starts as Unknown until a constructor assigns a concrete list type.
        /// </summary>
        private ItemListType _itemListType = ItemListType.Unknown;
        private string _category = string.Empty;
        private string _categoryTooltip = string.Empty;
        private BitmapImage _itemImage;
        private string _imagePath = string.Empty;
        private string _itemPath = string.Empty;
        private ElementId _elementId;
        private string _uniqueId;
        private bool _isHarvestItem;
        private ElementId _typeId;
        private ElementId _viewportId;
        private string _parameterKey;
        private string _parameterValue;
        private bool _isInUse;
        private bool _isPlaceholder;
        private FamilySymbol _familySymbol;
        private HashSet<ElementId> _searchIds = new HashSet<ElementId>();
        /// <summary>
        /// Field initializers run for every constructor, including the copy constructor, so each
        /// item builds its own ItemListViewModel here. The copy constructor then overwrites it with
        /// the source's list.
        /// </summary>
        private ItemListViewModel _familyTypesViewModel = new ItemListViewModel(BrowserMode.ContentMode, RevitFileType.Project, false);
        /// <summary>
        /// Created fresh for each item. The copy constructor replaces it with the source's
        /// collection before Initialize runs, so both items end up with the same children.
        /// </summary>
        private ConcurrentObservableCollection<ItemViewModel> _children = new ConcurrentObservableCollection<ItemViewModel>();
        private bool _isEnabled = true;
        private Guid _ifcGuid = Guid.Empty;
        private List<ElementId> _instanceIds;
        private GroupType _groupType;
        private AssemblyType _assemblyType;
        private string _level = string.Empty;
        private int _instanceCount;
        private int _index;
        private BuiltInCategory _builtInCategory;
        private string _omniclassNumber = string.Empty;

        public class ItemViewModelElementIdComparer : IEqualityComparer<ItemViewModel>
        {
            /// <summary>
            /// Returns false whenever either side is null, even when both are. Otherwise it
            /// compares the ElementId values, so both items must have a non-null Id.
            /// </summary>
            public bool Equals(ItemViewModel x, ItemViewModel y)
            {
                if (x == null || y == null) return false;
                return x.Id.Equals(y.Id);
            }

            public int GetHashCode(ItemViewModel obj)
            {
                return obj.Id.GetHashCode() ^ obj.Id.GetHashCode();
            }
        }

        public class ItemViewModelParameterComparer : IEqualityComparer<ItemViewModel>
        {
            /// <summary>
            /// Both the key and the value must match. A null ParameterKey or ParameterValue on x
            /// throws instead of comparing as unequal.
            /// </summary>
            public bool Equals(ItemViewModel x, ItemViewModel y)
            {
                if (x == null || y == null) return false;
                return x.ParameterKey.Equals(y.ParameterKey) && x.ParameterValue.Equals(y.ParameterValue);
            }

            public int GetHashCode(ItemViewModel obj)
            {
                return obj.ParameterKey.GetHashCode() ^ obj.ParameterValue.GetHashCode();
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        ///     Set defaults
        /// </summary>
        public ItemViewModel()
        {
            // The loader calls OnGetImage with the item's ImagePath at the moment the value is
            // fetched, not at construction time.
            FastBitmap = new LazyProperty<object>(token => OnGetImage(ImagePath, token), null);
            // Must run after Children holds its collection, because the collection view is taken
            // from it.
            Initialize();
        }
        #endregion Constructors

        /// <summary>
        /// For Import Model
        /// </summary>
        public ItemViewModel(View view) : this()
        {
            ItemTitle = view.Name;
            ItemStatus = ItemStatus.None;
            // Any view that is not a template is classed as a legend here, with the matching
            // "Legends" category.
            ItemType = view.IsTemplate ? ItemType.ViewTemplate : ItemType.Legend;
            ItemListType = ItemListType.Views;
            Id = view.Id;
            // The alternate IFC GUID that Revit computes for the view is converted into a
            // System.Guid for IfcGuid.
            IfcGuid = ExporterIFCUtils.CreateAlternateGUID(view).FromIfcGUID();
            Category = view.IsTemplate ? "View Templates" : "Legends";
            CategoryTooltip = Category;
            UniqueId = view.UniqueId;
            Level = view.GenLevel?.Name ?? string.Empty;
            // Rebuilt with the same lambda the parameterless constructor already set, so the
            // result is unchanged.
            FastBitmap = new LazyProperty<object>(token => OnGetImage(ImagePath, token), null);
        }

        /// <summary>
        /// For Import Model
        /// </summary>
        public ItemViewModel(View view, ViewFamilyType viewType) : this()
        {
            ItemTitle = view.Title;
            ItemStatus = ItemStatus.None;
            ItemType = ItemType.View;
            ItemListType = ItemListType.Views;
            Id = view.Id;
            IfcGuid = ExporterIFCUtils.CreateAlternateGUID(view).FromIfcGUID();
            // Non-rendering family names are turned into plural category labels by text
            // replacement. For example, "Floor Plan" becomes "Floor Plans", and "3D View" becomes
            // "3D Views".
            Category = viewType.ViewFamily == ViewFamily.ImageView ? "Renderings" : viewType.FamilyName.Replace("View", "Views").Replace("Plan", "Plans");
            CategoryTooltip = Category;
            UniqueId = view.UniqueId;
            Level = view.GenLevel?.Name ?? string.Empty;
            FastBitmap = new LazyProperty<object>(token => OnGetImage(ImagePath, token), null);
        }

        /// <summary>
        /// For Import Model
        /// </summary>
        public ItemViewModel(ViewDrafting view, ViewFamilyType viewType) : this()
        {
            ItemTitle = view.Name;
            ItemStatus = ItemStatus.None;
            // Image-family views count as renderings; any other drafting-family type is classed as
            // a drafting view.
            ItemType = viewType.ViewFamily == ViewFamily.ImageView ? ItemType.Rendering : ItemType.DraftingView;
            ItemListType = ItemListType.Views;
            Id = view.Id;
            IfcGuid = ExporterIFCUtils.CreateAlternateGUID(view).FromIfcGUID();
            Category = viewType.ViewFamily == ViewFamily.ImageView ? "Renderings" : "Drafting Views";
            // Formatted from the enum name and the type name. For example, ViewFamily.Drafting
            // with the type name "Detail" gives "Drafting Views (Detail)".
            CategoryTooltip = $"{viewType.ViewFamily} Views ({viewType.Name})";
            UniqueId = view.UniqueId;
            Level = view.GenLevel?.Name ?? string.Empty;
            FastBitmap = new LazyProperty<object>(token => OnGetImage(ImagePath, token), null);
        }

        /// <summary>
        /// For Import Model
        /// </summary>
        public ItemViewModel(ViewSchedule schedule) : this()
        {
            ItemTitle = schedule.Name;
            ItemStatus = ItemStatus.None;
            ItemType = ItemType.Schedule;
            ItemListType = ItemListType.Schedules;
            Category = "Schedules";
            CategoryTooltip = Category;
            Id = schedule.Id;
            IfcGuid = ExporterIFCUtils.CreateAlternateGUID(schedule).FromIfcGUID();
            UniqueId = schedule.UniqueId;
            FastBitmap = new LazyProperty<object>(token => OnGetImage(ImagePath, token), null);
        }

        /// <summary>
        /// For Import Model
        /// </summary>
        public ItemViewModel(ViewSheet sheet) : this()
        {
            // Combines the number and the name. For example, sheet "A101" named "Ground Floor"
            // gives "A101 - Ground Floor", while ItemNumber keeps just "A101".
            ItemTitle = sheet.SheetNumber + " - " + sheet.Name;
            ItemNumber = sheet.SheetNumber;
            ItemType = ItemType.Sheet;
            ItemListType = ItemListType.Sheets;
            Id = sheet.Id;
            IfcGuid = ExporterIFCUtils.CreateAlternateGUID(sheet).FromIfcGUID();
            // Placeholder sheets are grouped apart from real sheets through both Category and
            // IsPlaceholder.
            Category = sheet.IsPlaceholder ? "Placeholders" : "Sheets";
            CategoryTooltip = Category;
            IsPlaceholder = sheet.IsPlaceholder;
            ItemStatus = ItemStatus.None;
            UniqueId = sheet.UniqueId;
            FastBitmap = new LazyProperty<object>(token => OnGetImage(ImagePath, token), null);
        }

        /// <summary>
        /// For Import Model
        /// </summary>
        public ItemViewModel(GroupType group) : this()
        {
            ItemTitle = group.Name;
            ItemStatus = ItemStatus.None;
            ItemType = ItemType.Group;
            ItemListType = ItemListType.Groups;
            Category = group.Category.Name;
            CategoryTooltip = Category;
            Id = group.Id;
            IfcGuid = ExporterIFCUtils.CreateAlternateGUID(group).FromIfcGUID();
            UniqueId = group.UniqueId;
            FastBitmap = new LazyProperty<object>(token => OnGetImage(ImagePath, token), null);
        }

        /// <summary>
        /// For Import Model
        /// </summary>
        public ItemViewModel(Material material) : this()
        {
            // Sets no UniqueId or ItemStatus and does not reassign FastBitmap. Those keep the
            // values from the parameterless constructor and the field defaults.
            ItemTitle = material.Name;
            ItemType = ItemType.Material;
            ItemListType = ItemListType.Materials;
            Category = material.Category.Name;
            CategoryTooltip = Category;
            Id = material.Id;
            IfcGuid = ExporterIFCUtils.CreateAlternateGUID(material).FromIfcGUID();
        }

        /// <summary>
        /// For Import Model
        /// </summary>
        public ItemViewModel(AssemblyType assembly) : this()
        {
            ItemTitle = assembly.Name;
            ItemStatus = ItemStatus.None;
            ItemType = ItemType.Assembly;
            ItemListType = ItemListType.Assemblies;
            Category = "Assemblies";
            CategoryTooltip = Category;
            Id = assembly.Id;
            IfcGuid = ExporterIFCUtils.CreateAlternateGUID(assembly).FromIfcGUID();
            UniqueId = assembly.UniqueId;
            FastBitmap = new LazyProperty<object>(token => OnGetImage(ImagePath, token), null);
        }

        /// <summary>
        ///     For Import Model
        /// </summary>
        public ItemViewModel(Family family, string category, BuiltInCategory builtInCategory) : this()
        {
            ItemTitle = family.Name;
            ItemListType = ItemListType.Families;
            ItemType = ItemType.Family;
            Id = family.Id;
            IfcGuid = ExporterIFCUtils.CreateAlternateGUID(family).FromIfcGUID();
            Category = category;
            CategoryTooltip = Category;
            BuiltInCategory = builtInCategory;
            UniqueId = family.UniqueId;
            // Null when the family has no OMNICLASS_CODE parameter, because of the
            // null-conditional call.
            OmniclassNumber = family.get_Parameter(BuiltInParameter.OMNICLASS_CODE)?.AsString();
            FastBitmap = new LazyProperty<object>(token => OnGetImage(ImagePath, token), null);
        }

        /// <summary>
        ///     For Import Model
        /// </summary>
        public ItemViewModel(FamilyType familyType, string category) : this()
        {
            // Built from a FamilyManager type with no element behind it, so Id, UniqueId and
            // IfcGuid keep their defaults of null, null and Guid.Empty.
            ItemTitle = familyType.Name;
            ItemType = ItemType.FamilyType;
            ItemListType = ItemListType.FamilyTypes;
            Category = category;
            CategoryTooltip = Category;
            FastBitmap = new LazyProperty<object>(token => OnGetImage(ImagePath, token), null);
        }

        /// <summary>
        ///     For Import Model
        /// </summary>
        public ItemViewModel(Element familyInstance, string category, string title) : this()
        {
            Id = familyInstance.Id;
            IfcGuid = ExporterIFCUtils.CreateAlternateGUID(familyInstance).FromIfcGUID();
            ItemTitle = title;
            ItemType = ItemType.FamilyType;
            ItemListType = ItemListType.Families;
            Category = category;
            CategoryTooltip = Category;
            // A 200 by 200 preview is attempted only when the element is an ElementType. For any
            // other element the cast yields null and ItemImage stays null.
            ItemImage = (familyInstance as ElementType)?.GetPreviewImage(new Size(200, 200)).ToBitmapImage();
            UniqueId = familyInstance.UniqueId;
            FastBitmap = new LazyProperty<object>(token => OnGetImage(ImagePath, token), null);
        }

        /// <summary>
        ///     For Import Model
        /// </summary>
        public ItemViewModel(FamilySymbol symbol) : this()
        {
            Id = symbol.Id;
            IfcGuid = ExporterIFCUtils.CreateAlternateGUID(symbol).FromIfcGUID();
            ItemTitle = symbol.Name;
            ItemType = ItemType.FamilyType;
            ItemListType = ItemListType.FamilyTypes;
            Category = "Types";
            CategoryTooltip = Category;
            TypeId = symbol.GetTypeId();
            FamilySymbol = symbol;
            // The category id's integer value is cast straight to the BuiltInCategory enum.
            BuiltInCategory = (BuiltInCategory)symbol.Family.FamilyCategory.Id.IntegerValue;
            UniqueId = symbol.UniqueId;
            FastBitmap = new LazyProperty<object>(token => OnGetImage(ImagePath, token), null);
        }

        /// <summary>
        ///     For Import Model
        ///     item for links
        /// </summary>
        public ItemViewModel(RevitLinkType element) : this()
        {
            Id = element.Id;
            // Links get no IFC-derived Guid. FastBitmap is not reassigned here, so it keeps the
            // loader from the parameterless constructor.
            IfcGuid = Guid.Empty;
            ItemTitle = element.Name;
            ItemType = ItemType.Links;
            ItemListType = ItemListType.Links;
            Category = "Revit Link";
            CategoryTooltip = Category;
            TypeId = element.GetTypeId();
            BuiltInCategory = BuiltInCategory.OST_RvtLinks;
            UniqueId = element.UniqueId;
        }

        /// <summary>
        ///     For Import Model
        ///     item for links
        /// </summary>
        public ItemViewModel(CADLinkType element) : this()
        {
            var isCADLink = false;
            // True only when Revit reports an external file reference for this type. Any exception
            // from the lookup leaves it false, so the type is then labelled a CAD import.
            try { isCADLink = ExternalFileUtils.GetExternalFileReference(element.Document, element.Id) != null; }
            catch
            {
                // ignored
            }

            Id = element.Id;
            IfcGuid = Guid.Empty;
            ItemTitle = element.Name;
            ItemType = ItemType.Links;
            ItemListType = ItemListType.Links;
            Category = isCADLink ? "CAD Link" : "CAD Import";
            CategoryTooltip = Category;
            TypeId = element.GetTypeId();
            // Recorded as OST_RvtLinks even though this is a CAD link type, the same value used
            // for Revit link types.
            BuiltInCategory = BuiltInCategory.OST_RvtLinks;
            UniqueId = element.UniqueId;
        }

        /// <summary>
        ///     For Import Model
        ///     item for links
        /// </summary>
        public ItemViewModel(ImportInstance importInstance) : this()
        {
            Id = importInstance.Id;
            IfcGuid = ExporterIFCUtils.CreateAlternateGUID(importInstance).FromIfcGUID();
            ItemTitle = importInstance.GetCategoryName();
            ItemType = ItemType.Links;
            ItemListType = ItemListType.Links;
            Category = "Imported Model";
            CategoryTooltip = Category;
            TypeId = importInstance.GetTypeId();
            BuiltInCategory = (BuiltInCategory)importInstance.Category.Id.IntegerValue;
            UniqueId = importInstance.UniqueId;
            FastBitmap = new LazyProperty<object>(token => OnGetImage(ImagePath, token), null);
        }

        /// <summary>
        ///     For Import Model
        ///     item for links
        /// </summary>
        public ItemViewModel(ImageType imageType) : this()
        {
            // Only the exact family name "Raster image" maps to "Image"; every other image type is
            // labelled "PDF".
            var imageCategory = imageType.FamilyName == "Raster image" ? "Image" : "PDF";
            var category = imageCategory;
            category = imageCategory;
            Id = imageType.Id;
            IfcGuid = ExporterIFCUtils.CreateAlternateGUID(imageType).FromIfcGUID();
            ItemTitle = imageType.Name;
            ItemType = ItemType.Links;
            ItemListType = ItemListType.Links;
            Category = category;
            CategoryTooltip = Category;
            TypeId = imageType.GetTypeId();
            BuiltInCategory = (BuiltInCategory)imageType.Category.Id.IntegerValue;
            UniqueId = imageType.UniqueId;
            FastBitmap = new LazyProperty<object>(token => OnGetImage(ImagePath, token), null);
        }

        /// <summary>
        ///     For Non Family Symbol ElementTypes
        /// </summary>
        public ItemViewModel(ElementType item, string category) : this()
        {
            Id = item.Id;
            IfcGuid = ExporterIFCUtils.CreateAlternateGUID(item).FromIfcGUID();
            // Joins the family and type names. For example, "Basic Wall" and "Generic 200" give
            // "Basic Wall : Generic 200". An empty family name gives " Generic 200", with a
            // leading space.
            var divider = string.IsNullOrEmpty(item.FamilyName) ? string.Empty : $"{item.FamilyName} :";
            ItemTitle = $"{divider} {item.Name}";
            ItemStatus = ItemStatus.None;
            ItemType = ItemType.SystemFamily;
            ItemListType = ItemListType.Families;
            Category = category;
            CategoryTooltip = Category;
            TypeId = item.GetTypeId();
            UniqueId = item.UniqueId;
            OmniclassNumber = item.get_Parameter(BuiltInParameter.OMNICLASS_CODE)?.AsString();
            // Only an exact FilledRegionType is matched, not a subclass. For it the title is the
            // bare type name and the category is forced to "Filled Regions". CategoryTooltip was
            // set earlier, so it still shows the category that was passed in.
            if (item.GetType() == typeof(FilledRegionType))
            {
                ItemTitle = item.Name;
                Category = "Filled Regions";
            }
            // Reads item.Category, so the element type must have a category for this line not to
            // throw.
            BuiltInCategory = (BuiltInCategory)item.Category.Id.IntegerValue;

            FastBitmap = new LazyProperty<object>(token => OnGetImage(ImagePath, token), null);
        }

        /// <summary>
        ///     For Import Model Copies
        /// </summary>
        public ItemViewModel(ItemViewModel instance) 
        {
            // Does not chain to the parameterless constructor. FastBitmap is taken from the
            // source, and Initialize is called at the end instead.
            BuiltInCategory = instance.BuiltInCategory;
            Category = instance.Category;
            CategoryTooltip = instance.CategoryTooltip;
            // The same collection instance is shared, so adding a child through either item
            // changes both. ChildrenListCollectionView then comes from the same default view.
            Children = instance.Children;
            CopiedIdMapping = instance.CopiedIdMapping;
            // This runs after CopiedIdMapping is shared, so it writes the source's id for the
            // active document, when it has one, back into the same shared dictionary.
            if (instance.TryGetCopiedId(out var copiedId))
                CurrentCopiedId = copiedId;
            InstanceIds = instance.InstanceIds;
            FamilySymbol = instance.FamilySymbol;
            // The source's lazy loader is reused. Its lambda captured the source item, so the
            // image is resolved from the source's ImagePath and ItemImage, not from this copy's.
            FastBitmap  = instance.FastBitmap;
            Id = instance.Id;
            IfcGuid = instance.IfcGuid;
            ImagePath = instance.ImagePath;
            InstanceCount = instance.InstanceCount;
            IsHarvestItem = instance.IsHarvestItem;
            IsInUse = instance.IsInUse;
            // IsVisibleResult, IsExpanded, IsEnabled, Index, IsPlaceholder, ItemNumber,
            // ViewportId's siblings GroupType and AssemblyType are not copied, and keep their
            // field or property defaults.
            IsVisible = instance.IsVisible;
            ItemImage = instance.ItemImage;
            ItemListType = instance.ItemListType;
            ItemPath = instance.ItemPath;
            ItemStatus = instance.ItemStatus;
            ItemSubTitle = instance.ItemSubTitle;
            ItemTitle = instance.ItemTitle;
            ItemType = instance.ItemType;
            ParameterKey = instance.ParameterKey;
            ParameterValue = instance.ParameterValue;
            Parent = instance.Parent;
            SearchIds = instance.SearchIds;
            SubItemList = instance.SubItemList;
            TypeId = instance.TypeId;
            UniqueId = instance.UniqueId;
            ViewportId = instance.ViewportId;
            Level = instance.Level;
            OmniclassNumber = instance.OmniclassNumber;
            Initialize();
        }

        private void Initialize()
        {
            // WPF hands back one shared default view per source collection, so items that share a
            // Children collection also share this view's sorting and filtering.
            ChildrenListCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(Children);
        }

        /// <summary>
        /// Does nothing in this class; it is a virtual hook that derived view models can override
        /// to fill a named property on demand.
        /// </summary>
        public virtual void InstantiateProperty(string propertyName,CultureInfo culture, SynchronizationContext callbackExecutionContext, CancellationToken token, bool skipWebProvider = false)
        {
        }

        /// <summary>
        /// Completes synchronously, since nothing is awaited. Cancellation is checked only on
        /// entry.
        /// </summary>
        internal async Task<object> OnGetImage(string imagePath, CancellationToken token = default)
        {
            if (token.IsCancellationRequested)
                return null;

            object result = null;
            // A non-empty path that passes the URL check is returned as a string, so the UI can
            // load it from there. Otherwise the in-memory preview is returned, and null when
            // neither is available.
            if (!string.IsNullOrEmpty(imagePath) && AVAIL.UI.Core.Helpers.Utils.IsValidURL(imagePath))
            {
                // Returns the ImagePath property rather than the parameter. Every loader in this
                // class passes ImagePath in, so the two match unless the path changes during the
                // call.
                result = ImagePath;
            }
            else if (ItemImage != null)
            {
                result = ItemImage;
            }
            return result;
        }
        public bool TryGetCopiedId(out ElementId elementId)
        {
            try
            {
                // Any failure while resolving the active document, such as having no open
                // document, falls into the catch and is reported as "not found".
                var title = RevitApp.UIApplication.ActiveUIDocument.Document.Title;

                return CopiedIdMapping.TryGetValue(title, out elementId);
            }
            catch
            {
                elementId = null;
                return false;
            }
        }

        /// <summary>
        /// Returns true when an existing entry for the active document was replaced, and false when
        /// a new entry was added or the active document could not be read. For example, with {"A":
        /// 5} and active document "A", UpdateMapping(7) leaves {"A": 7} and returns true. With
        /// active document "B" it adds "B" and returns false.
        /// </summary>
        public bool UpdateMapping(ElementId elementId)
        {
            var result = false;

            try
            {
                var title = RevitApp.UIApplication.ActiveUIDocument.Document.Title;

                result = TryGetCopiedId(out var _);
                if (result)
                {
                    // The old entry is removed first because Dictionary.Add throws on a duplicate
                    // key.
                    CopiedIdMapping.Remove(title);
                }

                CopiedIdMapping.Add(title, elementId);
            }
            catch
            {
                // ignored
            }

            return result;
        }

        /// <summary>
        /// Sets Exists only when the table has ParameterKey and that key's list contains
        /// ParameterValue; anything else sets None. For example, with {"Status": ["Approved"]}, a
        /// value of "Approved" gives Exists and "Draft" gives None. ParameterKey must not be null,
        /// because ContainsKey throws on a null key.
        /// </summary>
        public void SetItemStatus(Dictionary<string, List<string>> priravioParameters)
        {
            if (priravioParameters.ContainsKey(ParameterKey) && priravioParameters[ParameterKey].Contains(ParameterValue))
            {
                ItemStatus = ItemStatus.Exists;
                return;
            }

            ItemStatus = ItemStatus.None;
        }
    }
}
