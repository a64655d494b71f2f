/*
 * Fills the presenter's view-model lists with content read from a source: family types from the
 * family file's type catalog, and drafting views, legends, view templates, schedules, sheets,
 * groups and assemblies from a source Revit document. Each builder finds an item by its title in
 * the matching ViewModel collection, creates it only if it is missing, and so merges on repeat
 * calls instead of duplicating. Several builders compare items by name against the active UI
 * document to mark them as already existing, and most pass each item to TrySetElementFromMapping.
 * A list that ends up non-empty is added to ViewModel.DetailItems once, guarded by a Contains
 * check. A failure on one element is logged and the loop moves on to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.ViewModels;
using Common.Logging;
using Avail.RevitPlugin.UI.Enums;
using AVAIL.UI.Core.Extensions;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Views;

namespace Avail.RevitPlugin.UI.Presenters
{
    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        /// <summary>
        /// Reads the .txt type catalog that sits beside ViewModel.Filepath and lists each type name
        /// it holds, marking a name as Exists when the given family already has a symbol with that
        /// name; a null family leaves the symbol list empty, so every entry gets None.
        /// </summary>
        private void BuildTypesFromTypeCatalog(Autodesk.Revit.DB.Family family)
        {
            // Define the number of rows to read 
            // (we just want the first 2000 types defined in the catalog file)
            var currentDocFamilyTypes = new List<FamilySymbol>();
            if (family != null)
            {
                currentDocFamilyTypes = family.GetFamilySymbols();
            }

            // On .NET Framework, code page 1252 is built in. The 'true' passed to the readers lets
            // a byte order mark override it.
            var enc = Encoding.GetEncoding(1252);

            // The catalog path keeps the folder and base name and swaps the extension, so
            // C:\lib\Door.rfa looks for C:\lib\Door.txt; with no such file the method does
            // nothing.
            var typeCatalogFile = Path.GetFileNameWithoutExtension(ViewModel.Filepath) + ".txt";
            var typeCatalogPath = Path.Combine(Path.GetDirectoryName(ViewModel.Filepath), typeCatalogFile);
            if (File.Exists(typeCatalogPath))
            {
                LOG.Debug("Listing family types from catalog for " + ViewModel.Filename);
                char delimiter = ',';

                // This first pass only takes the file's first character as the delimiter, since
                // the header row of a type catalog starts with an empty cell followed by the
                // separator; BOM detection keeps a byte order mark from being read as that
                // character.
                using (var stream = File.Open(typeCatalogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (var reader = new StreamReader(stream, enc, true))
                    {
                        char[] headers = new char[1];
                        reader.Read(headers, 0, 1);
                        delimiter = headers[0];
                    }
                }

                // The file is opened a second time because the first reader has already consumed
                // the delimiter character.
                using (var stream = File.Open(typeCatalogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (var reader = new StreamReader(stream, enc, true))
                    {
                        var parsedTypeCatalog = CSVReader.ParseHeadAndTail(reader, delimiter, '\"');
                        var headers1 = parsedTypeCatalog.Item1;

                        var rows = parsedTypeCatalog.Item2;

                        // The type-name column is the first one with an empty header: for a header
                        // row ",Width##length##feet" the headers are "" and "Width##length##feet",
                        // the loop breaks at once and modelLocation stays 0.
                        int modelLocation = 0;
                        foreach (string header in headers1)
                        {
                            if(header.ToLower() == String.Empty) { break; }

                            modelLocation++;
                        }

                        // Only the type-name column of each row is kept; the other parameter
                        // columns are ignored here.
                        var values = rows.Select(x => x[modelLocation]).ToList();

                        var counter = 0;
                        foreach (var typeName in values.Take(2000))
                        {
                            // parse the data
                            if (string.IsNullOrEmpty(typeName)) continue;

                            // Doubled quotes collapse to single ones before trimming and
                            // unquoting, so a cell written as "a ""b""" comes out as a "b".
                            var tokenizedTypeName = typeName.Replace("\"\"", "\"").Trim().UnquoteString();
                            // This return ends the whole method rather than skipping the row, so
                            // names after the first one that unquotes to empty are not listed.
                            if (string.IsNullOrEmpty(tokenizedTypeName)) { return; }

                            // Matching is done against ViewModel.Families by exact title; a match
                            // is retyped as FamilyType and has its status refreshed, while an
                            // unmatched name becomes a new entry in SubItemList.
                            var existingItem = ViewModel.Families.FirstOrDefault(d => d.ItemTitle == tokenizedTypeName);
                            if (existingItem != null)
                            {
                                existingItem.ItemType = ItemType.FamilyType;
                                existingItem.ItemStatus = currentDocFamilyTypes.Any(q => q.Name == existingItem.ItemTitle)
                                    ? ItemStatus.Exists
                                    : ItemStatus.None;
                            }
                            else
                            {
                                // The Id is not a real element id: it is the SubItemList count at
                                // creation time, so a list holding 3 items gives the new entry id
                                // 3.
                                var listItem = new ItemViewModel
                                {
                                    Id = new ElementId(ViewModel.SubItemList.Count()),
                                    ItemTitle = tokenizedTypeName,
                                    ItemStatus = ItemStatus.None,
                                    ItemType = ItemType.CatalogFamilyType,
                                    ItemListType = ItemListType.FamilyTypes,
                                    Category = "Types In Type Catalog",
                                    IsExpanded = false,
                                    Index = counter
                                };

                                listItem.ItemStatus = currentDocFamilyTypes.Any(q => q.Name == tokenizedTypeName)
                                    ? ItemStatus.Exists
                                    : ItemStatus.None;

                                ViewModel.SubItemList.Add(listItem);
                            }

                            // counter advances for matched and new names alike, so Index is the
                            // position among non-empty catalog names, not among added items.
                            counter++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists the source document's drafting views in ViewModel.Views, then adds legends and
        /// view templates to the same list before registering it in DetailItems.
        /// </summary>
        private void BuildDraftingViewList(UIApplication application, Document document)
        {
            LOG.Debug("Listing drafting views for " + ViewModel.Filename);


            var currentDocDrawingViews = application.ActiveUIDocument.Document.GetDraftingViews();
            var draftingViews = document.GetDraftingViews();

            var orgManager = BrowserOrganization.GetCurrentBrowserOrganizationForViews(document);

            foreach (var view in draftingViews)
            {
                try
                {
                    // Only views whose type element resolves to a ViewFamilyType are listed; the
                    // type is needed by the ItemViewModel constructor.
                    if (document.GetElement(view.GetTypeId()) is ViewFamilyType draftingViewType)
                    {
                        bool bAdd = false;
                        //check for existing item
                        var listItem = ViewModel.Views.FirstOrDefault(x => x.ItemTitle == view.Name);
                        if (listItem == null)
                        {
                            listItem = new ItemViewModel(view, draftingViewType)
                            {
                                ImagePath = RevitThumbnail.FindViewImagePath(document, ViewModel.Title, ViewModel.Thumbnails, "Drafting Views", view)
                            };

                            bAdd = true;
                        }

                        // The mapping is applied to both new and already listed items, and it runs
                        // before a new item is added to the list.
                        TrySetElementFromMapping(application.ActiveUIDocument.Document, listItem);

                        if (bAdd)
                        {
                            ViewModel.Views.Add(listItem);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LOG.Error("Failed to add view to list - ERROR ", ex);
                }
            }

            // These two calls come before the DetailItems check so that a source with only legends
            // or view templates still gets its Views list registered.
            BuildLegendsList(application, document);
            BuildViewTemplatesList(application, document);

            if (ViewModel.Views.Any() && !ViewModel.DetailItems.Contains(ViewModel.Views))
            {
                ViewModel.DetailItems.Add(this.ViewModel.Views);
            }
        }

        /// <summary>
        /// Lists schedules in ViewModel.Schedules, taking the category of new items from the
        /// project browser organization when one is in effect.
        /// </summary>
        private void BuildSchedulesList(UIApplication application, Document document)
        {
            LOG.Debug("Listing schedules for " + ViewModel.Filename);

            var schedules = document.GetSchedules();
            if (!schedules.Any()) { return; }

            var orgManager = BrowserOrganization.GetCurrentBrowserOrganizationForSchedules(document);

            foreach (var view in schedules)
            {
                try
                {
                    bool bAdd = false;
                    //check for existing item
                    var listItem = ViewModel.Schedules.FirstOrDefault(x => x.ItemTitle == view.Name);
                    if (listItem == null)
                    {
                        listItem = new ItemViewModel(view);

                        //set the folder category
                        if (orgManager != null)
                        {
                            // Only the first browser folder is used as the category; existing
                            // items keep their earlier category.
                            var folderItems = orgManager.GetFolderItems(view.Id);
                            if (folderItems.Any())
                            {
                                listItem.Category = folderItems.First().Name;
                            }
                        }

                        bAdd = true;
                    }

                    if(bAdd)
                    {
                        ViewModel.Schedules.Add(listItem);
                    }

                    TrySetElementFromMapping(application.ActiveUIDocument.Document, listItem);
                }
                catch (Exception ex)
                {
                    LOG.Error("Failed to add schedule item to list - ERROR", ex);
                }
            }

            if (ViewModel.Schedules.Any() && !ViewModel.DetailItems.Contains(ViewModel.Schedules))
            {
                ViewModel.DetailItems.Add(this.ViewModel.Schedules);
            }
        }

        /// <summary>
        /// Adds legends to ViewModel.Views and marks those whose name also appears among the active
        /// document's legends.
        /// </summary>
        private void BuildLegendsList(UIApplication application, Document document)
        {
            LOG.Debug("Listing legends for " + ViewModel.Filename);

            var views = document.GetLegends();
            var currentDocViews = application.ActiveUIDocument.Document.GetLegends();
            if (!views.Any())
            {
                return;
            }

            foreach (var view in views)
            {
                try
                {
                    bool bAdd = false;
                    //check for existing item
                    var listItem = ViewModel.Views.FirstOrDefault(x => x.ItemTitle == view.Name);
                    if (listItem == null)
                    {
                        listItem = new ItemViewModel(view);
                        bAdd = true;
                    }

                    // A name match records the active document's legend id in CurrentCopiedId and
                    // sets Exists; with no match the status is left as it was.
                    var currentView = currentDocViews.FirstOrDefault(x => listItem.ItemTitle == x.Name);
                    if (currentView != null)
                    {
                        listItem.CurrentCopiedId = currentView.Id;
                        listItem.ItemStatus = ItemStatus.Exists;
                    }

                    if (bAdd)
                    {
                        ViewModel.Views.Add(listItem);
                    }

                    TrySetElementFromMapping(application.ActiveUIDocument.Document, listItem);
                }
                catch (Exception ex)
                {
                    LOG.Error("Failed to add legend item to list - ERROR ", ex);
                }
            }
        }

        /// <summary>
        /// Adds view templates to the Views list through its ListItems and marks those already
        /// present by name in the active document.
        /// </summary>
        private void BuildViewTemplatesList(UIApplication application, Document document)
        {
            LOG.Debug("Listing view templates for " + ViewModel.Filename);

            var viewTemplates = document.GetViewTemplates();
            if (!viewTemplates.Any())
            {
                return;
            }

            var currentDocViews = application.ActiveUIDocument.Document.GetViewTemplates();

            foreach (var view in viewTemplates)
            {
                try
                {
                    bool bAdd = false;
                    //check for existing item
                    var listItem = ViewModel.Views.ListItems.FirstOrDefault(x => x.ItemTitle == view.Name);
                    if (listItem == null)
                    {
                        listItem = new ItemViewModel(view);
                        bAdd = true;
                    }
                    
                    if (bAdd)
                    {
                        ViewModel.Views.ListItems.Add(listItem);
                    }

                    // A matching template name in the active document sets Exists and records that
                    // template's id as CurrentCopiedId.
                    var currentView = currentDocViews.FirstOrDefault(x => x.Name == view.Name);
                    if (currentView != null)
                    {
                        listItem.ItemStatus = ItemStatus.Exists;
                        listItem.CurrentCopiedId = currentView.Id;
                    }

                    TrySetElementFromMapping(application.ActiveUIDocument.Document, listItem);
                }
                catch (Exception ex)
                {
                    LOG.Error("Failed to add view template item to list - ERROR ", ex);
                }
            }
        }

        /// <summary>
        /// Lists sheets in ViewModel.Sheets and sorts them into categories by what they contain.
        /// </summary>
        private void BuildSheetsList(UIApplication application, Document document)
        {
            LOG.Debug("Listing sheets for " + ViewModel.Filename);

            var sheets = document.GetSheets();
            var orgManager = BrowserOrganization.GetCurrentBrowserOrganizationForSheets(document);
            if (!sheets.Any())
            {
                return;
            }

            foreach (var sheet in sheets)
            {
                try
                {
                    bool canAdd = false;
                    //check for existing item
                    var title = sheet.SheetNumber + " - " + sheet.Name;
                    var listItem = ViewModel.Sheets.FirstOrDefault(x => x.ItemTitle == title);
                    if (listItem == null)
                    {
                        listItem = new ItemViewModel(sheet);
                        canAdd = true;
                    }

                    // The category is reset on every call and then overwritten in order: browser
                    // folder, then the not-loadable rule, then Placeholders, so a placeholder
                    // always ends up under Placeholders.
                    listItem.Category = "Sheets (Loadable)";

                    //set the folder category
                    if (orgManager != null)
                    {
                        var folderItems = orgManager.GetFolderItems(sheet.Id).ToList();
                        if (folderItems.Any())
                        {
                            listItem.Category = folderItems.First().Name;
                        }
                    }

                    var viewIds = sheet.GetAllPlacedViews().ToList();
                    foreach (var viewId in viewIds)
                    {
                        var view = document.GetElement(viewId);
                        var viewType = view.GetType();
                    }

                    // The test compares exact runtime types, so a sheet holding a floor plan
                    // (ViewPlan), 3D view or section goes to Sheets (Not Loadable) and becomes
                    // NonEditable; otherwise it gets None and InstanceCount is the number of
                    // placed views, for example 2 for a sheet with two drafting views.
                    if (viewIds.Any(e => document.GetElement(e).GetType() == typeof(View3D) || 
                                         document.GetElement(e).GetType() == typeof(ViewPlan) || 
                                         document.GetElement(e).GetType() == typeof(ViewSection)))
                    {
                        listItem.Category = "Sheets (Not Loadable)";
                        listItem.ItemStatus = ItemStatus.NonEditable;
                    }
                    else
                    {
                        listItem.ItemStatus = ItemStatus.None;
                        var views = sheet.GetAllPlacedViews().ToList();
                        listItem.InstanceCount = views.Count;
                    }

                    if (sheet.IsPlaceholder)
                    {
                        listItem.Category = "Placeholders";
                    }

                    listItem.ImagePath = RevitThumbnail.FindViewImagePath(document, ViewModel.Title, ViewModel.Thumbnails, "Sheets", sheet);

                    if (canAdd)
                    {
                        ViewModel.Sheets.Add(listItem);
                    }

                    TrySetElementFromMapping(application.ActiveUIDocument.Document, listItem);
                }
                catch (Exception ex)
                {
                    LOG.Error("Failed to add sheet item to list - ERROR ", ex);
                }
            }

            if (ViewModel.Sheets.Any() && !ViewModel.DetailItems.Contains(ViewModel.Sheets))
            {
                ViewModel.DetailItems.Add(this.ViewModel.Sheets);
            }
        }

        /// <summary>
        /// Lists groups that can be copied, with their category name, element id and unique id
        /// taken from the source element.
        /// </summary>
        private void BuildGroupsList(UIApplication application, Document document)
        {
            LOG.Debug("Listing groups for " + ViewModel.Filename);
            
            // The CanBeCopied filter is passed to GetGroups, so groups that fail it never reach
            // the list.
            var groups = document.GetGroups(x => x.CanBeCopied);
            if (!groups.Any())
            {
                return;
            }

            foreach (var item in groups)
            {
                try
                {
                    bool bAdd = false;
                    //check for existing item
                    var listItem = ViewModel.Groups.FirstOrDefault(x => x.ItemTitle == item.Name);
                    if (listItem == null)
                    {
                        listItem = new ItemViewModel()
                        {
                            ItemTitle = item.Name,
                            ItemStatus = ItemStatus.None,
                            ItemType = ItemType.Group,
                            ItemListType = ItemListType.Groups,
                            Category = item.Category.Name,
                            Id = item.Id,
                            UniqueId = item.UniqueId
                        };

                        bAdd = true;
                    }

                    if (bAdd)
                    {
                        ViewModel.Groups.Add(listItem);
                    }

                    TrySetElementFromMapping(application.ActiveUIDocument.Document, listItem);
                }
                catch (Exception ex)
                {
                    LOG.Error("Failed to add sheet item to list - ERROR", ex);
                }
            }
            if (ViewModel.Groups.Any() && !ViewModel.DetailItems.Contains(ViewModel.Groups))
            {
                ViewModel.DetailItems.Add(this.ViewModel.Groups);
            }
        }

        /// <summary>
        /// Lists the source document's assemblies in ViewModel.Assemblies without marking existing
        /// ones or applying any mapping.
        /// </summary>
        private void BuildAssembliesList(UIApplication application, Document document)
        {
            LOG.Debug("Listing assemblies for " + ViewModel.Filename);

            var assemblies = document.GetAssemblies();
            var currentDocAssemblies = application.ActiveUIDocument.Document.GetAssemblies();

            if (!assemblies.Any())
            {
                return;
            }

            foreach (var item in assemblies)
            {
                try
                {
                    // The item is built for every assembly but is added only when no entry with
                    // the same title is already there, so repeated calls keep the first entry.
                    var listItem = new ItemViewModel()
                    {
                        ItemTitle = item.Name,
                        ItemStatus = ItemStatus.None,
                        ItemType = ItemType.Assembly,
                        ItemListType = ItemListType.Assemblies,
                        Category = item.Category.Name,
                        Id = item.Id,
                        UniqueId = item.UniqueId
                    };

                    if (!ViewModel.Assemblies.Any(g => g.ItemTitle == item.Name))
                    {
                        ViewModel.Assemblies.Add(listItem);
                    }
                }
                catch (Exception ex)
                {
                    LOG.Error("Failed to add assembly item to list - ERROR ", ex);
                }
            }

            // The Assemblies list joins DetailItems only once and only when it holds at least one
            // item.
            if (ViewModel.Assemblies.Any() && !ViewModel.DetailItems.Contains(ViewModel.Assemblies))
            {
                ViewModel.DetailItems.Add(this.ViewModel.Assemblies);
            }
        }

    }
}
