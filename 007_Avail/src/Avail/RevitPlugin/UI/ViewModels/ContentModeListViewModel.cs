/*
 * Builds the list of files shown in a content-mode window inside Revit and keeps that window in
 * step with the list. InitializeContent groups incoming DTOs by file path and turns
 * metadata-tagged DTOs into harvest rows. It then reuses the view model registered in
 * RevitApp.ContentModeDocuments for that path, or creates one, and resolves its path, type and
 * file info. Finally it matches harvest rows to the files and to elements of the active document.
 * UpdateUI derives ViewType from whatever the list holds at that moment. ShowContentWindow creates
 * the window, and its Closing handler saves the window's placement and empties the list;
 * TouchFiles hands files not found locally to a helper process.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Autodesk.Revit.UI;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.UI.Controls;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Presenters;
using Avail.RevitPlugin.UI.Properties;
using Avail.RevitPlugin.UI.Views;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.UI.Core.Controls;
using static AVAIL.UI.Core.Events.AvailEvents;
using AVAIL.UI.Core.ViewModels;
using Hydrogen.Net.Core.Models;

namespace Avail.RevitPlugin.UI.ViewModels
{
    /// <summary>
    /// View model behind the content-mode list and its window. It owns the file items, the harvest
    /// rows, the window instance and the flags the view binds to.
    /// </summary>
    public class ContentModeListViewModel : ViewModelBase
    {
        /// <summary>
        /// One entry per listed file. Entries are disposed by ClearListItems, but the same
        /// instances can be reused later through RevitApp.ContentModeDocuments.
        /// </summary>
        private ConcurrentObservableCollection<ContentModeViewModel> _availListItems = new ConcurrentObservableCollection<ContentModeViewModel>();
        private ContentModeViewModel _selectedListItem;
        private IList _selectedListItems;
        private DataViewType _viewType;
        private string _channel;
        private bool _isContentBusy;
        private bool _isConnected;
        private bool _isLocked;
        private bool _canBulkLoad;
        private bool _isViewingDetail;
        private bool _isEmpty;
        private bool _isBusyLoadingContentView;
        private bool _showHarvestList;
        private ContentModePresenter _contentModePresenter;
        /// <summary>
        /// Placement of the window, copied back from the window when it closes.
        /// </summary>
        private Point _position;
        private Size _size;
        private string _screenName;
        private bool _isContentModeToggleChecked;
        private bool _isContentModeWindowOpen;
        /// <summary>
        /// The current window instance. It is not reset to null on close, so
        /// IsContentModeWindowOpen, not this field, decides whether ShowContentWindow builds a new
        /// window.
        /// </summary>
        private ContentModeWindow _contentModeWindow;
        /// <summary>
        /// Harvest rows. Each row is tied to its file only through ParentFilePath, which must equal
        /// the file's ContentDto.Filepath or, for placeholder rows, its resolved Filepath.
        /// </summary>
        private ConcurrentObservableCollection<HarvestItemViewModel> _harvestItems = new ConcurrentObservableCollection<HarvestItemViewModel>();

        public ContentModePresenter ContentModePresenter
        {
            get => _contentModePresenter;
            set => _contentModePresenter = value;
        }

        public ConcurrentObservableCollection<ContentModeViewModel> AvailListItems
        {
            get => _availListItems;
            set => Set(ref _availListItems, value, nameof(AvailListItems));
        }

        public ConcurrentObservableCollection<HarvestItemViewModel> HarvestListItems
        {
            get => _harvestItems;
            set => Set(ref _harvestItems, value, nameof(HarvestListItems));
        }

        public bool ShowHarvestList
        {
            get => _showHarvestList;
            set => Set(ref _showHarvestList, value, nameof(ShowHarvestList));
        }

        public bool IsContentModeToggleChecked
        {
            get => _isContentModeToggleChecked;
            set => Set(ref _isContentModeToggleChecked, value, nameof(IsContentModeToggleChecked));
        }

        public IList SelectedListItems
        {
            get
            {
                // Computed on each read from every item's IsSelected flag and returned as a new
                // list, so edits to the returned list do not change the selection.
                return AvailListItems.Where(x => x.IsSelected).ToList();
            }
            set => Set(ref _selectedListItems, value, nameof(SelectedListItems));
        }

        /// <summary>
        /// The selected ListItem in the ContentMode List.
        /// </summary>
        public ContentModeViewModel SelectedListItem
        {
            get => _selectedListItem;
            set => Set(ref _selectedListItem, value, nameof(SelectedListItem));
        }

        /// <summary>
        /// The AVAIL Channel.
        /// </summary>
        public string Channel
        {
            get => _channel;
            set => Set(ref _channel, value, nameof(Channel));
        }

        /// <summary>
        /// Indicates if the list of content is making a request.
        /// </summary>
        public bool IsContentBusy
        {
            get => _isContentBusy;
            set => Set(ref _isContentBusy, value, nameof(IsContentBusy));
        }

        public bool IsConnected
        {
            get => _isConnected;
            set => Set(ref _isConnected, value, nameof(IsConnected));
        }

        public DataViewType ViewType
        {
            get => _viewType;
            set => Set(ref _viewType, value, nameof(ViewType));
        }

        public bool IsLocked
        {
            get => _isLocked;
            set => Set(ref _isLocked, value, nameof(IsLocked));
        }

        public bool IsLicensed => true;

        public bool CanBulkLoad
        {
            get => _canBulkLoad;
            set => Set(ref _canBulkLoad, value, nameof(CanBulkLoad));
        }

        public bool IsViewingDetail
        {
            get => _isViewingDetail;
            set => Set(ref _isViewingDetail, value, nameof(IsViewingDetail));
        }

        /// <summary>
        /// No content is listed.
        /// </summary>
        public bool IsEmpty
        {
            get => _isEmpty;
            set => Set(ref _isEmpty, value, nameof(IsEmpty));
        }

        public bool IsBusyLoadingContentView
        {
            get => _isBusyLoadingContentView;
            set => Set(ref _isBusyLoadingContentView, value, nameof(IsBusyLoadingContentView));
        }

        public Point Position
        {
            get => _position;
            set => Set(ref _position, value, nameof(Position));
        }

        public Size Size
        {
            get => _size;
            set => Set(ref _size, value, nameof(Size));
        }

        public string ScreenName
        {
            get => _screenName;
            set => Set(ref _screenName, value, nameof(ScreenName));
        }

        public IAddinService AddinService { get; set; }

        public bool IsContentModeWindowOpen
        {
            get => _isContentModeWindowOpen;
            set => Set(ref _isContentModeWindowOpen, value, nameof(IsContentModeWindowOpen));
        }

        /// <summary>
        /// Picks ViewType from the list's contents. With two or more items the result is Bulk if
        /// any item can bulk load, and MultipleFamilies otherwise. A single project item gives
        /// GooBook if it is harvest content, or SingleProject if not. When the list is empty, or
        /// the single item is RPC without bulk load or is some other type, ViewType keeps its
        /// previous value.
        /// </summary>
        public void UpdateUI()
        {
            if (AvailListItems.Count > 1)
            {
                ViewType = AvailListItems.Where(x => x.CanBulkLoad).Any() ? DataViewType.Bulk : DataViewType.MultipleFamilies;
            }
            else
            {
                ContentModeViewModel item = AvailListItems.FirstOrDefault();
                if (item?.FileType == RevitFileType.Family)
                {
                    ViewType = DataViewType.SingleFamily;
                }
                else if (item?.FileType == RevitFileType.Project)
                {
                    ViewType = item.IsHarvestContent ? DataViewType.GooBook : DataViewType.SingleProject;
                }
                else if (item?.FileType == RevitFileType.ProjectTemplate)
                {
                    ViewType = DataViewType.ProjectTemplate;
                }
                else if (item?.FileType == RevitFileType.FamilyTemplate)
                {
                    ViewType = DataViewType.FamilyTemplate;
                }
                else if (item?.FileType == RevitFileType.RPC && item.CanBulkLoad)
                {
                    ViewType = DataViewType.Bulk;
                }
            }

            // The window is refreshed before IsEmpty is recomputed and before the final change
            // notification.
            RefreshWindow();

            IsEmpty = !AvailListItems.Any();

            NotifyChanges();
        }

        /// <summary>
        /// Only refreshes while the open flag is set. A null window is tolerated.
        /// </summary>
        public void RefreshWindow()
        {
            if (IsContentModeWindowOpen)
            {
                _contentModeWindow?.UpdateWindow();
            }
        }

        /// <summary>
        /// Changes the visibility of the Content Mode Window.
        /// </summary>
        /// <param name="view">The ContentMode View containing the content list.</param>
        public void ShowContentWindow(ContentModeListView view)
        {
            // Only one window is shown at a time. If the flag says open and an instance exists,
            // nothing happens; in any other case a new window is built and shown.
            try
            {
                if (IsContentModeWindowOpen)
                {
                    if (_contentModeWindow != null)
                    {
                        return;
                    }
                }

                _contentModeWindow =
                    new ContentModeWindow(view, this);

                // When the window closes, its placement is copied back and the popup handle is
                // reset. The list and selection are emptied and open documents are closed. A
                // failure during the cleanup is logged and does not stop the window from closing.
                _contentModeWindow.Closing += (sender, e) =>
                {
                    if (sender is ContentModeWindow window)
                    {
                        Position = window.Position;
                        Size = window.Size;
                        ScreenName = window.ScreenName;
                        RevitMessage.AVAILPopupWindow = IntPtr.Zero;
                        IsContentModeWindowOpen = false;

                        try
                        {
                            AvailListItems.Clear();
                            SelectedListItem = null;
                            RevitApp.CloseAllDocuments();
                        }
                        catch (Exception ex)
                        {
                            LOG.Error(ex);
                        }
                    }
                };

                // The native handle is re-read on every activation, so
                // RevitMessage.AVAILPopupWindow holds the handle of this window while it is open
                // and is zero after it closes.
                _contentModeWindow.Activated += (sender, e) =>
                {
                    if (sender is ContentModeWindow window)
                    {
                        RevitMessage.AVAILPopupWindow = new WindowInteropHelper(window).Handle;
                    }
                };
                _contentModeWindow.Show();
                // The flag is set only after Show returns. If construction or Show throws, the
                // error is logged and the flag stays false.
                IsContentModeWindowOpen = true;
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Closes the ContentModeWindow and clears all listed items.
        /// </summary>
        public void CloseContentWindow()
        {
            // Close raises the Closing handler set in ShowContentWindow, which resets the flag and
            // clears the list. CloseAllDocuments is called again here after Close returns. Nothing
            // happens when the flag is false or no instance exists.
            if (_isContentModeWindowOpen)
            {
                if (_contentModeWindow != null)
                {
                    try
                    {
                        _contentModeWindow?.Close();
                        RevitApp.CloseAllDocuments();
                    }
                    catch (Exception ex)
                    {
                        LOG.Error(ex);
                    }
                }
            }
        }

        /// <summary>
        /// The selection is cleared before the items are disposed, so SelectedListItem never refers
        /// to a disposed item. Each item is disposed, then the list is emptied. Any exception from
        /// Clear is discarded, and change notification runs in every case.
        /// </summary>
        public void ClearListItems()
        {
            SelectedListItem = null;

            foreach (ContentModeViewModel item in AvailListItems)
            {
                item.Dispose();
            }

            try
            {
                AvailListItems.Clear();
            }
            catch
            {
            }
            finally
            {
                NotifyChanges();
            }
        }

        /// <summary>
        /// Rebuilds both lists from content and returns false only when a .lnk shortcut resolves to
        /// a non-Revit file. That early return leaves later groups unprocessed and skips harvest
        /// reconciliation. shouldClear starts true. It becomes false only when the single item
        /// already listed has the same path as an incoming group. Example: a.rvt is listed and
        /// a.rvt arrives again, so the reused view model keeps its DetailItems. Creating any new
        /// view model sets it back to true.
        /// </summary>
        public bool InitializeContent(UIApplication application, List<PluginContentDTO> content, bool canAddTags, out bool shouldClear)
        {
            // GroupBy is deferred: each enumeration below regroups content by Filepath as the DTOs
            // stand at that moment, including paths changed while the loop runs.
            IEnumerable<IGrouping<string, PluginContentDTO>> groupedItems = content.GroupBy<PluginContentDTO, string>(x => x.Filepath);
            shouldClear = true;

            // Harvest rows never carry over between calls; they are rebuilt from the incoming
            // DTOs.
            HarvestListItems.Clear();
            ShowHarvestList = false;

            // The path comparison is made only when exactly one item is listed, and it must happen
            // before ClearListItems empties the list.
            if (AvailListItems.Count == 1)
            {
                IEnumerator<IGrouping<string, PluginContentDTO>> enumerator = groupedItems.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        var item = enumerator.Current;
                        if (AvailListItems.Any(x => x.Filepath == item.Key))
                        {
                            shouldClear = false;
                        }
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator;
                    if (disposable != null)
                        disposable.Dispose();
                }
            }

            // Existing items are disposed and removed. A reused view model comes from
            // RevitApp.ContentModeDocuments, not from this list.
            ClearListItems();

            IEnumerator<IGrouping<string, PluginContentDTO>> enumer = groupedItems.GetEnumerator();

            while (enumer.MoveNext())
            {
                ContentModeViewModel vm;

                IGrouping<string, PluginContentDTO> item = enumer.Current;

                var detailsItemsToAdd = new List<HarvestItemViewModel>();
                var sheetPath = item.Key;

                // Collects the parsed parameters of every DTO in the group. They later become the
                // parameter list of the group's first DTO.
                var parameters = new HashSet<Parameter>();

                foreach (PluginContentDTO pluginContentDto in item.ToList())
                {
                    // Returns a row only for DTOs whose metadata marks them as harvest content,
                    // and sets IsHarvestContent on such a DTO.
                    HarvestItemViewModel tempHarvestItem = AddHarvestDataAsync(pluginContentDto);

                    if (tempHarvestItem != null)
                    {
                        detailsItemsToAdd.Add(tempHarvestItem);

                        // Adds two "Display This" entries, the unique id and then the title,
                        // followed by a thumbnail entry. ParsedParameters keys the thumbnail by
                        // the display value only when exactly one value is present. That happens,
                        // for example, when the unique id is null and is skipped.
                        pluginContentDto.Parameters.Add(new Parameter()
                        {
                            Key = "Display This",
                            Value = tempHarvestItem.UniqueId
                        });

                        pluginContentDto.Parameters.Add(new Parameter()
                        {
                            Key = "Display This",
                            Value = tempHarvestItem.Title
                        });

                        pluginContentDto.Parameters.Add(new Parameter()
                        {
                            Key = "VirtualThumbnail",
                            Value = tempHarvestItem.ImagePath
                        });
                    }

                    var pluginParameters = ParsedParameters(pluginContentDto.Parameters);
                    parameters.UnionWith(pluginParameters);
                }

                // Each harvest row found in this group is tagged with the group key and added to
                // the visible harvest list, which then becomes visible.
                if (detailsItemsToAdd.Any())
                {
                    foreach (var harvestItem in detailsItemsToAdd)
                    {
                        // Rows are tied to their file by the group key until the file's path is
                        // normalized below. Rows added later for files with no harvest data use
                        // the resolved vm.Filepath instead.
                        harvestItem.ParentFilePath = sheetPath;
                        HarvestListItems.Add(harvestItem);
                    }

                    ShowHarvestList = true;
                }

                // The group's first DTO stands for the whole file. Its path is normalized and its
                // parameters are replaced by the merged set.
                PluginContentDTO primaryItemDto = item.First();

                // With an empty group key, the content's index path is used as the file path
                // instead.
                if (string.IsNullOrEmpty(sheetPath) && primaryItemDto.Content != null)
                {
                    primaryItemDto.Filepath = primaryItemDto.Content.IndexPath;
                }

                // Only the extension is lowercased: C:\X\Wall.RFA becomes C:\X\Wall.rfa. A null
                // path stays null and is caught by the test below.
                primaryItemDto.Filepath = Path.ChangeExtension(primaryItemDto.Filepath, Path.GetExtension(primaryItemDto.Filepath)?.ToLowerInvariant());

                // Groups with no path, or with a URL path, are skipped. An error is published only
                // when harvest content with an empty path is the only group. Harvest rows already
                // added for a skipped group stay in the list under the group key.
                if (string.IsNullOrEmpty(primaryItemDto.Filepath) || Autodesk.Revit.DB.BasicFileInfo.IsValidURL(primaryItemDto.Filepath))
                {
                    if (primaryItemDto.IsHarvestContent && string.IsNullOrEmpty(primaryItemDto.Filepath) && groupedItems.Count() == 1)
                    {
                        var errorEventArgs = new AVAIL.UI.Core.Events.AvailEvents.ErrorEventArgs()
                        {
                            IsFatal = false,
                            CallStatus = new CallStatus("E0000009", "Unable to access source file.")
                        };

                        EventAggregator.GetEvent<ErrorEvent>().Publish(errorEventArgs);
                    }

                    continue;
                }

                // The merged parameters of all DTOs in the group replace the first DTO's own list.
                primaryItemDto.Parameters = parameters.ToList();

                // Rows are retagged with the normalized path so that the ContentDto.Filepath match
                // further down finds them.
                foreach (var harvestItem in detailsItemsToAdd)
                {
                    harvestItem.ParentFilePath = primaryItemDto.Filepath;
                }

                // When nothing matches, the default pair has a null Value, which selects the
                // new-view-model branch.
                var keyValuePair = RevitApp.ContentModeDocuments
                    .FirstOrDefault(x => x.Value.Filepath == primaryItemDto.Filepath);

                var dateOpened = keyValuePair.Key;
                if (keyValuePair.Value != null)
                {
                    vm = keyValuePair.Value;
                    vm.ContentDto = primaryItemDto;
                    vm.Channel = Channel;
                    if (application.ActiveUIDocument != null)
                    {
                        // The reused item is checked against the active document only when a
                        // document is active.
                        vm.CheckForExistingFile(application.ActiveUIDocument.Document);
                    }

                    if (shouldClear)
                    {
                        // A reused item keeps its detail items only when the file was already the
                        // single listed item.
                        vm.DetailItems.Clear();
                    }

                    // The entry is removed and re-added instead of updated, because the key is the
                    // date opened. A key already taken within the same clock tick is moved on by
                    // one tick.
                    RevitApp.ContentModeDocuments.Remove(dateOpened);
                    var dateUsed = DateTime.Now;
                    while (RevitApp.ContentModeDocuments.ContainsKey(dateUsed))
                    {
                        dateUsed = dateUsed.AddTicks(1);
                    }
                    RevitApp.ContentModeDocuments.Add(dateUsed, vm);
                }
                else
                {
                    vm = new ContentModeViewModel(canAddTags)
                    {
                        Channel = Channel,
                        ContentDto = primaryItemDto
                    };

                    // From here on every later group also initializes with shouldClear true.
                    shouldClear = true;
                }

                List<PluginContentDTO> pluginContentDtos = item.ToList();
                // The file counts as harvest content if any DTO in its group is.
                vm.IsHarvestContent = pluginContentDtos.Any(x => x.IsHarvestContent);

                // The test is case-sensitive, but the extension was lowercased above, so a .LNK
                // shortcut also matches. The shortcut's target must contain a Revit file
                // extension. Otherwise the method returns false at once, and the view model is not
                // added.
                if (primaryItemDto.Filepath.EndsWith(".lnk"))
                {
                    vm.Filepath = RevitHelper.GetShortcutTargetFile(primaryItemDto.Filepath);
                    if (!RevitApp.REVIT_FILETYPES.Keys.Any(fileExtension => vm.Filepath.Contains(fileExtension)))
                    {
                        return false;
                    }
                }
                else
                {
                    // For ordinary paths, a copy in a version folder of the uncompressed cache is
                    // preferred when one exists.
                    vm.Filepath = GetFilePath(application, primaryItemDto);
                }

                if (primaryItemDto.Content != null)
                {
                    vm.Content = primaryItemDto.Content;
                }
                else
                {
                    // Without content on the DTO, a minimal one is built from its ids, with the
                    // resolved path as its only location.
                    vm.Content = new Hydrogen.Net.Core.Models.Content() { Id = vm.ContentDto.ContentId, Avaid = vm.ContentDto.Avaid };

                    var location = new Location() { Value = vm.Filepath };
                    vm.Content.Locations = new List<ILocation> { location };
                }

                if (!string.IsNullOrEmpty(primaryItemDto.VirtualThumbnail))
                {
                    vm.ImageSource = primaryItemDto.VirtualThumbnail;
                }

                // The membership test uses vm.Filepath with Contains, and the lookup uses the
                // extension of vm.Filepath. The lookup throws if a resolved path's extension is
                // not a key.
                if (RevitApp.REVIT_FILETYPES.Keys.Any(fileExtension => vm.Filepath.Contains(fileExtension)))
                {
                    vm.FileType = RevitApp.REVIT_FILETYPES[Path.GetExtension(vm.Filepath)];
                }
                else if (primaryItemDto.Filepath.ToLowerInvariant().EndsWith(".rpc"))
                {
                    // Reached only when the resolved path contains no Revit extension. The .rpc
                    // test reads the normalized DTO path, and AddinService must be set before RPC
                    // content arrives.
                    vm.FileType = RevitFileType.RPC;
                    vm.CanBulkLoad = AddinService.CanLoad(primaryItemDto.Filepath);
                }
                else
                {
                    vm.FileType = RevitFileType.Other;
                }

                LOG.Debug($"Initializing ViewModel for {vm.Filepath}");
                // Initialization runs after the path and file type are set, and before the file
                // info is read.
                vm.Initialize(shouldClear, vm.IsPublisher);

                // The item joins the list only if reading its file info succeeds. On failure it is
                // marked as an unopenable error item and is left out of the list.
                try
                {
                    vm.Filename = Path.GetFileName(vm.Filepath);
                    vm.DateAdded = File.GetCreationTime(vm.Filepath);
                    vm.DateModified = File.GetLastWriteTime(vm.Filepath);
                    vm.Title = Path.GetFileNameWithoutExtension(vm.Filename);

                    if (RevitApp.REVIT_FILETYPES.Values.Any(x => x == vm.FileType))
                    {
                        vm.SetItemFileInfo(application);

                        // Bulk load needs a supported version, and the item must be a family or a
                        // project whose parameters include "Display This". For example, a
                        // supported .rvt without that key cannot bulk load.
                        vm.CanBulkLoad = vm.IsVersionSupported && (
                            vm.FileType == RevitFileType.Family
                            || (vm.FileType == RevitFileType.Project && vm.AvailParameters.ContainsKey("Display This")));
                    }

                    AvailListItems.Add(vm);
                }
                catch (Exception ex)
                {
                    vm.CanOpenFile = false;
                    vm.HasError = true;
                    vm.ListItemMessage = ex.Message;
                    LOG.Error($"Unable to extract FileInfo - ERROR ", ex);
                }
                finally
                {
                    LOG.Debug($"Finished constructing ViewModel for {vm.Filepath}");
                }
            }

            // Every listed file gets at least one harvest row, so the harvest list also shows
            // files that carry no harvest data.
            if (ShowHarvestList)
            {
                foreach (ContentModeViewModel availItem in AvailListItems)
                {
                    // This match uses ContentDto.Filepath, the same normalized path the file's
                    // harvest rows carry. When no row matches, a placeholder row is added.
                    IEnumerable<HarvestItemViewModel> harvestObjects = HarvestListItems
                        .Where(x => x.ParentFilePath == availItem.ContentDto.Filepath);

                    if (!harvestObjects.Any())
                    {
                        // Placeholder row that mirrors the file's own status. Its empty UniqueId
                        // marks it as not coming from harvest metadata.
                        HarvestListItems.Add(new HarvestItemViewModel()
                        {
                            Title = availItem.Filename,
                            ImagePath = availItem.ImageSource as string,
                            UniqueId = string.Empty,
                            ParentFilePath = availItem.Filepath,
                            FileType = availItem.FileType.ToString(),
                            SourceDTO = availItem.ContentDto,
                            CanOpenFile = availItem.CanOpenFile,
                            CanBulkLoad = availItem.CanBulkLoad,
                            HasError = availItem.HasError,
                            ListItemMessage = availItem.ListItemMessage
                        });
                    }
                    else
                    {
                        // Real harvest rows take over the file's open, error and bulk-load status,
                        // so errors shown on a row come from its parent file.
                        foreach (HarvestItemViewModel harvestItemViewModel in harvestObjects)
                        {
                            harvestItemViewModel.CanOpenFile = availItem.CanOpenFile;
                            harvestItemViewModel.HasError = availItem.HasError;
                            harvestItemViewModel.ListItemMessage = availItem.ListItemMessage;
                            harvestItemViewModel.CanBulkLoad = availItem.CanBulkLoad;
                        }
                    }
                }

                // Runs only when the harvest list is shown, and only after every row exists.
                CheckHarvestItems(application);
            }

            return true;
        }

        /// <summary>
        /// Resolves the path to open. If a "Files" folder sits beside the file, its subfolders are
        /// read as version numbers in reverse listing order. The first folder whose number is at
        /// most the running version and that holds a file of the same name is chosen. Example:
        /// running version 23, folders listed 21, 22, 24. Folder 24 is skipped as newer, and 22 is
        /// used if the file exists there.
        /// </summary>
        private string GetFilePath(UIApplication application, PluginContentDTO item)
        {
            var filepath = item.Filepath;
            // Parsed outside the try block, so a non-numeric version string propagates to the
            // caller.
            var applicationVersion = int.Parse(application.Application.VersionNumber);

            // Get the location of the uncompressed cache from the Revit installation.
            try
            {
                var filePath = Path.GetDirectoryName(item.Filepath);
                var fileName = Path.GetFileName(item.Filepath);
                var uncompressedCacheFolder = Path.Combine(filePath, "Files");

                // Without a cache folder the DTO's own path is returned unchanged.
                if (!Directory.Exists(uncompressedCacheFolder))
                {
                    return filepath;
                }

                // Iterate through the directories in reverse.
                var directories = Directory
                    .GetDirectories(uncompressedCacheFolder)
                    .Select(Path.GetFileName)
                    .Reverse();

                foreach (var directory in directories)
                {
                    var path = Path.Combine(uncompressedCacheFolder, directory, fileName);

                    // Folder names that are not integers are ignored.
                    if (int.TryParse(directory, out var dirVersionNumber)
                        && dirVersionNumber <= int.Parse(application.Application.VersionNumber) &&
                        File.Exists(path))
                    {
                        filepath = path;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any I/O error is logged, and the DTO's path is returned.
                LOG.Error(ex);
            }

            return filepath;
        }
        /// <summary>
        /// Builds a harvest row from a DTO and returns null when it does not qualify. It qualifies
        /// when a metadata entry from one fixed owner has a "Source" item equal to one fixed value.
        /// The title falls back to the DTO title and the file type to "Unknown".
        /// </summary>
        private HarvestItemViewModel AddHarvestDataAsync(PluginContentDTO item)
        {
            HarvestItemViewModel result = null;

            if (item.Metadata != null && item.Metadata.Any())
            {
                var ownerMetadata = item.Metadata.FirstOrDefault(x => x.Owner == "365311e3-32da-4d4a-9ff0-16a53cc7ddb3");
                var collectionItem = ownerMetadata?.Collection.FirstOrDefault(x => x?.Key == "Source");

                if (collectionItem != null && collectionItem.Value == "91dae71c-4129-4010-97e1-df6a6f7abab2")
                {
                    // Marking the DTO here lets InitializeContent flag the whole file as harvest
                    // content.
                    item.IsHarvestContent = true;

                    HarvestItemViewModel detailsItem = new HarvestItemViewModel
                    {
                        UniqueId = ownerMetadata?.Collection.FirstOrDefault(x => x?.Key == "RevitUniqueId")?.Value,
                        Title = ownerMetadata?.Collection.FirstOrDefault(x => x?.Key == "OriginalTitle")?.Value ?? item.Title,
                        FileType = item.Parameters.FirstOrDefault(x => x.Key == "Element Type")?.Value ?? "Unknown",
                        SourceDTO = item,
                        ImagePath = item.VirtualThumbnail,
                    };

                    result = detailsItem;
                }
            }

            return result;
        }

        /// <summary>
        /// Merges "Display This" entries and turns a thumbnail into an entry keyed by the display
        /// value. Other parameters pass through in input order, with null values as empty strings.
        /// "Display This" entries with null values are dropped. Example: Display This=T, then
        /// VirtualThumbnail=img gives Display This=T and T=img. Two display values before the
        /// thumbnail drop the thumbnail.
        /// </summary>
        private List<Parameter> ParsedParameters(IList<Parameter> parameters)
        {
            var compiledParameters = new Dictionary<string, List<string>>();
            var outputParameters = new List<Parameter>();

            foreach (Parameter currentParameter in parameters)
            {
                switch (currentParameter.Key)
                {
                    case "Display This":
                        {
                            if (currentParameter.Value == null)
                            {
                                // Inside the switch, continue moves on to the next parameter.
                                continue;
                            }

                            if (!compiledParameters.ContainsKey("Display This"))
                            {
                                compiledParameters.Add("Display This", new List<string>());
                            }

                            compiledParameters["Display This"].Add(currentParameter.Value);

                            break;
                        }
                    case "VirtualThumbnail":
                        {
                            // A thumbnail is used only when exactly one display value has been
                            // seen before it in the input.
                            if (compiledParameters.TryGetValue("Display This", out List<string> parameterList) && parameterList.Count() == 1)
                            {
                                foreach (var val in parameterList)
                                {
                                    compiledParameters.Add(val, new List<string>() { currentParameter.Value ?? string.Empty });
                                }
                            }

                            break;
                        }
                    default:
                        {
                            outputParameters.Add(new Parameter()
                            {
                                Key = currentParameter.Key,
                                Value = currentParameter.Value ?? String.Empty
                            });
                            break;
                        }
                }
            }

            // Compiled entries are appended after all pass-through parameters.
            foreach (var key in compiledParameters.Keys)
            {

                foreach (var item in compiledParameters[key])
                {
                    outputParameters.Add(new Parameter()
                    {
                        Key = key,
                        Value = item
                    });
                }
            }

            return outputParameters;
        }

        /// <summary>
        /// Marks harvest rows that already exist in the active document and records their element
        /// ids. Sheets match on "number - name", for example "A101 - Plan". Other elements match on
        /// name alone. The checks run in a fixed order: sheets, drafting views, schedules, groups,
        /// legends, view templates, then families. The first kind that matches wins, so a drafting
        /// view and a family with the same name resolve to the drafting view. Without an active
        /// document nothing changes.
        /// </summary>
        private void CheckHarvestItems(UIApplication application)
        {
            if (application.ActiveUIDocument == null)
            {
                return;
            }

            var document = application.ActiveUIDocument.Document;

            var sheets = document.GetSheets();
            var drafting = document.GetDraftingViews();
            var schedules = document.GetSchedules();
            var legends = document.GetLegends();

            var viewTemplates = document.GetViewTemplates();
            var groups = document.GetGroups();

            // Rows that match nothing keep their current ElementId and IsLoaded values.
            var families = document.GetAllFamilies().AsEnumerable();

            foreach (HarvestItemViewModel harvestItem in HarvestListItems)
            {
                // Matching and taking the element both use equality.
                if (sheets.Any(x => harvestItem.Title == x.SheetNumber + " - " + x.Name))
                {
                    var item = sheets.FirstOrDefault(x => harvestItem.Title == x.SheetNumber + " - " + x.Name);
                    harvestItem.ElementId = item.Id;
                    harvestItem.IsLoaded = true;
                }
                else if (drafting.Any(x => harvestItem.Title == x.Name))
                {
                    var item = drafting.FirstOrDefault(x => harvestItem.Title == x.Name);
                    harvestItem.ElementId = item.Id;
                    harvestItem.IsLoaded = true;
                }
                else if (schedules.Any(x => harvestItem.Title == x.Name))
                {
                    var item = schedules.FirstOrDefault(x => harvestItem.Title == x.Name);
                    harvestItem.ElementId = item.Id;
                    harvestItem.IsLoaded = true;
                }
                else if (groups.Any(x => harvestItem.Title == x.Name))
                {
                    var item = groups.FirstOrDefault(x => harvestItem.Title == x.Name);
                    harvestItem.ElementId = item.Id;
                    harvestItem.IsLoaded = true;
                }
                else if (legends.Any(x => harvestItem.Title == x.Name))
                {
                    var item = legends.FirstOrDefault(x => harvestItem.Title == x.Name);
                    harvestItem.ElementId = item.Id;
                    harvestItem.IsLoaded = true;
                }
                else if (viewTemplates.Any(x => harvestItem.Title == x.Name))
                {
                    var item = viewTemplates.FirstOrDefault(x => harvestItem.Title == x.Name);
                    harvestItem.ElementId = item.Id;
                    harvestItem.IsLoaded = true;
                }
                else if (families.Any(x => harvestItem.Title == x.Name))
                {
                    var item = families.FirstOrDefault(x => harvestItem.Title == x.Name);
                    harvestItem.ElementId = item.Id;
                    harvestItem.IsLoaded = true;
                }
            }
        }

        /// <summary>
        /// If the item exists on a server this triggers a request to download the file from the server.
        /// Once modified this file can be uploaded to the server.
        /// </summary>
        public static void TouchFiles(params ContentModeViewModel[] contentViewModels)
        {
            try
            {
                var checkedOutFiles = new List<ContentModeViewModel>();
                foreach (ContentModeViewModel availItem in contentViewModels)
                {
                    if (!availItem.IsFilePath || (!ContentViewModel.FileExists(availItem.Filepath) && !availItem.IsUrl))
                    {
                        checkedOutFiles.Add(availItem);
                    }
                }

                if (!checkedOutFiles.Any())
                {
                    return;
                }

                var workingDirectory = new FileInfo(Assembly.GetExecutingAssembly().Location).Directory.FullName;
                var executablePath = Path.Combine(workingDirectory, "AVAIL.RevitPlugin.FileReader.exe");
                var arguments = string.Join(" ", checkedOutFiles.Select(x => $"\"{x.Filepath}\""));

                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    Arguments = arguments,
                    WorkingDirectory = workingDirectory,
                    FileName = executablePath,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };

                var process = new Process { StartInfo = startInfo };
                process.Start();
                // Blocks the calling thread with no timeout until the helper exits. A failure to
                // start is logged rather than thrown.
                process.WaitForExit();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }
    }
}
