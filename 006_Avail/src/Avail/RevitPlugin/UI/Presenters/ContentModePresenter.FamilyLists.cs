/*
 * Fills the content-mode view model's lists by comparing a browsed Revit document with the active
 * project document. BuildFamilyTypesList lists the types of a family document and then adds
 * type-catalog entries. BuildFamiliesList lists the loadable families through BuildFamilyListItem
 * and, for project documents only, adds copyable system types through BuildSystemFamiliesList.
 * Each item's ItemStatus is Exists when a matching family or type is already in the active
 * project, in which case CurrentCopiedId usually points at it; it is NonEditable for in-place
 * families that cannot be edited, and None otherwise. The _family field carries the project family
 * matched by file name from the type listing into the type catalog step. A list is added to
 * DetailItems only when it has items and is not already there, and the first tab is then selected.
 */
using AVAIL.UI.Core.Extensions;
using Autodesk.Revit.DB.ExtensibleStorage;
using AVAIL.UI.Core.Enums;
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Windows.Interop;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Utils;
using Avail.RevitPlugin.UI.Views;

namespace
    Avail.RevitPlugin.UI.Presenters
{
    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        /// <summary>
        /// Project family whose file name matches ViewModel.Filename, or null when none is loaded;
        /// BuildFamilyTypesList sets it, and it decides the status of every type item and is passed
        /// to BuildTypesFromTypeCatalog.
        /// </summary>
        private Family _family;


        /// <summary>
        /// Builds the FamilyTypes list for a family document: one item per named family type, plus
        /// an item titled with the file name when the family has no current type or its only type
        /// is named with a single space; items found by title are reused so only their status is
        /// refreshed.
        /// </summary>
        private void BuildFamilyTypesList(UIApplication application, Document document)
        {
            LOG.Debug($"Listing types for {ViewModel.Filename}");
            // Clearing first means the title lookups below only see items added during this call.
            ViewModel.SubItemList.Clear();
            var previewImage = new BitmapImage();
            if (ViewModel.ImageSource != null)
            {
                if (ViewModel.ImageSource is ImageSource image)
                {
                    previewImage = image.ToBitmapImage();
                }
            }
            // doc is the active project and document is the family file being browsed: types and
            // previews come from document, while existence checks go through doc and _family.
            var doc = application.ActiveUIDocument.Document;
            var fsList = document.GetFamilySymbols();
            // The match is by file name, not by the family's internal name, so "Chair.rfa" looks
            // for the project family loaded from that file.
            _family = doc.GetExistingFamilyInProjectByFilename(ViewModel.Filename);
            var fm = document.FamilyManager;
            // A family without a current type is shown as one item named after the file, e.g.
            // "Chair.rfa" becomes "Chair".
            if (fm.CurrentType == null)
            {
                var needsToAdd = false;
                var listItem = ViewModel.SubItemList.FirstOrDefault(x => x.ItemTitle == Path.GetFileNameWithoutExtension(ViewModel.Filename));
                if (listItem == null)
                {
                    // Id is a position taken from the list's current count, not an element id from
                    // either document; the third item added gets ElementId(2).
                    listItem = new ItemViewModel
                    {
                        Id = new ElementId(ViewModel.SubItemList.Count()),
                        ItemTitle = $"{Path.GetFileNameWithoutExtension(ViewModel.Filename)}",
                        ItemType = ItemType.FamilyType,
                        ItemListType = ItemListType.FamilyTypes,
                        Category = "Types In Family",
                    };
                    needsToAdd = true;
                }

                // Status rules used throughout: no matching project family gives None, an in-place
                // family that cannot be edited gives NonEditable, and otherwise Exists only when
                // the project family already has a type with this title.
                if (_family == null)
                {
                    listItem.ItemStatus = ItemStatus.None;
                }
                else if (!_family.IsEditable && _family.IsInPlace)
                {
                    listItem.ItemStatus = ItemStatus.NonEditable;
                }
                else
                {
                    var currentTypes = _family.GetFamilySymbols();
                    listItem.ItemStatus = currentTypes.Exists(q => q.Name == listItem.ItemTitle)
                        ? ItemStatus.Exists
                        : ItemStatus.None;
                }

                if (needsToAdd)
                {
                    ViewModel.SubItemList.Add(listItem);
                }
            }

            var familyTypes = fm.Types;

            // The iterator is reset before its first MoveNext so that Current walks every type in
            // the family manager from the start.
            var iterator = familyTypes.ForwardIterator();
      
            iterator.Reset();
            while (iterator.MoveNext())
            {
                // Each type gets its own try block, so one failing type is logged and the
                // remaining types are still listed.
                try
                {
                    var needsToAdd = false;
                    var familyType = iterator.Current as FamilyType;

                    // Names that are blank after trimming skip this branch and are handled by the
                    // single-space case below.
                    if (!familyType.Name.Trim().Equals(string.Empty))
                    {
                        var fs = fsList.FirstOrDefault(x => x.Name == familyType.Name);

                        var listItem =
                            ViewModel.SubItemList.FirstOrDefault(x => x.ItemTitle == familyType.Name);
                        if (listItem == null)
                        {
                            listItem = new ItemViewModel
                            {
                                Id = new ElementId(ViewModel.SubItemList.Count()),
                                ItemTitle = $"{familyType.Name}",
                                ItemType = ItemType.FamilyType,
                                ItemListType = ItemListType.FamilyTypes,
                                Category = "Types In Family",
                            };

                            needsToAdd = true;
                            // A preview is fetched only for newly created items; if extraction
                            // throws, the error is logged and the item is left without an image.
                            BitmapImage imageType = null;
                            try
                            {
                                imageType = FamilyUtils.GetTypeImage(document, familyType);
                            }
                            catch (Exception e)
                            {
                                LOG.Error($"Could not extract Preview Image from FamilyType {document.OwnerFamily.Name} in Family {familyType.Name} - ERROR ", e);
                            }

                            listItem.ItemImage = imageType ?? null;
                        }

                        if (_family == null)
                        {
                            listItem.ItemStatus = ItemStatus.None;
                        }
                        else if (!_family.IsEditable && _family.IsInPlace)
                        {
                            listItem.ItemStatus = ItemStatus.NonEditable;
                        }
                        else
                        {
                            // Names are compared trimmed on both sides, so "Type A " in the file
                            // matches "Type A" in the project; the matched symbol's id is kept so
                            // the item refers to the project copy.
                            var familySymbol = _family.GetFamilySymbol(q => q.Name.Trim() == familyType.Name.Trim());

                            if (familySymbol != null)
                            {
                                listItem.CurrentCopiedId = familySymbol.Id;
                                listItem.ItemStatus = ItemStatus.Exists;
                            }
                            else
                            {
                                listItem.ItemStatus = ItemStatus.None;
                            }
                        }
                        
                        if (needsToAdd)
                        {
                            ViewModel.SubItemList.Add(listItem);
                        }
                    }
                    else
                    {
                        // A family whose only type is named a single space is shown under the file
                        // name, like the no-current-type case; any other blank-named type is
                        // dropped.
                        if (familyType.Name == " " && familyTypes.Size == 1)
                        {
                            var fs = fsList.FirstOrDefault(x => x.Name == familyType.Name);

                            var listItem = ViewModel.SubItemList.FirstOrDefault(x =>
                                x.ItemTitle == Path.GetFileNameWithoutExtension(ViewModel.Filename));
                            if (listItem == null)
                            {
                                // The preview comes from the browsed file's symbol named " " at
                                // 200x200 when that symbol is an ElementType, otherwise the item
                                // has no image.
                                listItem = new ItemViewModel()
                                {
                                    Id = new ElementId(ViewModel.SubItemList.Count()),
                                    ItemTitle = $"{Path.GetFileNameWithoutExtension(ViewModel.Filename)}",
                                    ItemType = ItemType.FamilyType,
                                    ItemListType = ItemListType.FamilyTypes,
                                    Category = "Types In Family",
                                    ItemImage = fs is ElementType elementType
                                        ? elementType.GetPreviewImage(new System.Drawing.Size(200, 200)).ToBitmapImage()
                                        : null
                                };

                               

                                needsToAdd = true;
                            }

                            if (_family == null)
                            {
                                listItem.ItemStatus = ItemStatus.None;
                            }
                            else if (!_family.IsEditable && _family.IsInPlace)
                            {
                                listItem.ItemStatus = ItemStatus.NonEditable;
                            }
                            else
                            {
                                var currentTypes = _family.GetFamilySymbols();
                                // Exists when the project family has either the blank-named type
                                // or a type named after the file, since either may be how the type
                                // was loaded.
                                if (currentTypes.Exists(q => q.Name == familyType.Name) ||
                                    currentTypes.Exists(q => q.Name == listItem.ItemTitle))
                                {
                                    listItem.ItemStatus = ItemStatus.Exists;
                                }
                                else
                                {
                                    listItem.ItemStatus = ItemStatus.None;
                                }
                            }

                            if (needsToAdd)
                            {
                                ViewModel.SubItemList.Add(listItem);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    LOG.Error("Failed to add family type to list", e);
                }
            }

            // Catalog types are added after the built-in types; a failure is logged so the types
            // already listed are still shown.
            try
            {
                BuildTypesFromTypeCatalog(_family);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
            

            // These list settings are applied even when no types were found.
            ViewModel.SubItemList.CurrentPage++;
            ViewModel.SubItemList.TabContentType = TabContentType.FamilyTypes;
            ViewModel.SubItemList.ViewMode = ViewMode.Default;

            // The same SubItemList instance is registered once, so repeated calls do not add a
            // duplicate tab, and an empty list adds no tab.
            if (ViewModel.SubItemList.Any() && !ViewModel.DetailItems.Contains(ViewModel.SubItemList))
            {
                ViewModel.DetailItems.Add(ViewModel.SubItemList);
            }

            // With exactly one type, that type is preselected.
            if (ViewModel.SubItemList.Count() == 1)
            {
                ViewModel.SubItemList.FirstOrDefault().IsSelected = true;
            }

            ViewModel.SelectedTabIndex = 0;
        }

        /// <summary>
        /// Returns a new item for a family not yet in ViewModel.Families, or null when it is
        /// already listed, after refreshing that item's status. existingFamily is the project
        /// family with the same name, or null. If an exception occurs it is logged and whatever
        /// item was built so far is returned, which may be null.
        /// </summary>
        private ItemViewModel BuildFamilyListItem(Document document, Family family, Family existingFamily = null)
        {
            ItemViewModel listItem = null;
            try
            {
                // Existing items are matched by the browsed family's element id.
                listItem = ViewModel.Families.FirstOrDefault(x => x.Id == family.Id);
                if (listItem == null)
                {
                    listItem = new ItemViewModel
                    {
                        Id = family.Id,
                        UniqueId = family.UniqueId,
                        ItemTitle = family.Name,
                        ItemListType = ItemListType.Families,
                        ItemType = ViewModel.FileType == RevitFileType.Family ? ItemType.RevitFamily : ItemType.Family,
                        Category = family.FamilyCategory.CategoryType == CategoryType.Annotation
                            ? "Annotation Symbols"
                            : family.GetCategoryName(),
                    };
                    // Set when, in a family document, some type of this family has placed
                    // instances; the preview is then read from a separately opened copy of the
                    // family.
                    bool parameterSet = false;

                    var idsOfFamilySymbols = family.GetFamilySymbolIds();

                    // This counts the family's type ids rather than placed instances; a family
                    // with no types gets no status, count or image.
                    var noOfInstances = idsOfFamilySymbols.Count;
                    if (noOfInstances > 0)
                    {
                        // A match in the project sets Exists and skips the NonEditable check.
                        if (existingFamily != null)
                        {
                            listItem.ItemStatus = ItemStatus.Exists;
                            listItem.CurrentCopiedId = existingFamily.Id;

                        }
                        else
                        {
                            if (!family.IsEditable && family.IsInPlace)
                            {
                                listItem.ItemStatus = ItemStatus.NonEditable;
                            }
                        }

                        listItem.InstanceCount = noOfInstances;

                        if (ViewModel.FileType == RevitFileType.Family)
                        {
                            foreach (var id in idsOfFamilySymbols)
                            {
                                if (!(document.GetElement(id) is FamilySymbol familySymbol)) continue;
                                var instances = familySymbol.Document.FindFamilyInstancesBySymbolId(
                                    familySymbol.Id);
                                if (!instances.Any()) continue;
                                parameterSet = true;
                                break;
                            }
                        }

                        // The count check above ensures First finds an id; this first type
                        // supplies the preview.
                        var fs = document.GetElement(idsOfFamilySymbols.First());

                        var size = new System.Drawing.Size(100, 100);
                        System.Drawing.Bitmap image = null;

                        if (parameterSet && (fs as FamilySymbol).Family.IsEditable)
                        {
                            // EditFamily opens the nested family as its own document, and the
                            // preview is read from its first symbol at 100x100.
                            var doc = document.EditFamily((fs as FamilySymbol).Family);

                            var fsId = doc.OwnerFamily.GetFamilySymbolIds().FirstOrDefault();
                            if (fsId != null)
                            {
                                var fsEntry = doc.GetElement(fsId);

                                image = (fsEntry as FamilySymbol).GetPreviewImage(size);

                                if (image != null)
                                {
                                    listItem.ItemImage = image.ToBitmapImage();
                                }
                            }

                            // Closing without saving leaves the browsed document unchanged.
                            doc.Close(false);
                        }
                        else
                        {
                            image = (fs as FamilySymbol).GetPreviewImage(size);

                            if (image != null)
                            {
                                listItem.ItemImage = image.ToBitmapImage();
                            }

                            // A thumbnail path under "Families" is looked up only in this branch;
                            // the opened-copy branch relies on the preview alone.
                            listItem.ImagePath = RevitThumbnail.FindFamilyImagePath(document, ViewModel.Title, ViewModel.Thumbnails, "Families", family);
                        }
                    }
                }
                else
                {
                    // The family is already listed, so only its status is updated and null tells
                    // the caller not to add it again.
                    if (existingFamily != null)
                    {
                        listItem.ItemStatus = ItemStatus.Exists;
                        listItem.CurrentCopiedId = existingFamily.Id;
                    }
                    else if (!family.IsEditable && family.IsInPlace)
                    {
                        listItem.ItemStatus = ItemStatus.NonEditable;
                    }
                    return null;
                }
            }
            catch (Exception exception)
            {
                LOG.Error("Failed to build family item - Family: {0}", exception);
            }

            return listItem;
        }

        /// <summary>
        /// Lists the families in the browsed document that are editable and have a non-empty name,
        /// matching each one by name against the active project; for project documents it also
        /// appends system types and switches the list to Filter view.
        /// </summary>
        private void BuildFamiliesList(UIApplication application, Document document)
        {
            LOG.Debug($"Listing families for - {ViewModel.Filename}");
            var previewImage = new BitmapImage();
            if (ViewModel.ImageSource != null)
            {
                if (ViewModel.ImageSource is ImageSource image)
                {
                    previewImage = image.ToBitmapImage();
                }
            }

            var families =
                document.GetModelFamilies(x => !string.IsNullOrEmpty(x.Name) && x.IsEditable);

            foreach (var family in families)
            {
                try
                {
                    // Here the project family is matched by family name, whereas the type listing
                    // matches by file name.
                    var currentFamily = application.ActiveUIDocument.Document.GetExistingFamilyInProject(family.Name);

                    var listItem = BuildFamilyListItem(document, family, currentFamily);

                    // Null means the family is already listed or could not be built.
                    if (listItem != null)
                    {
                        ViewModel.Families.Add(listItem);
                    }
                }
                catch (Exception exception)
                {
                    LOG.Error("Failed to add family to list", exception);
                }
            }

            // System types are listed only when the browsed document is a project, not a family
            // file.
            if (!document.IsFamilyDocument)
            {
                BuildSystemFamiliesList(application, document);
                ViewModel.Families.ViewMode = ViewMode.Filter;
            }

            if (ViewModel.Families.Any() && !ViewModel.DetailItems.Contains(ViewModel.Families))
            {
                ViewModel.DetailItems.Add(ViewModel.Families);
            }

            ViewModel.SelectedTabIndex = 0;
        }

        /// <summary>
        /// Lists system element types that can be copied and have a category, titled "FamilyName:
        /// TypeName", and flags those whose family and type name already exist in the active project.
        /// </summary>
        private void BuildSystemFamiliesList(UIApplication application, Document document)
        {
            LOG.Debug($"Listing system families for {ViewModel.Filename}");

            // Sorting by type name sets the order in which system items are appended to Families.
            var systemFamilies =
                document.GetSystemFamilies()
                    .OrderBy(f => f.Name).ToList();

            var projectSystemFamilies = application.ActiveUIDocument.Document.GetSystemFamilies().OrderBy(f => f.Name)
                .ToList();

            var toAdd = new List<ElementType>();
            // An empty source returns before any item is built.
            if (!systemFamilies.Any())
            {
                return;
            }

            foreach (var item in systemFamilies)
            {
                try
                {
                    // Types that cannot be copied or have no category are not listed.
                    if (item.CanBeCopied && item.Category != null)
                    {
                        var needsToAdd = false;
                        // Title combines family and type, e.g. FamilyName "Basic Wall" and Name
                        // "Generic - 200mm" give "Basic Wall: Generic - 200mm"; existing items are
                        // found by this title.
                        var itemTitle = $"{item.FamilyName}: {item.Name}";
                        var listItem = ViewModel.Families
                            .FirstOrDefault(x => x.ItemTitle == itemTitle);
                        if (listItem == null)
                        {
                            listItem = new ItemViewModel
                            {
                                Id = item.Id,
                                ItemTitle = itemTitle,
                                ItemStatus = ItemStatus.None,
                                ItemType = ItemType.SystemFamily,
                                ItemListType = ItemListType.Families,
                                Category = item.Category.CategoryType == CategoryType.Annotation
                                    ? "Annotation Symbols"
                                    : item.GetCategoryName(),
                                UniqueId = item.UniqueId,
                            };

                            needsToAdd = true;
                        }

                        // Filled region types are shown by their type name alone and grouped under
                        // "Filled Regions" instead of their category.
                        if (item.GetType() == typeof(FilledRegionType))
                        {
                            listItem.ItemTitle = item.Name;
                            listItem.Category = "Filled Regions";
                        }

                        BitmapImage imageType = null;

                        // Image sources are tried in order: FamilyUtils.GetTypeImage, then a
                        // 100x100 element preview, then, for filled regions only, a thumbnail path
                        // under "System Families".
                        try
                        {
                            imageType = FamilyUtils.GetTypeImage(item);
                        }
                        catch (Exception e)
                        {
                            LOG.Error($"Could not extract TypeImage from ElementType {item.Name} - ERROR ", e);
                        }

                        if (imageType == null)
                        {
                            var preview = item.GetPreviewImage(new System.Drawing.Size(100, 100));

                            if (preview != null)
                            {
                                imageType = preview.ToBitmapImage();
                            }

                            else if (preview == null && item.GetType() == typeof(FilledRegionType))
                            {
                                listItem.ImagePath = RevitThumbnail.FindFamilyImagePath(document, ViewModel.Title, 
                                    ViewModel.Thumbnails, "System Families", item);
                            }
                        }
                        
                        if (imageType != null)
                        {
                            listItem.ItemImage = imageType;
                        }

                        // A project type counts as present when both its family name and type name
                        // match, so types from different families that share a name are kept apart.
                        var projItem = projectSystemFamilies.FirstOrDefault(x => x.FamilyName == item.FamilyName && x.Name == item.Name);

                        if (projItem != null)
                        {
                            listItem.ItemStatus = ItemStatus.Exists;
                            listItem.CurrentCopiedId = projItem.Id;
                        }

                        // The title is checked again just before adding so the same title is not
                        // appended twice.
                        if (needsToAdd && ViewModel.Families.Any(g => g.ItemTitle == itemTitle) == false)
                        {
                            ViewModel.Families.Add(listItem);
                        }
                    }
                    else
                    {
                        toAdd.Add(item);
                    }
                }
                catch (Exception exception)
                {
                    LOG.Error($"Failed to load system families for file: {ViewModel.Filename} - ERROR ", exception);
                }
            }
        }
    }
}
