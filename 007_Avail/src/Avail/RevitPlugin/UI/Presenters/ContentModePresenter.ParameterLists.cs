/*
 * Fills the content-mode view model's detail lists from a Revit document. It builds materials,
 * parameter items for family or project files, family types under a family item, views and
 * schedules under a sheet item, and fabrication parts found on disk. Each builder adds or replaces
 * ItemViewModel entries in ViewModel collections. It adds the owning list to DetailItems only when
 * that list has items and is not already there, so a tab shows only for a non-empty list. Every
 * parameter item passes through BuildParameterItem. Fabrication parts are listed from files and
 * then re-copied into the active fabrication configuration for any part already loaded there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.Windows.Data;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AVAIL.UI.Core.Extensions;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using static Avail.RevitPlugin.UI.Utils.FamilyUtils;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Helpers;
using Microsoft.Win32;
using Avail.RevitPlugin.UI.Models;
using Avail.RevitPlugin.UI.Events;
using static Avail.RevitPlugin.UI.Helpers.RevitApp;
using AVAIL.Elements.SDK;
using System.Xml;

namespace Avail.RevitPlugin.UI.Presenters
{
    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        #region PRIVATE METHODS

        private void BuildMaterialsList(UIApplication application, Document document)
        {
            LOG.Debug("Listing materials for " + ViewModel.Filename);

            // Materials come from the document being shown, which may differ from the active UI
            // document.
            var materials = document.GetMaterials();
            var currentDocumentMaterials = application.ActiveUIDocument.Document.GetMaterials();

            // With no materials the method returns before the DetailItems and Groups cleanup
            // below, so both are left as they were.
            if (!materials.Any())
            {
                return;
            }

            foreach (var material in materials)
            {
                // Each material has its own try, so a material that throws (for example a null
                // Category on material.Category.Name) is logged and skipped without stopping the
                // rest.
                try
                {
                    // add material to materials list
                    ItemViewModel _createdItem = new ItemViewModel
                    {
                        ItemTitle = material.Name,
                        ItemStatus = Enums.ItemStatus.None,
                        ItemType = Enums.ItemType.Material,
                        ItemListType = Enums.ItemListType.Materials,
                        Category = material.Category.Name,
                        Id = material.Id,
                        UniqueId = material.UniqueId
                    };

                    // Titles are the duplicate key: if two materials share a name, only the first
                    // one is listed.
                    if (!ViewModel.Materials.ListItems.Any(g => g.ItemTitle == material.Name))
                    {
                        ViewModel.Materials.ListItems.Add(_createdItem);
                    }
                    // A group with the same title as a material is removed from Groups, so the
                    // name shows only under Materials; for example material "Concrete" removes
                    // group "Concrete".
                    if (ViewModel.Groups.ListItems.Any(g => g.ItemTitle == material.Name))
                    {
                        var duplicateMaterial = ViewModel.Groups.ListItems.FirstOrDefault(x => x.ItemTitle == material.Name);
                        if (duplicateMaterial != null)
                        {
                            ViewModel.Groups.ListItems.Remove(duplicateMaterial);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LOG.Error("Failed to add material item to list - ERROR", ex);
                }
            }

            // The Contains check keeps a rebuild from adding the same list to DetailItems twice.
            if (ViewModel.Materials.Any() && !ViewModel.DetailItems.Contains(ViewModel.Materials))
            {
                ViewModel.DetailItems.Add(ViewModel.Materials);
            }

            // Groups may have just been emptied by the removals above; if so, its tab entry is
            // taken out of DetailItems.
            if (!ViewModel.Groups.Any())
            {
                var _itemList = ViewModel.DetailItems.FirstOrDefault(x => x.TabContentType == Enums.TabContentType.Groups);
                if (_itemList != null)
                {
                    ViewModel.DetailItems.Remove(_itemList);
                }
            }
        }

        private void BuildFamilyTypeParameters(Document document)
        {
            LOG.Debug("START");

            LOG.Debug("Adding Family Types as Parameters");
            // Items that ItemViewModelParameterComparer treats as equal are added to the set only
            // once before they are copied into ParametersViewModel.
            var _lParameterViewModels = new HashSet<ItemViewModel>(new ItemViewModel.ItemViewModelParameterComparer());
            foreach (var typeItemViewModel in ViewModel.SubItemList.ListItems)
            {
                // Makes one "Family Type" item per entry already in SubItemList; type "600mm"
                // becomes "Family Type: 600mm". It uses the same " Family Parameters" category
                // string as BuildFamilyParameters, so these items group with the family-level
                // ones.
                var _parameterViewModel = new ItemViewModel
                {
                    ParameterKey = "Family Type",
                    ParameterValue = typeItemViewModel.ItemTitle,

                    ItemTitle = "Family Type: " + typeItemViewModel.ItemTitle,
                    ItemType = Enums.ItemType.Parameter,
                    ItemListType = Enums.ItemListType.Parameters,
                    Category = " Family Parameters",
                    UniqueId = typeItemViewModel.UniqueId
                };

                _parameterViewModel.SetItemStatus(ViewModel.AvailParameters);
                _lParameterViewModels.Add(_parameterViewModel);
            }

            foreach (var _item in _lParameterViewModels)
            {
                ViewModel.ParametersViewModel.Add(_item);
            }

            LOG.Debug("Adding unique parameters from types");
            var _manager = document.FamilyManager;
            // Names are gathered and sorted so each type emits its parameters alphabetically; each
            // name is looked up again with get_Parameter inside the type loop.
            var _parameterNames = new List<string>();
            foreach (FamilyParameter _parameter in _manager.Parameters)
            {
                _parameterNames.Add(_parameter.Definition.Name);
            }

            _parameterNames.Sort();
            var _countOfTypes = 0;
            foreach (Autodesk.Revit.DB.FamilyType _type in _manager.Types)
            {
                // The counter is checked before a type is processed and incremented after it.
                // Types 0 to 100 run, and on the 102nd the method returns, so at most 101 types
                // contribute parameters.
                if (_countOfTypes > 100)
                {
                    return;
                }

                var _typeName = _type.Name.Trim();
                // A blank type name falls back to the document title, because the name is used as
                // the item category.
                if (string.IsNullOrEmpty(_type.Name.Trim()))
                {
                    _typeName = document.Title;
                }

                foreach (var _parameterName in _parameterNames)
                {
                    try
                    {
                        var _parameter = _manager.get_Parameter(_parameterName);

                        var _value = GetParameterInformation(_type, _parameter);
                        // A null value means no information came back for this type and parameter,
                        // so no item is built.
                        if (_value == null)
                        {
                            continue;
                        }

                        // Only ElementId, Integer and String parameters become items, so
                        // parameters stored as Double are left out.
                        if (_parameter.StorageType == StorageType.ElementId || _parameter.StorageType == StorageType.Integer || _parameter.StorageType == StorageType.String)
                        {
                            // The type name is passed as the category, so each type's values are
                            // grouped under that type.
                            BuildParameterItem(_parameterName, _value, _typeName);
                            // add False/True parameters
                            if (string.Equals(_value, "True") || string.Equals(_value, "False"))
                            {
                                var _sParameter = "Family Type Parameter";
                                _value = _parameterName + " (" + _value + ")";
                                BuildParameterItem(_sParameter, _value, _typeName);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures are caught per parameter, so one bad parameter is logged and
                        // the loop moves on to the next name.
                        LOG.Error("Failed to add parameter from type - ERROR ", ex);
                    }
                }
                _countOfTypes++;
            }
        }

        /// <summary>
        /// Adds family-level items in a fixed order: Revit category, Revit version, then each entry
        /// of BUILT_IN_RFA_PARAMETERS found on the owner family.
        /// </summary>
        private void BuildFamilyParameters(Document document)
        {
            // manually added parameters not built in
            try
            {
                LOG.Debug("Adding Family Category Parameter");
                // A null OwnerFamily or FamilyCategory throws here and is caught, so the version
                // and built-in steps still run.
                BuildParameterItem("Revit Category", document.OwnerFamily.FamilyCategory.Name, " Family Parameters");
            }
            catch (Exception ex)
            {
                LOG.Error("Failed to add Family parameter - ERROR ", ex);
            }

            try
            {
                LOG.Debug("Adding Revit Version Parameter");
                // FileYear 2024 gives the value "Revit 2024".
                var _revitVersion = $"Revit {ViewModel.FileYear}";
                BuildParameterItem("Revit Version", _revitVersion, " Family Parameters");
            }
            catch (Exception ex)
            {
                LOG.Error("Failed to add Revit Version Parameter - ERROR ", ex);
            }

            // add built in parameters
            foreach (var _lookup in BUILT_IN_RFA_PARAMETERS)
            {
                LOG.Debug($"RFA BuiltInParameter '{_lookup}'");

                // The null-conditional makes a missing OwnerFamily yield a null parameter, which
                // is skipped by the check below.
                var _parameter = document.OwnerFamily?.get_Parameter(_lookup);

                if (_parameter == null || !_parameter.HasValue)
                {
                    continue;
                }

                var _value = GetParameterInformation(_parameter, document);

                // Empty values are dropped before the try, so no boolean pairing is attempted for
                // them.
                if (string.IsNullOrEmpty(_value))
                {
                    continue;
                }

                try
                {
                    var _key = _parameter.Definition.Name;
                    // The Host value is read as an integer and shown as its FamilyHostingBehavior
                    // name. An integer that is not a defined member prints as the number itself.
                    if (_key == "Host" && int.TryParse(_value, out var hostIndex))
                    {
                        _value = ((FamilyHostingBehavior)hostIndex).ToString();
                    }

                    BuildParameterItem(_key, _value, " Family Parameters");

                    // Same True/False pairing as for types, with key "Family Parameter" and the
                    // definition name in the value.
                    if (string.Equals(_value, "True") || string.Equals(_value, "False"))
                    {
                        _key = "Family Parameter";
                        _value = _parameter.Definition.Name + " (" + _value + ")";
                        BuildParameterItem(_key, _value, " Family Parameters");
                    }
                }
                catch (Exception ex)
                {
                    LOG.Error("RFA BuiltInParameter - ERROR ", ex);
                }
            }
        }

        /// <summary>
        /// Project counterpart of BuildFamilyParameters, using the category "Project Parameters"
        /// (no leading space) and BUILT_IN_RVT_PARAMETERS read from ProjectInformation.
        /// </summary>
        private void BuildProjectParameters(Document document)
        {
            // manually added parameters not built in
            try
            {
                var _revitVersion = $"Revit {ViewModel.FileYear}";
                BuildParameterItem("Revit Version", _revitVersion, "Project Parameters");
            }
            catch (Exception ex)
            {
                LOG.Error("Revit Version - ERROR ", ex);
            }

            // add built in parameters
            foreach (var _lookup in BUILT_IN_RVT_PARAMETERS)
            {
                // A null ProjectInformation yields a null parameter and the lookup is skipped.
                var _parameter = document.ProjectInformation?.get_Parameter(_lookup);

                if (_parameter == null || !_parameter.HasValue)
                {
                    continue;
                }

                // No empty check here; BuildParameterItem drops an empty value itself.
                var _value = GetParameterInformation(_parameter, document);

                try
                {
                    BuildParameterItem(_parameter.Definition.Name, _value, "Project Parameters");
                }
                catch (Exception ex)
                {
                    LOG.Error("Failed to add RVT BuiltInParameter - ERROR", ex);
                }
            }
        }

        /// <summary>
        /// Single sink for parameter items: it builds the item, sets its status and appends it to
        /// ParametersViewModel.
        /// </summary>
        private void BuildParameterItem(string parameterKey, string parameterValue, string itemCategory)
        {
            // An empty key or value is silently dropped, so callers do not need to check before
            // calling.
            if (string.IsNullOrEmpty(parameterKey) || string.IsNullOrEmpty(parameterValue))
            {
                return;
            }

            var _parameterViewModel = new ItemViewModel
            {
                ParameterKey = parameterKey,
                ParameterValue = parameterValue,
                ItemTitle = parameterKey + ": " + parameterValue,
                ItemType = Enums.ItemType.Parameter,
                ItemListType = Enums.ItemListType.Parameters,
                Category = itemCategory
            };

            // Status is set from ViewModel.AvailParameters before the item is added to the list.
            _parameterViewModel.SetItemStatus(ViewModel.AvailParameters);
            ViewModel.ParametersViewModel.Add(_parameterViewModel);
        }

        /// <summary>
        /// Entry point for the parameters tab. It runs only when ContentDto and its Parameters are
        /// present; otherwise it logs a warning and leaves ParametersViewModel untouched.
        /// </summary>
        private void BuildRevitParametersList(Document document)
        {
            // add built in parameters
            if (ViewModel.ContentDto != null && ViewModel.ContentDto.Parameters != null)
            {
                // Clearing first keeps repeated builds from stacking items.
                ViewModel.ParametersViewModel.Clear();

                // Family documents get family-level items, then per-type items. A document that is
                // neither a family nor the Project file type gets no items.
                if (document.IsFamilyDocument)
                {
                    BuildFamilyParameters(document);

                    BuildFamilyTypeParameters(document);
                }
                else if (ViewModel.FileType == Enums.RevitFileType.Project)
                {
                    BuildProjectParameters(document);
                }

                if (ViewModel.ParametersViewModel.HasItems && !ViewModel.DetailItems.Contains(ViewModel.ParametersViewModel))
                {
                    ViewModel.DetailItems.Add(ViewModel.ParametersViewModel);
                }
            }
            else
            {
                LOG.Warn("ViewModel.Content OR ViewModel.Content.Parameters is NULL!");
            }
        }

        /// <summary>
        /// Builds the child item for one family symbol, attaches it to parentListItem.Children and
        /// returns it.
        /// </summary>
        private ItemViewModel BuildFamilyTypeListItem(Document activeDoc, FamilySymbol symbol, ItemViewModel parentListItem)
        {
            var originalImage = new System.Windows.Media.Imaging.BitmapImage();

            if (ViewModel.ImageSource != null)
            {
                if (ViewModel.ImageSource is System.Windows.Media.ImageSource source)
                {
                    originalImage = source.ToBitmapImage();
                }
            }

            var _itemListViewModel = new ItemViewModel();
            try
            {
                // A symbol with a blank name returns a default ItemViewModel that is not attached
                // to the parent.
                if (!symbol.Name.Trim().Equals(string.Empty))
                {
                    // Looks for a family of the same name in the active document and a symbol of
                    // the same name in it. A match supplies CurrentCopiedId and makes the status
                    // Added.
                    Family _activeFamily = activeDoc.GetExistingFamilyInProject(symbol.Family.Name);
                    FamilySymbol _newSymbol = activeDoc.FindFamilySymbolByFamily(_activeFamily, x => x.Name == symbol.Name);

                    _itemListViewModel = new ItemViewModel
                    {
                        Id = symbol.Id,
                        ItemTitle = symbol.Name,
                        ItemType = parentListItem.ItemType == Enums.ItemType.NestedFamily ? Enums.ItemType.NestedFamilyType : Enums.ItemType.FamilyType,
                        ItemListType = Enums.ItemListType.FamilyTypes,
                        Category = "Types",
                        TypeId = symbol.GetTypeId(),
                        CurrentCopiedId = _newSymbol?.Id,
                        UniqueId = symbol.UniqueId
                    };

                    System.Windows.Media.Imaging.BitmapImage? loadedImage = null;

                    // An image failure is logged and the type is still listed, with a null image.
                    try
                    {
                        loadedImage = GetTypeImage(symbol);
                    }
                        catch (Exception ex)
                    {
                        LOG.Error($"Unable to extract Image from FamilySymbol {symbol.Name} in Family {parentListItem.ItemTitle} - ERROR ", ex);
                    }

                    _itemListViewModel.ItemImage = loadedImage;

                    _itemListViewModel.ItemStatus = _newSymbol != null ? Enums.ItemStatus.Added : Enums.ItemStatus.None;
                    _itemListViewModel.FamilySymbol = symbol;
                    // The category's element id value is cast to BuiltInCategory.
                    _itemListViewModel.BuiltInCategory = (BuiltInCategory)symbol.Family.FamilyCategory.Id.Value;
                    _itemListViewModel.Parent = parentListItem;
                    // Attaching here is what BuildFamilyTypesList relies on, since it reads
                    // Children instead of the return value.
                    parentListItem.Children.Add(_itemListViewModel);
                }
            }
            catch (Exception ex)
            {
                // On failure the returned item may be partly filled and is not attached to the
                // parent.
                LOG.Error("Failed to add family type '" + symbol.Name + "' to list. ERROR ", ex);
            }

            return _itemListViewModel;
        }

        /// <summary>
        /// Rebuilds a family item's types: it clears Children, adds one child per symbol, then
        /// merges the children into SubItemList by Id.
        /// </summary>
        private void BuildFamilyTypesList(Document activeDoc, ItemViewModel familyItem, Family family)
        {
            familyItem.Children?.Clear();

            var symbols = family.GetFamilySymbols();

            foreach (var symbol in symbols)
            {
                BuildFamilyTypeListItem(activeDoc, symbol, familyItem);
            }

            foreach (var item in familyItem.Children)
            {
                var existing = familyItem.SubItemList.FirstOrDefault(x => x.Id == item.Id);

                if (existing == null)
                {
                    familyItem.SubItemList.Add(item);
                }
                else
                {
                    // An existing entry with the same Id is removed and the new one appended, so a
                    // replaced type moves to the end of the list.
                    familyItem.SubItemList.Remove(existing);
                    familyItem.SubItemList.Add(item);
                }

                // Set inside the loop, so a family with no types keeps its previous title; family
                // "Door" gives "Door Types".
                familyItem.SubItemList.ParentItemTitle = $"{familyItem.ItemTitle} Types";
            }

            // Non-editable in-place families are marked NonEditable and skip the mapping lookup.
            if (!family.IsEditable && family.IsInPlace)
            {
                familyItem.ItemStatus = Enums.ItemStatus.NonEditable;
            }
            else
            {
                // Status starts from CurrentCopiedId, and TrySetElementFromMapping can then raise
                // it to Exists.
                familyItem.ItemStatus = familyItem.CurrentCopiedId != null ? Enums.ItemStatus.Added : Enums.ItemStatus.None;
                TrySetElementFromMapping(activeDoc, familyItem);
            }

            familyItem.SubItemList.Count(x => !string.IsNullOrEmpty(x.ImagePath) || x.ItemImage != null);

            familyItem.SubItemList.ViewMode = AVAIL.UI.Core.Enums.ViewMode.CardView;
            // Counts every SubItemList entry, including ones kept from earlier builds that were
            // not replaced.
            familyItem.InstanceCount = familyItem.SubItemList.Count();
        }

        /// <summary>
        /// Fills a sheet item with the views and schedules placed on that sheet.
        /// </summary>
        private void BuildViewsOnSheetList(ItemViewModel sheetListItem, ViewSheet sheet)
        {
            sheetListItem.Children?.Clear();

            var viewIds = sheet.GetAllPlacedViews().ToList();
            var schedulesOnSheet = sheet.GetSchedules();

            foreach (var viewId in viewIds)
            {
                // Only placed views already present in ViewModel.Views are listed; the others are
                // skipped.
                var actualViewItem = ViewModel.Views.FirstOrDefault(x => x.Id == viewId);

                if (actualViewItem != null)
                {
                    // Parent is set on the item from ViewModel.Views before a new ItemViewModel is
                    // built from it for Children.
                    actualViewItem.Parent = sheetListItem;
                    sheetListItem.Children.Add(new ItemViewModel(actualViewItem));
                }
            }

            foreach (var scheduleItem in ViewModel.Schedules.Where(x => schedulesOnSheet.Contains(x.Id)))
            {
                scheduleItem.Parent = sheetListItem;
                sheetListItem.Children.Add(new ItemViewModel(scheduleItem));
            }

            // Same merge by Id as for family types, except that every child is also made visible.
            foreach (var item in sheetListItem.Children)
            {
                var existing = sheetListItem.SubItemList.FirstOrDefault(x => x.Id == item.Id);
                item.IsVisible = true;

                if (existing == null)
                {
                    sheetListItem.SubItemList.Add(item);
                }
                else
                {
                    sheetListItem.SubItemList.Remove(existing);
                    sheetListItem.SubItemList.Add(item);
                }

                // A sheet titled "A101" gets "A101 > Views".
                sheetListItem.SubItemList.ParentItemTitle = $"{sheetListItem.ItemTitle} > Views";
            }
        }

        /// <summary>
        /// Lists fabrication part files returned for ViewModel.Filepath, then restores any already
        /// loaded in the active configuration.
        /// </summary>
        private void BuildFabricationPartsList()
        {
            LOG.Debug("Listing fabrication parts for " + ViewModel.Filename);

            var parts = Fabrication.GetFabricationParts(ViewModel.Filepath);

            foreach (var part in parts)
            {
                // Parts are matched by file name without extension, so two files with the same
                // name in different folders give one item.
                var _item = ViewModel.FabricationPartsList.FirstOrDefault(x => x.ItemTitle == Path.GetFileNameWithoutExtension(part));
                if (_item == null)
                {
                    _item = new ItemViewModel
                    {
                        Id = new ElementId(ViewModel.SubItemList.Count()),
                        ItemTitle = Path.GetFileNameWithoutExtension(part),
                        ItemType = Enums.ItemType.FabricationPart,
                        ItemListType = Enums.ItemListType.FabricationParts,
                        Category = new DirectoryInfo(part).Parent.Name,
                        ItemPath = part
                    };

                    // A .png with the same path and name is used as the item's image when it
                    // exists.
                    var imagePath = System.IO.Path.ChangeExtension(part, ".png");
                    if (File.Exists(imagePath))
                    {
                        _item.ImagePath = imagePath;
                    }

                    ViewModel.FabricationPartsList.Add(_item);
                }
            }

            ViewModel.FabricationPartsList.ParentItemTitle = "Fabrication Parts";
            // CurrentPage is incremented on every call.
            ViewModel.FabricationPartsList.CurrentPage ++;
            ViewModel.FabricationPartsList.TabContentType = Enums.TabContentType.FabricationParts;
            ViewModel.FabricationPartsList.ViewMode = AVAIL.UI.Core.Enums.ViewMode.ListView;

            if (ViewModel.FabricationPartsList.Any() && !ViewModel.DetailItems.Contains(ViewModel.FabricationPartsList))
            {
                ViewModel.DetailItems.Add(ViewModel.FabricationPartsList);
            }

            ViewModel.SelectedTabIndex = 0;

            // Runs after the list is filled, because it looks up file paths in
            // FabricationPartsList.
            RestoreAlreadyLoadedParts(RevitApp.UIApplication);
        }

        /// <summary>
        /// For each item file loaded in the current fabrication configuration, it finds the listed
        /// part with the same name and copies that file into the configuration.
        /// </summary>
        private void RestoreAlreadyLoadedParts(UIApplication application)
        {
            try
            {
                var config = Fabrication.GetValidFabricationConfiguration(application);
                if (config == null)
                {
                    return;
                }

                // The configuration is reloaded before reading its loaded item files.
                config.ReloadConfiguration();

                foreach (var part in config.GetAllLoadedItemFiles())
                {
                    // Compares the identifier's file name with item titles without regard to case;
                    // a part with no match gives a null path and is skipped.
                    var filePath = ViewModel.FabricationPartsList.FirstOrDefault(item => item.ItemTitle.Equals(Path.GetFileNameWithoutExtension(part.Identifier), StringComparison.InvariantCultureIgnoreCase))?.ItemPath;

                    if (!string.IsNullOrWhiteSpace(filePath))
                    {
                        Fabrication.CopyFileToConfiguration(config, filePath);
                    }
                }
            }
            catch (Exception ex)
            {
                // One exception ends the whole restore and is only logged, so later parts are not
                // copied.
                LOG.Error(ex);
            }
        }

        #endregion

        /// <summary>
        /// Marks an item Exists when any element id mapped to it resolves in the active document.
        /// With several resolving ids, the last one sets CurrentCopiedId; with none, the item is
        /// unchanged.
        /// </summary>
        private void TrySetElementFromMapping(Document activeDocument, ItemViewModel itemViewModel)
        {
            var elementIdsFromMappings = ViewModel.TryFindItemMapping(itemViewModel.Id);
            if (elementIdsFromMappings.Count > 0)
            {
                foreach (var elementId in elementIdsFromMappings)
                {
                    Element? element = activeDocument.GetElement(elementId);
                    if (element != null)
                    {
                        itemViewModel.ItemStatus = Enums.ItemStatus.Exists;
                        itemViewModel.CurrentCopiedId = element.Id;
                    }
                }
            }
        }
        
        /// <summary>
        /// Reports the selected tab's content type, the search text and the number of visible
        /// results to Track. A failed lookup or tracking call is logged and does not reach the
        /// caller.
        /// </summary>
        private void OnSearchComplete(UIApplication application, ItemListViewModel listViewModel)
        {
            try
            {
                Track(Mappings.TAB_CONTENT_TYPE_MAPPING[ViewModel.SelectedTab], "Search", listViewModel.TextSearch, listViewModel.ListCollectionView.Count);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Search completion is never blocked.
        /// </summary>
        private bool CanSearchComplete()
        {
            return true;
        }
    }
}
