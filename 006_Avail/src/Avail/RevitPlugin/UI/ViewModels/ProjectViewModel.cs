/*
 * Holds one open Revit document's browser data: its name, path, file type and ProjectData, the
 * flat item list filled by the partial Setup methods. SetupProject clears ProjectData, runs every
 * Setup step in a fixed order, and then builds new filters or reapplies existing ones. BuildItem
 * later adds or updates single items as elements appear in the model, and BuildInstancesList or
 * OpenInstanceNavigator refresh instance rows on demand. The open instance navigator windows are
 * tracked so they can be shown, hidden or closed together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

using AVAIL.UI.Core.Controls;
using AVAIL.UI.Core.Extensions;
using AVAIL.UI.Core.ViewModels;

using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Views;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public partial class ProjectViewModel : ListableViewModelBase
    {
        /// <summary>
        /// Navigator windows that are currently open. Each window removes itself from this list in
        /// its Closing handler.
        /// </summary>
        readonly List<InstancesView> _instanceViews = new List<InstancesView>();

        /// <summary>
        /// Set when the view model is created, and reset by SetupProject on a new setup only.
        /// </summary>
        DateTime _dateAdded = DateTime.UtcNow;

        Guid _projectId;

        Document _document;
        string _name;
        string _filepath;

        /// <summary>
        /// Created in project mode with the Project file type. SetupProject clears this list rather
        /// than replacing it, so bindings to the same object keep working.
        /// </summary>
        ItemListViewModel _projectData = new ItemListViewModel(BrowserMode.ProjectMode, RevitFileType.Project, false);
        ItemViewModel _selectedItem;
        RevitFileType _revitFileType;

        public ProjectViewModel() { }

        /// <summary>
        /// The only property here with a plain setter, so changing it raises no change
        /// notification.
        /// </summary>
        public Guid ProjectId
        {
            get => _projectId;
            set => _projectId = value;
        }

        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        public string Filepath
        {
            get => _filepath;
            set => Set(ref _filepath, value);
        }

        public ItemListViewModel ProjectData
        {
            get => _projectData;
            set => Set(ref _projectData, value);
        }

        public ItemViewModel SelectedItem
        {
            get => _selectedItem;
            set => Set(ref _selectedItem, value);
        }

        public Document Document => _document;

        public DateTime DateAdded
        {
            get => _dateAdded;
            set => Set(ref _dateAdded, value);
        }

        /// <summary>
        /// Setting RevitFileType also raises a change for FileType, whose text is derived from it.
        /// </summary>
        public RevitFileType RevitFileType
        {
            get => _revitFileType;
            set
            {
                Set(ref _revitFileType, value);
                NotifyPropertyChanged(nameof(FileType));
            }
        }

        public string FileType => RevitFileType.ToDescription();

        /// <summary>
        /// Opens the instance navigator, in read-only mode.
        /// This allows you to view elements while in Revit,
        /// and this information is not available (to access the instances) any other way.
        /// </summary>
        /// <param name="application"></param>
        /// <param name="item"></param>
        public void OpenInstanceNavigator(UIApplication application, ItemViewModel item)
        {
            // Groups, assemblies, schedules and links rebuild their rows with the instance list
            // turned on. Every other list type is handled as a family type.
            if (item.ItemListType == ItemListType.Groups)
            {
                //Always rebuild the instances for Groups since they could have changed
                BuildSelectedGroupInstances(application, item, true);
            }
            else if (item.ItemListType == ItemListType.Assemblies)
            {
                BuildSelectedAssemblyInstances(application, item, true);
            }
            else if (item.ItemListType == ItemListType.Schedules)
            {
                BuildSelectedScheduleInstances(application, item, true);
            }
            else if (item.ItemListType == ItemListType.Links)
            {
                BuildSelectedCadLinkInstances(application, item, true);
            }
            else
            {
                //Always rebuild the instances for FamilyTypes since they could have changed
                BuildSelectedFamilyTypeInstances(application, item);
            }

            // The navigator is given the same item whose Children were just rebuilt.
            InstanceNavigatorViewModel vm = new InstanceNavigatorViewModel(item);
            InstancesView iview = new InstancesView(vm);
            // On closing, the window's position, size and screen name are copied back to the view
            // model, and the window leaves _instanceViews. The cast guards against a sender of
            // another type.
            iview.Closing += (sender, e) =>
            {
                InstancesView iv = sender as InstancesView;
                if (iv != null)
                {
                    vm.Position = iv.Position;
                    vm.Size = iv.Size;
                    vm.ScreenName = iv.ScreenName;
                    _instanceViews.Remove(iv);
                }
            };
            iview.Show();
            _instanceViews.Add(iview);
        }

        public void ShowInstanceNavigators()
        {
            foreach (InstancesView view in _instanceViews)
            {
                // Showing restores the taskbar entry together with the window, which undoes
                // HideInstanceNavigators.
                Window window = view;
                window.ShowInTaskbar = true;
                window.Show();
            }
        }

        public void HideInstanceNavigators()
        {
            foreach (InstancesView view in _instanceViews)
            {
                // Hidden windows stay in _instanceViews, so ShowInstanceNavigators can bring them
                // back.
                Window window = view;
                window.ShowInTaskbar = false;
                window.Hide();
            }
        }

        public void CloseInstanceNavigators()
        {
            // Iterates over a copy because each Close fires Closing, which removes the window from
            // _instanceViews. Changing the live list during a foreach would throw.
            foreach (InstancesView view in _instanceViews.ToList())
            {
                Window window = view;
                window.Close();
            }
        }

        /// <summary>
        /// ProjectListItemModel Setup.
        /// Adds, Views, Schedules, and Families to the view at start up.
        /// </summary>
        /// <param name="application">RevitApp Application</param>
        /// <param name="documentType"></param>
        /// <param name="isNewSetup"></param>
        public void SetupProject(UIApplication application, DocumentType documentType = DocumentType.Other, bool isNewSetup = true)
        {
            try
            {
                _document = application.ActiveUIDocument.Document;
                Name = application.ActiveUIDocument.Document.Title;
                Filepath = _document.GetFilePath();
                // The type read here drives the file-type mapping. Examples: a Project type with
                // the family-document flag true gives SharedFamily, a Family type with the flag
                // false gives Project, and Other with the flag false gives Link.
                documentType = _document.GetDocumentType();

                // Maps the document type and the family-document flag to a file type. A project
                // document (.rvt) gives Project, which is what gets synced to the desktop.
                RevitFileType = documentType == DocumentType.Family
                    ? _document.IsFamilyDocument ? RevitFileType.NonSharedFamily : RevitFileType.Project
                    : _document.IsFamilyDocument ? RevitFileType.SharedFamily
                    : documentType == DocumentType.Project ? RevitFileType.Project : RevitFileType.Link;

                //Build the ListItems for the data pane.
                ProjectData.Clear();
                // Order matters. Views, drafting views and schedules must be in ProjectData before
                // SetupSheets, which finds a sheet's children there, and schedules must already
                // hold their instance ids.
                SetupDraftingViews(application);
                SetupFamilies(application);
                SetupSystemFamilies(application);
                SetupViews(application);
                SetupSchedules(application);
                SetupAssemblies(application);
                SetupGroups(application);
                SetupLegends(application);
                SetupSheets(application);
                SetupLinks(application);

                // A new setup turns element filters on, builds the category filter list and stamps
                // DateAdded. A refresh keeps DateAdded and reapplies the existing filters.
                if (isNewSetup)
                {
                    // Default view is the data view, so applying the filters by default is a good idea.
                    ProjectData.SetVisibilityOfElementFilters(true);
                    ProjectData.BuildCategoryFilterList();
                    DateAdded = DateTime.UtcNow;
                }
                else
                {
                    // Re-applying any existing filters after rebuilding the category filters.
                    ProjectData.RefreshFilters();
                }
            }
            catch (Exception e)
            {
                // Each Setup step catches and logs its own errors, so one failing category leaves
                // the others in place. This catch covers the document reads and filter calls made
                // here.
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Returns Element List Item based on the element type.
        /// Will add new elements to the view.
        /// </summary>
        /// <param name="document">RevitApp Document</param>
        /// <param name="element">Revit Element</param>
        public ItemViewModel BuildItem(Document document, Element element)
        {
            // Returns the new item for element kinds that create one. For instance-level elements
            // (family instances, viewports, assembly, group, schedule, import and image instances)
            // it updates an existing item and returns null. Branch order matters: FamilySymbol is
            // tested before the ElementType fallback, and ViewDrafting, ViewSheet and ViewSchedule
            // before the general View branch.
            ItemViewModel item = null;

            if (element is FamilySymbol familySymbol)
            {
                // A new type is attached to its family's existing item; if the family has no item
                // yet, nothing is built. The family count then becomes the number of types in
                // SubItemList.
                ItemViewModel familyItem = ProjectData.FirstOrDefault(x => x.Id == familySymbol.Family.Id);
                if (familyItem != null)
                {
                    item = BuildFamilyTypeListItem(familySymbol, familyItem);
                    familyItem.InstanceCount = familyItem.SubItemList.Count();
                }
            }
            else if (element is FamilyInstance instance)
            {
                ItemViewModel familyItem = ProjectData.FirstOrDefault(x => x.Id == instance.Symbol.Family.Id);
                if (familyItem != null)
                {
                    // Collapsed families are left as they are. For an expanded family, the
                    // matching type's ids, status and count are recomputed without building rows.
                    if (familyItem.IsExpanded)
                    {
                        ItemViewModel symbolItem = familyItem.SubItemList.FirstOrDefault(x => x.Id == instance.Symbol.Id);
                        if (symbolItem != null)
                        {
                            SetInstanceCountOnly(RevitApp.UIApplication, symbolItem);
                        }
                    }
                }
            }
            else if (element is ViewDrafting draftingView)
            {
                item = BuildViewItem(draftingView);
                if (item != null)
                {
                    ProjectData.Add(item);
                }
            }
            else if (element is ViewSheet sheet)
            {
                item = BuildSheetItem(sheet);
                ProjectData.Add(item);
            }
            else if (element is Viewport viewport)
            {
                // Get the corrsponding sheet and build the views on the sheet list
                ElementId viewId = viewport.ViewId;
                // A new viewport sets its sheet's count to the sheet's viewport total and then
                // rebuilds the sheet's children from the document.
                ElementId sheetId = viewport.SheetId;
                // Get the viewSheet and build the list of views
                ViewSheet viewSheet = element.Document.GetElement(sheetId) as ViewSheet;
                _ = element.Document.GetElement(viewId);
                ItemViewModel sheetListItem = ProjectData.FirstOrDefault(x => x.Id == sheetId);
                if (sheetListItem != null)
                {
                    ICollection<ElementId> viewports = viewSheet.GetAllViewports();
                    // Update Sheet Count
                    if (sheetListItem.InstanceCount != viewports.Count)
                    {
                        sheetListItem.InstanceCount = viewports.Count;
                    }
                }

                ItemViewModel viewListItem = ProjectData.FirstOrDefault(x => x.Id == viewId);
                if (sheetListItem != null && viewListItem != null)
                {
                    // If this viewport's entry is listed under the sheet but its Parent is a
                    // different sheet, it is removed from this sheet's SubItemList. That other
                    // sheet's count then drops by one, but not below zero.
                    ItemViewModel itm = sheetListItem.SubItemList?
                        .FirstOrDefault(x => x.ViewportId == viewListItem.ViewportId);
                    if (itm != null)
                    {
                        ItemViewModel itmsheet = itm.Parent as ItemViewModel;
                        if (itmsheet != null && itmsheet.Id != sheetId)
                        {
                            _ = sheetListItem.SubItemList.ListItems.Remove(itm);
                            if (itmsheet.InstanceCount > 0)
                            {
                                itmsheet.InstanceCount -= 1;
                            }
                        }
                    }

                    // The viewport Id is recorded on the view item before the rebuild, and the
                    // rebuild maps viewports back onto child items by view Id.
                    viewListItem.ViewportId = viewport.Id;
                    BuildViewsOnSheetList(viewSheet, sheetListItem);
                }
            }
            else if (element is ViewSchedule schedule)
            {
                // Only schedules that GetSchedules returns get an item, so any other ViewSchedule
                // element falls through with a null result.
                if (schedule.Document.GetSchedules().Any(x => x.Id == schedule.Id))
                {
                    item = BuildScheduleItem(schedule);
                    ProjectData.Add(item);
                }
            }
            else if (element is View view)
            {
                item = BuildViewItem(view);
                if (item != null)
                {
                    ProjectData.Add(item);
                }
            }
            else if (element is GroupType group)
            {
                item = BuildGroupItem(group);
                if (item != null)
                {
                    ProjectData.Add(item);
                }
            }
            else if (element is AssemblyType assembly)
            {
                item = BuildAssemblyItem(assembly);
                if (item != null)
                {
                    ProjectData.Add(item);
                }
            }
            else if (element is AssemblyInstance assemblyInstance)
            {
                var assemblyItem = ProjectData.FirstOrDefault(x => x.Id == assemblyInstance.GetTypeId());
                if (assemblyItem != null)
                {
                    BuildAssemblyInstanceListItem(assemblyInstance, assemblyItem);
                    // After the new row is added, status, ids and count are recomputed from the
                    // document. For example, a second placed assembly raises InstanceCount from 1
                    // to 2.
                    var instances = assemblyInstance.Document.GetAssemblyInstances(x => x.GetTypeId() == assemblyItem.Id).ToList();
                    assemblyItem.ItemStatus = instances.Count > 0 ? ItemStatus.Selected : ItemStatus.Unselected;
                    assemblyItem.InstanceIds = instances.Select(x => x.Id).ToList();
                    assemblyItem.InstanceCount = assemblyItem.InstanceIds.Count;
                }
            }
            else if (element is Group groupInstance)
            {
                var groupItem = ProjectData.FirstOrDefault(x => x.Id == groupInstance.GroupType.Id);
                if (groupItem != null)
                {
                    BuildGroupInstanceListItem(groupInstance, groupItem);
                    // Group instances are recounted by the group's type Id, the same key used to
                    // find groupItem.
                    var instances = groupInstance.Document.FindGroupsByGroupTypeId(groupInstance.GetTypeId()).ToList();
                    groupItem.ItemStatus = instances.Count > 0 ? ItemStatus.Selected : ItemStatus.Unselected;
                    groupItem.InstanceIds = instances.Select(x => x.Id).ToList();
                    groupItem.InstanceCount = groupItem.InstanceIds.Count;
                }
            }
            else if (element is ScheduleSheetInstance scheduleInstance)
            {
                var scheduleItem = ProjectData.FirstOrDefault(x => x.Id == scheduleInstance.ScheduleId);
                if (scheduleItem != null)
                {
                    // Ids and count are refreshed before the row is added, from the document
                    // passed in rather than the element's own document.
                    var instances = document.GetSheetScheduleSheetInstances(x => x.ScheduleId == scheduleItem.Id).ToList();
                    scheduleItem.ItemStatus = instances.Count > 0 ? ItemStatus.Selected : ItemStatus.Unselected;
                    scheduleItem.InstanceIds = instances.Select(x => x.Id).ToList();
                    scheduleItem.InstanceCount = scheduleItem.InstanceIds.Count;
                    BuildScheduleInstanceListItem(scheduleInstance, scheduleItem);
                }
            }
            else if (element is ImportInstance importInstance)
            {
                var importItem = ProjectData.FirstOrDefault(x => x.Id == importInstance.GetTypeId());
                if (importItem != null)
                {
                    var instances = document.GetImportInstances(x => x.GetTypeId() == importItem.Id).ToList();
                    importItem.ItemStatus = instances.Count > 0 ? ItemStatus.Selected : ItemStatus.Unselected;
                    importItem.InstanceIds = instances.Select(x => x.Id).ToList();
                    importItem.InstanceCount = importItem.InstanceIds.Count;
                    BuildImportInstanceListItem(importInstance, importItem);
                }
            }
            else if (element is ImageInstance imageInstance)
            {
                var imageItem = ProjectData.FirstOrDefault(x => x.Id == imageInstance.GetTypeId());
                if (imageItem != null)
                {
                    var instances = document.GetImageInstances(x => x.GetTypeId() == imageItem.Id).ToList();
                    imageItem.ItemStatus = instances.Count > 0 ? ItemStatus.Selected : ItemStatus.Unselected;
                    imageItem.InstanceIds = instances.Select(x => x.Id).ToList();
                    imageItem.InstanceCount = imageItem.InstanceIds.Count;
                    BuildImageInstanceListItem(imageInstance, imageItem);
                }
            }
            else if (element is ImageType imageType)
            {
                item = new ItemViewModel(imageType);
                ProjectData.Add(item);
            }
            else if (element is RevitLinkType revitLinkType)
            {
                item = new ItemViewModel(revitLinkType);
                ProjectData.Add(item);
            }
            else if (element is CADLinkType cadLinkType)
            {
                try
                {
                    // The external file reference is read only so that a failure gets logged. The
                    // item is added either way.
                    _ = ExternalFileUtils.GetExternalFileReference(document, cadLinkType.Id);
                }
                catch (Exception ex)
                {
                    LOG.Error(ex);
                }

                item = new ItemViewModel(cadLinkType);
                ProjectData.Add(item);
            }
            else if (element is ElementType elementType)
            {
                if (!(elementType is FamilySymbol))
                {
                    // Element types other than family symbols become system family items, labelled
                    // the same way as in SetupSystemFamilies.
                    item = BuildSystemFamilyItem(elementType);
                    ProjectData.Add(item);
                }
            }
            else if (element is Family family)
            {
                // A new family gets its full item, including a child for each named type.
                item = BuildFamilyItem(family);
                ProjectData.Add(item);
            }

            return item;
        }

        /// <summary>
        /// Resets the checkbox "IsSelected" for all project items.
        /// Gives the user a visual clue of what the filters are doing.
        /// </summary>
        public void ClearSearch()
        {
            // Only top-level items and their direct Children are deselected. The filter reset that
            // follows hides the element filters and rebuilds the category list from current data.
            foreach (ItemViewModel item in ProjectData.ListItems)
            {
                item.IsSelected = false;
                foreach (ItemViewModel subItem in item.Children)
                {
                    subItem.IsSelected = false;
                }
            }

            ProjectData.ClearFilters();
            ProjectData.TextSearch = string.Empty;
            ProjectData.SetVisibilityOfElementFilters(false);
            ProjectData.BuildCategoryFilterList();
        }

        /// <summary>
        /// Rebuilds a sheet item's children from three sources: placed views found in ProjectData,
        /// schedule items with a placement owned by this sheet, and viewport ids matched back onto
        /// those children. The children are then merged into SubItemList by Id, as in
        /// BuildFamilyTypes.
        /// </summary>
        public void BuildViewsOnSheetList(ViewSheet sheet, ItemViewModel sheetListItem)
        {
            Document document = sheet.Document;
            // Children is cleared so the rebuild starts empty. SubItemList is merged below rather
            // than cleared.
            sheetListItem.Children?.Clear();
            sheetListItem.SubItemList.IsViewingTypes = true;
            var viewIds = sheet.GetAllPlacedViews().ToList();
            var viewportIds = sheet.GetAllViewports().ToList();

            foreach (ElementId viewId in viewIds)
            {
                ItemViewModel viewListItem = ProjectData.FirstOrDefault(x => x.Id == viewId);
                if (viewListItem != null)
                {
                    // The same item object stays in ProjectData and also becomes a child of the
                    // sheet, with its Parent set to the sheet.
                    viewListItem.Parent = sheetListItem;
                    sheetListItem.Children.Add(viewListItem);
                }
            }

            // A schedule belongs to the sheet when the owner view of any of its sheet instances is
            // the sheet. This relies on the schedule's InstanceIds already holding its placement
            // ids.
            foreach (ItemViewModel scheduleItem in ProjectData.Where(x => x.ItemType == ItemType.Schedule &&
                x.InstanceIds.Select(y => document.GetSheetScheduleSheetInstance(y).OwnerViewId).Contains(sheetListItem.Id)))
            {
                scheduleItem.Parent = sheetListItem;
                sheetListItem.Children.Add(scheduleItem);
            }

            foreach (ElementId viewportId in viewportIds)
            {
                Viewport viewportElement = document.GetElement(viewportId) as Viewport;
                // A view placed through a viewport gets that viewport's Id. Schedules are not
                // placed through viewports, so they keep their ViewportId.
                ItemViewModel viewListItem = sheetListItem.Children.FirstOrDefault(x => x.Id == viewportElement.ViewId);
                if (viewListItem != null)
                {
                    viewListItem.ViewportId = viewportId;
                }
            }

            foreach (var item in sheetListItem.Children)
            {
                ItemViewModel itm = sheetListItem.SubItemList.FirstOrDefault(x => x.Id == item.Id);
                if (itm == null)
                {
                    sheetListItem.SubItemList.Add(item);
                }
                else
                {
                    sheetListItem.SubItemList.Remove(itm);
                    sheetListItem.SubItemList.Add(item);
                }

                sheetListItem.SubItemList.ParentItemTitle = sheetListItem.ItemTitle;
            }
        }

        /// <summary>
        /// Refreshes an item's instance data according to its ItemType. Families recount each type
        /// child without rows; groups, assemblies, schedules and links rebuild rows; sheets rebuild
        /// only when out of step; and a single family type recounts itself.
        /// </summary>
        public void BuildInstancesList(UIApplication application, ItemViewModel item)
        {
            if (item.ItemType == ItemType.Family)
            {
                foreach (ItemViewModel child in item.Children)
                {
                    SetInstanceCountOnly(application, child);
                }
            }
            else if (item.ItemType == ItemType.Group)
            {
                //Always rebuild the instances for Groups since they could have changed
                BuildSelectedGroupInstances(application, item, true);
            }
            else if (item.ItemType == ItemType.Assembly)
            {
                //Always rebuild the instances for Assemblies since they could have changed
                BuildSelectedAssemblyInstances(application, item, true);
            }
            else if (item.ItemType == ItemType.Schedule)
            {
                BuildSelectedScheduleInstances(application, item, true);
            }
            else if (item.ItemType == ItemType.Links)
            {
                BuildSelectedCadLinkInstances(application, item, true);
            }
            else if (item.ItemType == ItemType.Sheet)
            {
                // A sheet is rebuilt only when its child count differs from InstanceCount, for
                // example 2 children against a count of 3 after another view is placed.
                if (item.Children.Count != item.InstanceCount)
                {
                    RebuildSheet(application, item);
                }
            }
            else if (item.ItemType == ItemType.FamilyType)
            {
                SetInstanceCountOnly(application, item);
            }

        }

        /// <summary>
        /// For each view placed on the sheet that has no ProjectData item yet, this builds one
        /// through BuildItem, which also adds it to ProjectData, and adds it as a child. Views that
        /// already have items are not added to Children here.
        /// </summary>
        void RebuildSheet(UIApplication application, ItemViewModel item)
        {
            Document document = application.ActiveUIDocument.Document;
            ViewSheet vsheet = document.GetSheet(item.Id);
            if (vsheet != null)
            {
                ICollection<ElementId> ids = vsheet.GetAllPlacedViews();
                foreach (ElementId viewId in ids.ToList())
                {
                    Element view = document.GetElement(viewId);
                    ItemViewModel instanceItem = ProjectData.FirstOrDefault(x => x.Id == viewId);
                    if (instanceItem == null)
                    {
                        instanceItem = BuildItem(document, view);
                        if (instanceItem != null)
                        {
                            item.Children.Add(instanceItem);
                        }
                    }
                }
            }
        }
    }
}
