/*
 * Holds the state of one content file shown in the browser's content mode: its path, size,
 * category, saved-in version and the flags that decide whether it can be loaded, opened or bulk
 * loaded. Initialize copies the path into OriginalFilepath and Locations and rebuilds
 * AvailParameters from ContentDto before handing on to the base class, so ContentDto must be set
 * first. SetItemFileInfo reads the saved-in year either from the running Revit, when the file is
 * already open there, or from the file header, and from that year derives Version,
 * IsVersionSupported, CanOpenFile and the list message. Revit document and view events drive
 * UpdateActiveDocumentMapping, which keeps a static list of detected element ids per document
 * title, shared by every instance, and marks items as existing again when a view is reactivated.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Avail.RevitPlugin.UI.Converters;
using Avail.RevitPlugin.UI.Helpers;
using Hydrogen.Net.Core.Models;
using AVAIL.Infrastructure.Interfaces;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Extensions;
using System.Linq;
using System.Windows;
using AVAIL.UI.Core.ViewModels;
using Parameter = Hydrogen.Net.Core.Models.Parameter;
using Location = Hydrogen.Net.Core.Models.Location;
using RevitTagGenerator.Extensions;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public class ContentModeViewModel : ModeViewModelBase
    {
        /// <summary>
        /// Each instance gets a fresh Id, starts disabled and is not a publisher item.
        /// </summary>
        public ContentModeViewModel()
        {
            Id = Guid.NewGuid();
            IsEnabled = false;
            IsPublisher = false;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so Id is assigned before IsPublisher is
        /// overridden.
        /// </summary>
        public ContentModeViewModel(bool isPublisher = false)
            : this()
        {
            IsPublisher = isPublisher;
        }

        #region Properties

        /// <summary>
        /// Source record whose Parameters feed AvailParameters; its setter raises no change
        /// notification, unlike most properties here.
        /// </summary>
        private PluginContentDTO _contentDto;
        private string _channel;
        private string _filepath;
        private string _originalFilepath;
        private string _filesize;
        private string _category;
        private string _version;
        private bool _isVersionSupported;
        private DateTime _dateAdded;
        private DateTime _dateModified;
        private string _notificationMessage;
        /// <summary>
        /// Starts true, so RequiresUpgrade stays false until a caller marks the item as not
        /// upgraded.
        /// </summary>
        private bool _isUpgraded = true;
        private bool _isPublisher;
        private bool _isViewingDisplayThis;
        private string _listItemMessage;
        private bool _hasTypeCatalog;
        private bool _fileAlreadyExists;
        private bool _canNavigateBack = true;
        private bool _isOpenInRevitUI;
        private bool _canBulkLoad;
        private bool _canOpenFile = true;
        private bool _isEnabled;
        /// <summary>
        /// Maps each parameter name to every value seen for it; BuildAvailParametersList refills
        /// this same instance in place.
        /// </summary>
        private Dictionary<string, List<string>> _availParameters = new Dictionary<string, List<string>>();
        /// <summary>
        /// Maps a source element id to the set of destination element ids recorded for it through
        /// TryAddNewItemMapping; this class never clears it.
        /// </summary>
        private readonly Dictionary<ElementId, HashSet<ElementId>> _elementIdMapping = new Dictionary<ElementId, HashSet<ElementId>>();

        public Dictionary<string, List<string>> AvailParameters
        {
            get { return _availParameters; }
            set { Set(ref _availParameters, value); }
        }

        public PluginContentDTO ContentDto
        {
            get { return _contentDto; }
            set
            {
                _contentDto = value;
            }
        }

        public string NotificationMessage
        {
            get { return _notificationMessage; }
            set { Set(ref _notificationMessage, value); }
        }

        public string ListItemMessage
        {
            get { return _listItemMessage; }
            set { Set(ref _listItemMessage, value); }
        }

        public bool IsUpgraded
        {
            get { return _isUpgraded; }
            set { Set(ref _isUpgraded, value); }
        }

        public bool HasTypeCatalog
        {
            get { return _hasTypeCatalog; }
            set { Set(ref _hasTypeCatalog, value); }
        }

        public bool FileAlreadyExists
        {
            get { return _fileAlreadyExists; }
            set { Set(ref _fileAlreadyExists, value); }
        }

        public bool CanNavigateBack
        {
            get { return _canNavigateBack; }
            set { Set(ref _canNavigateBack, value); }
        }

        public bool CanBulkLoad
        {
            get { return _canBulkLoad; }
            set { Set(ref _canBulkLoad, value); }
        }

        public bool CanOpenFile
        {
            get { return _canOpenFile; }
            set { Set(ref _canOpenFile, value); }
        }

        private Guid _id;
        private string _title;
        private IContent _content;
        private bool _hasError;
        private bool _isHarvestContent;
        private bool _isSelected;

        public Guid Id
        {
            get { return _id; }
            set { Set(ref _id, value); }
        }

        public string Title
        {
            get { return _title; }
            set { Set(ref _title, value); }
        }

        public IContent Content
        {
            get { return _content; }
            set { Set(ref _content, value); }
        }

        public bool HasError
        {
            get { return _hasError; }
            set { Set(ref _hasError, value); }
        }

        public bool IsHarvestContent
        {
            get { return _isHarvestContent; }
            set { Set(ref _isHarvestContent, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }

        /// <summary>
        /// Initialize sets this to a single location holding the current Filepath.
        /// </summary>
        public ILocation[] Locations { get; set; }

        /// <summary>
        /// The file path is a web address (http or https).
        /// </summary>
        public bool IsUrl => RevitApp.IsValidURL(Filepath);

        /// <summary>
        /// The file path is a path on disk or on the network rather than a web address.
        /// </summary>
        public bool IsFilePath => !string.IsNullOrEmpty(Filepath) && !IsUrl;

        /// <summary>
        /// A file path or a web address counts as accessible without checking it, as does a
        /// dynamic path.
        /// </summary>
        public bool IsFilePathAccessible()
        {
            // Because IsFilePath covers every non-empty path that is not a URL, any non-empty
            // Filepath passes here; an empty path passes only when Content reports a dynamic path.
            return IsFilePath || IsUrl || (Content != null && Content.IsDynamicPath);
        }

        public string Channel
        {
            get { return _channel; }
            set { Set(ref _channel, value); }
        }

        public bool IsPublisher
        {
            get { return _isPublisher; }
            private set { Set(ref _isPublisher, value); }
        }

        public bool IsViewingDisplayThis
        {
            get { return _isViewingDisplayThis; }
            set { Set(ref _isViewingDisplayThis, value); }
        }

        public bool IsOpenInRevitUI
        {
            get { return _isOpenInRevitUI; }
            set { Set(ref _isOpenInRevitUI, value); }
        }

        public bool IsSelectable
        {
            get
            {
                // Outside the Harvest tab every item is selectable; on the Harvest tab only when
                // Harvest holds exactly one item.
                return SelectedTab != TabContentType.Harvest || Harvest.Count() == 1;
            }
        }

        public string Filepath
        {
            get { return _filepath; }
            set { Set(ref _filepath, value); }
        }

        public string OriginalFilepath
        {
            get { return _originalFilepath; }
            set { Set(ref _originalFilepath, value); }
        }

        public string Filesize
        {
            get { return _filesize; }
            set { Set(ref _filesize, value); }
        }

        public string Category
        {
            get { return _category; }
            set { Set(ref _category, value); }
        }

        public string Version
        {
            get { return _version; }
            set { Set(ref _version, value); }
        }

        public bool IsVersionSupported
        {
            get { return _isVersionSupported; }
            set { Set(ref _isVersionSupported, value); }
        }

        public bool RequiresUpgrade
        {
            // True only for a file this Revit can read that is not yet upgraded; a file with
            // IsVersionSupported false never reports an upgrade, because it cannot be loaded at
            // all.
            get { return !IsUpgraded && IsVersionSupported; }
        }

        public string VersionLoadWarning
        {
            get
            {
                // Reads FileYear, so the text is only meaningful after SetItemFileInfo has run.
                return string.Format("The file cannot be loaded because it was saved in Revit {0}", FileYear);
            }
        }

        public string VersionOpenWarning
        {
            get
            {
                return string.Format("The file cannot be opened because it was saved in Revit {0}", FileYear);
            }
        }

        public DateTime DateAdded
        {
            get { return _dateAdded; }
            set { Set(ref _dateAdded, value); }
        }

        public DateTime DateModified
        {
            get { return _dateModified; }
            set { Set(ref _dateModified, value); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { Set(ref _isEnabled, value); }
        }

        #endregion

        #region Methods

        public void SetItemMessage()
        {
            // The message is written only for an unsupported version; a supported item keeps
            // whatever ListItemMessage it already had.
            if (!IsVersionSupported)
            {
                ListItemMessage = string.Format("The file cannot be loaded because it was saved in Revit {0}", FileYear);
            }
        }

        public override void Initialize(bool shouldReset = true, bool isPublisher = false)
        {
            // A full reset first snapshots the current Filepath as OriginalFilepath and as the
            // single location, switches to content mode, and only then calls the base initializer.
            // Without a reset only the parameter list is refreshed and base.Initialize is skipped.
            // isPublisher is only forwarded to the base; the IsPublisher property set in the
            // constructor is left as it was.
            if (shouldReset)
            {
                OriginalFilepath = Filepath;
                BrowserMode = BrowserMode.ContentMode;
                Locations = new ILocation[] { new Location { Value = Filepath } };
                BuildAvailParametersList();
                base.Initialize(shouldReset, isPublisher);
            }
            else
            {
                BuildAvailParametersList();
            }
        }

        public void BuildAvailParametersList()
        {
            try
            {
                // Repeated keys collect all their values: the pairs (Material, Steel) and
                // (Material, Wood) give Material -> [Steel, Wood].
                AvailParameters.Clear();
                foreach (var parameter in ContentDto.Parameters)
                {
                    if (!AvailParameters.ContainsKey(parameter.Key))
                    {
                        AvailParameters.Add(parameter.Key, new List<string> { parameter.Value });
                    }
                    else
                    {
                        AvailParameters[parameter.Key].Add(parameter.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                // A null ContentDto or Parameters, or any other failure, is logged and leaves
                // whatever entries were added before it; the detail-panel step below still runs.
                LOG.Error("Failed to extract AVAIL Parameters - ERROR", ex);
            }

            // ParametersViewModel is added to DetailItems at most once, and only when it has list
            // items; nothing here removes it again.
            ParametersViewModel.HasViewModes = false;
            if (ParametersViewModel.ListItems.Any() && !DetailItems.Contains(ParametersViewModel))
            {
                DetailItems.Add(ParametersViewModel);
            }
            LOG.Debug("DONE");
        }

        public void ResetExistingItems()
        {
            // Returns every item marked Exists to None; UpdateActiveDocumentMapping calls this
            // before items are re-marked for another document or view.
            foreach (var harvestItem in GetAllItems().Where(x=>x.ItemStatus == ItemStatus.Exists))
            {
                harvestItem.ItemStatus = ItemStatus.None;
            }
        }

        public HashSet<ElementId> TryFindItemMapping(ElementId elementId)
        {
            // An unknown id yields a new empty set that is not stored, so adding to it leaves the
            // mapping unchanged; a known id returns the stored set itself.
            if (!_elementIdMapping.ContainsKey(elementId))
            {
                return new HashSet<ElementId>();
            }
            return _elementIdMapping[elementId];
        }

        public void TryAddNewItemMapping(ElementId sourceItem, ElementId destinationItem)
        {
            // Creates the set on first use and also replaces a null entry, so the final Add always
            // has a set; because it is a HashSet, a repeated destination is kept only once.
            if (!_elementIdMapping.ContainsKey(sourceItem))
            {
                _elementIdMapping.Add(sourceItem, new HashSet<ElementId>());
            }
            else
            {
                if (_elementIdMapping[sourceItem] == null)
                {
                    _elementIdMapping[sourceItem] = new HashSet<ElementId>();
                }
            }

            _elementIdMapping[sourceItem].Add(destinationItem);
        }

        /// <summary>
        /// Static, so every ContentModeViewModel shares one mapping keyed by document title; two
        /// documents with the same title share one entry.
        /// </summary>
        public static Dictionary<string, List<ElementId>> ActiveDocumentMapping { get; set; } = new Dictionary<string, List<ElementId>>();

        public bool ContainsDocument(string documentTitle)
        {
            return ActiveDocumentMapping.ContainsKey(documentTitle);
        }

        public void UpdateActiveDocumentMapping(Document document, RevitEvent documentEvent)
        {
            // Events that arrive while IsBusy is set change neither the mapping nor any item
            // status.
            if (IsBusy)
            {
                return;
            }

            // idsToFind is the list stored for this title before the event; detectedElementIds
            // snapshots the ids of items marked Exists before any reset below. The ViewActivated
            // branch reads the former, and the opening and activating branches store the latter.
            var hasDocumentMapping = ActiveDocumentMapping.TryGetValue(document.Title, out List<ElementId> idsToFind);
            List<ElementId> detectedElementIds = GetAllItems().Where(x => x.ItemStatus == ItemStatus.Exists)
                .Select(x => x.Id).ToList() ?? new List<ElementId>();

            switch (documentEvent)
            {
                // Stores the currently detected ids under this document's title, replacing any
                // earlier list for it.
                case RevitEvent.DocumentOpening:
                    if (hasDocumentMapping)
                    {
                        // reset list
                        ActiveDocumentMapping[document.Title].Clear();
                        ActiveDocumentMapping[document.Title] = detectedElementIds;
                    }
                    else
                    {
                        ActiveDocumentMapping.Add(document.Title, detectedElementIds);
                    }
                    break;
                // Clears every Exists status and leaves this title with an empty list.
                case RevitEvent.DocumentOpened:
                    ResetExistingItems();
                    if (hasDocumentMapping)
                    {
                        ActiveDocumentMapping[document.Title].Clear();
                    }
                    else
                    {
                        ActiveDocumentMapping.Add(document.Title, new List<ElementId>());
                    }
                    break;
                // A known title is dropped from the mapping; for an unknown title only the item
                // statuses are cleared.
                case RevitEvent.DocumentClosing:
                    if (hasDocumentMapping)
                    {
                        ActiveDocumentMapping.Remove(document.Title);
                    }
                    else
                    {
                        ResetExistingItems();
                    }
                    break;
                // Same handling as DocumentOpening: the detected ids replace any stored list for
                // this title.
                case RevitEvent.ViewActivating:
                    if (hasDocumentMapping)
                    {
                        // reset list
                        ActiveDocumentMapping[document.Title].Clear();
                        ActiveDocumentMapping[document.Title] = detectedElementIds;
                    }
                    else
                    {
                        ActiveDocumentMapping.Add(document.Title, detectedElementIds);
                    }
                    break;
                // Clears every status, then re-marks as Exists each item whose Id is in the list
                // stored for this title, so returning to a view restores what was detected there.
                // For example, a stored list [101, 205] marks only those two items. An unknown
                // title instead stores the ids that were detected before the reset.
                case RevitEvent.ViewActivated:
                    ResetExistingItems();
                    if (hasDocumentMapping)
                    {
                        // update view
                        var allItems = GetAllItems();
                        var itemsModified = allItems.Where(x => idsToFind.Contains(x.Id)).ToList();
                        itemsModified.ForEach(x=> x.ItemStatus = ItemStatus.Exists);
                    }
                    else
                    {
                        ActiveDocumentMapping.Add(document.Title, detectedElementIds);
                    }

                    break;
                // Any other event only clears the Exists statuses and leaves the mapping
                // unchanged.
                default:
                    ResetExistingItems();
                    break;
            }
        }

        public List<ItemViewModel> GetSelectedItemTypeList()
        {
            // Picks the items to act on for the current tab. On Views, Sheets and Schedules, a
            // list holding one item is used whole even when nothing is selected; otherwise only
            // the selection is used. Placeholder sheets are dropped, and any tab not handled below
            // returns null.
            List<ItemViewModel> selectedList = null;
            if (SelectedTab == TabContentType.Views)
            {
                if (Views.ListItems.Count == 1)
                {
                    selectedList = Views.ListItems.Cast<ItemViewModel>().ToList();
                }
                else
                {
                    selectedList = Views.SelectedListItems.Cast<ItemViewModel>().ToList();
                }
            }

            if (SelectedTab == TabContentType.ViewsOnSheets)
            {
                // Requires at least one selected sheet; only the selected sub-items of the first
                // selected sheet are used.
                selectedList = ((Sheets.SelectedListItems[0] as ItemViewModel).SubItemList.SelectedListItems).Cast<ItemViewModel>().ToList();
            }

            if (SelectedTab == TabContentType.Sheets)
            {
                selectedList = (Sheets.ListItems.Count == 1 ? Sheets.ListItems.Cast<ItemViewModel>() : Sheets.SelectedListItems.Cast<ItemViewModel>())
                    .Where(x => !x.IsPlaceholder).ToList();
            }

            if (SelectedTab == TabContentType.Schedules)
            {
                if (Schedules.ListItems.Count == 1)
                {
                    selectedList = Schedules.ListItems.Cast<ItemViewModel>().ToList();
                }
                else
                    selectedList = Schedules.SelectedListItems.Cast<ItemViewModel>().ToList();
            }

            // Harvest combines the selections of all three lists in the order views, sheets,
            // schedules, without the single-item shortcut.
            if (SelectedTab == TabContentType.Harvest)
            {
                selectedList = new List<ItemViewModel>();
                selectedList.AddRange(Views.SelectedListItems.Cast<ItemViewModel>());
                selectedList.AddRange(Sheets.SelectedListItems.Cast<ItemViewModel>().Where(s=>!s.IsPlaceholder));
                selectedList.AddRange(Schedules.SelectedListItems.Cast<ItemViewModel>());
            }


            return selectedList;
        }

        /// <summary>
        /// Prefix for item labels: Views and ViewsOnSheets share the drafting view label, and
        /// Harvest and any other tab get an empty prefix.
        /// </summary>
        public string GetItemType()
        {
            switch (SelectedTab)
            {
                case TabContentType.Views:
                    return "Drafting View: ";
                case TabContentType.ViewsOnSheets:
                    return "Drafting View: ";
                case TabContentType.Sheets:
                    return "Sheet: ";
                case TabContentType.Schedules:
                    return "Schedule: ";
                default:
                    return "";
            }
        }

        public void SetItemFileInfo(UIApplication application)
        {
            // The DateAdded year is the fallback when no year is detected: with no four-digit
            // number in the header text, an item added in 2021 gets FileYear 2021, while Version
            // still shows the 2009-or-earlier label.
            var dateInt = DateAdded.Year;
            try
            {
                var revitItemSavedIn = "Autodesk Revit 2009 or Earlier";
                var detectedYear = "2009";

                // test if file is currently open
                if (application.GetOpenDocument(out Document openDocument, x => x.PathName == Filepath))
                {
                    dateInt = Convert.ToInt32(application.Application.VersionNumber);
                    revitItemSavedIn = $"Autodesk Revit {dateInt}";
                }
                else
                {
                    ContentModeListViewModel.TouchFiles(new[] { this });
                    var savedInString = GetSavedInVersion();

                    // The first run of four digits in the saved-in text becomes the year, so
                    // "Autodesk Revit 2019" gives 2019 and that text becomes Version.
                    var regex = new Regex(@"\d{4}");
                    var match = regex.Match(savedInString);
                    if (match.Success)
                    {
                        revitItemSavedIn = savedInString;
                        detectedYear = match.Value;

                        if (string.IsNullOrEmpty(revitItemSavedIn) || string.IsNullOrEmpty(detectedYear))
                        {
                            revitItemSavedIn = "Autodesk Revit 2009 or Earlier";
                            detectedYear = "2009";
                        }
                        else
                            int.TryParse(detectedYear, out dateInt);
                    }
                }

                // Templates get a label built from FileYear; every other file type shows the
                // saved-in text directly.
                FileYear = dateInt;
                switch (FileType)
                {
                    case RevitFileType.ProjectTemplate:
                        Version = $"Revit Project Template {FileYear}";
                        break;
                    case RevitFileType.FamilyTemplate:
                        Version = $"Revit Family Template {FileYear}";
                        break;
                    default:
                        Version = revitItemSavedIn;
                        break;
                }

                // A family counts as having a type catalog when a .txt file with the same name
                // sits beside it, e.g. Door.rfa and Door.txt.
                HasTypeCatalog = FileType == RevitFileType.Family && System.IO.File.Exists(Filepath.Replace(".rfa", ".txt"));
                // Supported means saved in the running Revit version or earlier: a 2022 file under
                // Revit 2021 is unsupported, cannot be opened and gets the load warning as its
                // message.
                IsVersionSupported = FileYear <= int.Parse(application.Application.VersionNumber);
                CanOpenFile = IsVersionSupported;
                if (!IsVersionSupported)
                {
                    ListItemMessage = string.Format("The file cannot be loaded because it was saved in Revit {0}", FileYear);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and sets the old-version label; flags assigned before
                // the failure keep their new values, and later ones keep their previous values.
                LOG.Error("Error occurred reading file: " + Filepath + " - ERROR ", ex);
                Version = "Autodesk Revit 2009 or Earlier";
            }
        }

        /// <summary>
        /// Tries Revit's own BasicFileInfo first and the plugin's reader only if that throws; when
        /// both fail, or the second returns null, the 2009-or-earlier label is returned.
        /// </summary>
        private string GetSavedInVersion()
        {
            var success = false;
            var savedIn = "Autodesk Revit 2009 or Earlier";
            try
            {
                savedIn = Autodesk.Revit.DB.BasicFileInfo.Extract(Filepath).Format;
                success = true;
            }
            catch (Exception ex)
            {
                LOG.Warn("Unable to extract file info: " + Filepath + " - ERROR ", ex);
            }

            if (success) return savedIn;
            try
            {
                var info = Avail.RevitPlugin.UI.Helpers.BasicFileInfo.Extract(Filepath);

                if (info != null)
                {
                    savedIn = BasicFileInfoExtensions.ToString(info.Version);
                }
            }
            catch (Exception ex)
            {
                LOG.Warn("Error occurred extracting 2019 file info: " + Filepath + " - ERROR ", ex);
            }

            return savedIn;
        }

        /// <summary>
        /// Looks in the document, through GetModelFamily, for a family named Filename without its
        /// extension, so Door.rfa matches a family named Door. A match sets FileAlreadyExists and
        /// clears the item message. An exception is logged and leaves FileAlreadyExists unchanged.
        /// </summary>
        public void CheckForExistingFile(Document document)
        {
            LOG.Debug(Filepath);
            try
            {
                var family = document.GetModelFamily(e => e.Name.Equals(System.IO.Path.GetFileNameWithoutExtension(Filename)));
                FileAlreadyExists = family != null;
                if (FileAlreadyExists)
                {
                    ListItemMessage = string.Empty;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        #endregion
    }
}
