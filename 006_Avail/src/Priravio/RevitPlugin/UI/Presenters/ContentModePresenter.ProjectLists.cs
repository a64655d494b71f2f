/*
 * Fills the content-mode view model's lists from a source Revit document so items can be picked
 * from it: family type names from a type catalog text file beside the family, and drafting views,
 * legends, view templates, schedules, sheets, groups and assemblies. Builders look up entries
 * already in a list by title and reuse them, so calling a builder again does not duplicate an
 * entry. Most builders check each entry against the active UI document, either by name to mark it
 * as already present or through TrySetElementFromMapping. The views, schedules, sheets, groups and
 * assemblies lists are added to DetailItems once, when they have items. Legends and view templates
 * share the Views list and are only registered through BuildDraftingViewList, which calls them
 * before that step.
 */
namespace Avail.RevitPlugin.UI.Presenters
{

    using Autodesk.Revit.UI;
    using Avail.RevitPlugin.UI.Enums;
    using Avail.RevitPlugin.UI.Extensions;
    using Avail.RevitPlugin.UI.Helpers;
    using Avail.RevitPlugin.UI.ViewModels;
    using Avail.RevitPlugin.UI.Views;
    using AVAIL.UI.Core.Extensions;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Autodesk.Revit.DB;

    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        /// <summary>
        /// Adds family type names from the type catalog that sits next to the family file, and
        /// marks each one Exists when the loaded family already has a symbol with that name. With a
        /// null family the symbol list stays empty, so every catalog entry is marked None.
        /// </summary>
        private void BuildTypesFromTypeCatalog(Autodesk.Revit.DB.Family family)
        {
            var familySymbols = new List<FamilySymbol>();

            if (family != null)
            {
                familySymbols = family.GetFamilySymbols();
            }
            // The catalog path keeps the family file's directory and base name but uses a .txt
            // extension, so Lib\Door.rfa gives Lib\Door.txt. If that file does not exist, no types
            // are listed.
            var typeCatalogFilepath = Path.GetFileNameWithoutExtension(ViewModel.Filepath) + ".txt";
            var dir = Path.GetDirectoryName(ViewModel.Filepath);
            var comboPath = Path.Combine(dir, typeCatalogFilepath);
            if (File.Exists(comboPath))
            {
                LOG.Debug("Listing family types from catalog for " + ViewModel.Filename);

                var delimiter = ',';

                using (FileStream fs = File.Open(comboPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader reader = new StreamReader(fs, Encoding.GetEncoding("windows-1252"), true))
                {
                    // Reads one character and uses it as the field delimiter; a header that starts
                    // ",Width..." gives a comma. On an empty file Read returns 0 and the delimiter
                    // becomes the default char '\0'.
                    var buffer = new char[1];
                    reader.Read(buffer, 0, 1);
                    delimiter = buffer[0];
                }

                // The file is opened a second time so that parsing starts from the first
                // character, not after the one read above. FileShare.ReadWrite lets the file be
                // read while another process has it open for writing, and windows-1252 is used
                // unless a byte order mark says otherwise.
                using (FileStream fs = File.Open(comboPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader reader = new StreamReader(fs, Encoding.GetEncoding("windows-1252"), true))
                {

                    // Item1 is the header row and Item2 holds the remaining rows, each indexed by
                    // column below.
                    var result = CSVReader.ParseHeadAndTail(reader, delimiter);
                    var headers = result.Item1;
                    var tails = result.Item2;

                    // modelLocation ends as the number of header cells before the first empty one,
                    // and that column is read as the type name. Headers ["", "W##..."] give 0;
                    // headers ["A", "", "B"] give 1.
                    var name = string.Empty;
                    var modelLocation = 0;
                    foreach (var cell in headers)
                    {
                        name = cell;
                        if (name.ToLower() == string.Empty)
                        {
                            break;
                        }

                        modelLocation = modelLocation + 1;
                    }

                    // Each data row gives its cell at that column, in file order.
                    var allRecords = tails.Select(x => x[modelLocation]).ToList();

                    // index counts every non-empty name that is processed, including names that
                    // matched existing Families entries, so Index on new items can skip values.
                    int index = 0;
                    // Only the first 2000 rows are considered.
                    foreach (var typeName in allRecords.Take(2000))
                    {
                        // Empty cells are skipped and do not advance index.
                        if (!string.IsNullOrEmpty(typeName))
                        {
                            // Doubled quotes are collapsed to single quotes and the name is
                            // trimmed before UnquoteString runs. A name that ends up empty here
                            // stops the whole loop, so rows after it are not listed.
                            var tokenizedTypeName = typeName.Replace("\"\"", "\"").Trim().UnquoteString();
                            if (string.IsNullOrEmpty(tokenizedTypeName))
                            {
                                break;
                            }
                            // An entry already in Families with the same title is reclassified as
                            // a family type and its status refreshed, instead of being added
                            // again.
                            var existingItem = ViewModel.Families.FirstOrDefault(d => d.ItemTitle == tokenizedTypeName);
                            if (existingItem != null)
                            {
                                existingItem.ItemType = ItemType.FamilyType;
                                existingItem.ItemStatus = familySymbols.Any(q => q.Name == existingItem.ItemTitle) ? ItemStatus.Exists : ItemStatus.None;
                            }
                            else
                            {
                                // New catalog entries go to SubItemList with an ElementId built
                                // from the list's current count: 0 for the first, then 1, and so
                                // on. The id is not taken from an element in the document.
                                var newFamilySymbol = new ItemViewModel
                                {
                                    Id = new ElementId(ViewModel.SubItemList.Count()),
                                    ItemTitle = tokenizedTypeName,
                                    ItemStatus = ItemStatus.None,
                                    ItemType = ItemType.CatalogFamilyType,
                                    ItemListType = ItemListType.FamilyTypes,
                                    Category = "Types In Type Catalog",
                                    IsExpanded = false,
                                    Index = index
                                };
                                // Overrides the None set in the initializer with the result of the
                                // symbol-name match.
                                newFamilySymbol.ItemStatus = familySymbols.Any(q => q.Name == tokenizedTypeName) ? ItemStatus.Exists : ItemStatus.None;
                                ViewModel.SubItemList.Add(newFamilySymbol);
                            }
                            index = index + 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists the source document's drafting views in ViewModel.Views, then appends legends and
        /// view templates to the same list, and registers Views in DetailItems once it has items.
        /// </summary>
        private void BuildDraftingViewList(UIApplication application, Autodesk.Revit.DB.Document document)
        {
            LOG.Debug("Listing drafting views for " + ViewModel.Filename);
            var activeDocumentDraftingViews = application.ActiveUIDocument.Document.GetDraftingViews();
            var draftingViews = document.GetDraftingViews();
            var currentOrg = BrowserOrganization.GetCurrentBrowserOrganizationForViews(document);

            foreach (var view in draftingViews)
            {
                try
                {
                    // Views whose type element is not a ViewFamilyType are skipped without
                    // logging.
                    if (document.GetElement(view.GetTypeId()) is ViewFamilyType familyType)
                    {
                        var addNew = false;
                        // Matching is by view name only. An existing entry is kept as it is, and
                        // the thumbnail is looked up only when the entry is first created.
                        var listItem = ViewModel.Views.FirstOrDefault(x => x.ItemTitle == view.Name);
                        if (listItem == null)
                        {
                            listItem = new ItemViewModel(view, familyType)
                            {
                                ImagePath = RevitThumbnail.FindViewImagePath(
                                    document,
                                    ViewModel.Title,
                                    ViewModel.Thumbnails,
                                    "Drafting Views",
                                    view)
                            };
                            addNew = true;
                        }

                        // Runs against the active document for reused and new entries alike, and
                        // before a new entry is added to Views.
                        TrySetElementFromMapping(
                            application.ActiveUIDocument.Document,
                            listItem);

                        if (addNew)
                        {
                            ViewModel.Views.Add(listItem);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one view is logged and the loop moves on to the next.
                    LOG.Error("Failed to add view to list - ERROR ",
                        ex);
                }
            }

            // Legends and view templates are built before the DetailItems check, so Views is
            // registered even when the document has legends or templates but no drafting views.
            BuildLegendsList(application, document);
            BuildViewTemplatesList(application, document);

            // Contains stops the same list from being added twice when the builder runs again.
            if (ViewModel.Views.Any() && !ViewModel.DetailItems.Contains(ViewModel.Views))
            {
                ViewModel.DetailItems.Add(ViewModel.Views);
            }
        }

        /// <summary>
        /// Lists schedules in ViewModel.Schedules. When the document has a browser organization,
        /// each new entry is filed under the name of the first folder item returned for that
        /// schedule.
        /// </summary>
        private void BuildSchedulesList(UIApplication application, Autodesk.Revit.DB.Document document)
        {
            LOG.Debug("Listing schedules for " + ViewModel.Filename);
            var allSchedules = document.GetSchedules();
            // With no schedules the method returns before the DetailItems step.
            if (!allSchedules.Any())
            {
                return;
            }
            var currentOrg = BrowserOrganization.GetCurrentBrowserOrganizationForSchedules(document);
            foreach (var view in allSchedules)
            {
                try
                {
                    var addNew = false;
                    var listItem = ViewModel.Schedules.FirstOrDefault(x => x.ItemTitle == view.Name);
                    if (listItem == null)
                    {
                        listItem = new ItemViewModel(view);
                        // Category is only set when the entry is created; a reused entry keeps its
                        // category.
                        if (currentOrg != null)
                        {
                            var folderItems = currentOrg.GetFolderItems(view.Id);
                            if (folderItems.Any())
                            {
                                listItem.Category = folderItems.First().Name;
                            }
                        }
                        addNew = true;
                    }
                    if (addNew)
                    {
                        ViewModel.Schedules.Add(listItem);
                    }

                    // Unlike the drafting-view builder, mapping runs after the entry has been
                    // added to the list.
                    TrySetElementFromMapping(
                        application.ActiveUIDocument.Document,
                        listItem);
                }
                catch (Exception ex)
                {
                    LOG.Error("Failed to add schedule item to list - ERROR", ex);
                }
            }

            if (ViewModel.Schedules.Any() && !ViewModel.DetailItems.Contains(ViewModel.Schedules))
            {
                ViewModel.DetailItems.Add(ViewModel.Schedules);
            }
        }

        /// <summary>
        /// Adds the source document's legends to ViewModel.Views. It does not register Views in
        /// DetailItems; BuildDraftingViewList does that after calling it.
        /// </summary>
        private void BuildLegendsList(UIApplication application, Autodesk.Revit.DB.Document document)
        {
            LOG.Debug("Listing legends for " + ViewModel.Filename);
            var allLegends = document.GetLegends();
            var activeDocumentLegends = application.ActiveUIDocument.Document.GetLegends();
            if (!allLegends.Any())
            {
                return;
            }
            foreach (var view in allLegends)
            {
                try
                {
                    var addNew = false;
                    var listItem = ViewModel.Views.FirstOrDefault(x => x.ItemTitle == view.Name);
                    if (listItem == null)
                    {
                        listItem = new ItemViewModel(view);

                        addNew = true;
                    }

                    // A legend counts as already present when the active document has a legend
                    // with the same name, and that legend's id is kept as CurrentCopiedId. With no
                    // match the status is left unchanged, so a reused entry already marked Exists
                    // stays that way.
                    var isCopied = activeDocumentLegends.FirstOrDefault(x => listItem.ItemTitle == x.Name);
                    if (isCopied != null)
                    {
                        listItem.CurrentCopiedId = isCopied.Id;
                        listItem.ItemStatus = ItemStatus.Exists;
                    }

                    if (addNew)
                    {
                        ViewModel.Views.Add(listItem);
                    }

                    TrySetElementFromMapping(
                        application.ActiveUIDocument.Document,
                        listItem);
                }
                catch (Exception ex)
                {
                    LOG.Error(
                        "Failed to add legend item to list - ERROR ",
                        ex);
                }
            }
        }

        /// <summary>
        /// Adds view templates to the shared Views collection, looked up and added through its
        /// ListItems, and marks those whose name already exists among the active document's view
        /// templates.
        /// </summary>
        private void BuildViewTemplatesList(UIApplication application, Autodesk.Revit.DB.Document document)
        {
            LOG.Debug("Listing view templates for " + ViewModel.Filename);
            var allViewTemplates = document.GetViewTemplates();
            if (!allViewTemplates.Any())
            {
                return;
            }

            // The active document's templates are only read after the early return, so an empty
            // source skips that query.
            var activeDocumentViewTemplates = application.ActiveUIDocument.Document.GetViewTemplates();

            foreach (var view in allViewTemplates)
            {
                try
                {
                    var addNew = false;
                    var listItem = ViewModel.Views.ListItems.FirstOrDefault(x => x.ItemTitle == view.Name);
                    if (listItem == null)
                    {
                        listItem = new ItemViewModel(view);
                        addNew = true;
                    }

                    if (addNew)
                    {
                        ViewModel.Views.ListItems.Add(listItem);
                    }

                    var isCopied = activeDocumentViewTemplates.FirstOrDefault(x => x.Name == view.Name);
                    if (isCopied != null)
                    {
                        listItem.ItemStatus = ItemStatus.Exists;
                        listItem.CurrentCopiedId = isCopied.Id;
                    }

                    TrySetElementFromMapping(
                        application.ActiveUIDocument.Document,
                        listItem);
                }
                catch (Exception ex)
                {
                    LOG.Error(
                        "Failed to add view template item to list - ERROR ",
                        ex);
                }
            }
        }

        /// <summary>
        /// Lists sheets under the title "number - name", for example "A101 - Ground Floor", and
        /// sorts them into categories by browser folder, by the types of their placed views and by
        /// placeholder status.
        /// </summary>
        private void BuildSheetsList(UIApplication application, Autodesk.Revit.DB.Document document)
        {
            LOG.Debug("Listing sheets for " + ViewModel.Filename);
            var allSheets = document.GetSheets();
            var currentOrg = BrowserOrganization.GetCurrentBrowserOrganizationForSheets(document);
            if (!allSheets.Any())
            {
                return;
            }
            foreach (var view in allSheets)
            {
                try
                {
                    var addNew = false;
                    // Lookup uses the same combined title, so two sheets with the same name but
                    // different numbers stay separate entries.
                    var title = $"{view.SheetNumber} - {view.Name}";
                    var listItem = ViewModel.Sheets.FirstOrDefault(x => x.ItemTitle == title);
                    if (listItem == null)
                    {
                        listItem = new ItemViewModel(view);
                        addNew = true;
                    }

                    // Category is reassigned on every call, even for reused entries. The default
                    // is set first, then replaced by the first browser folder name, and the checks
                    // below may replace it again.
                    listItem.Category = "Sheets (Loadable)";
                    if (currentOrg != null)
                    {
                        var folderItems = currentOrg.GetFolderItems(view.Id).ToList();
                        if (folderItems.Any())
                        {
                            listItem.Category = folderItems.First().Name;
                        }
                    }

                    var views = view.GetAllPlacedViews().ToList();

                    // A sheet that holds a 3D, plan or section view is marked NonEditable. Each
                    // placed view is checked by its exact runtime type with typeof.
                    if (views.Any(v => document.GetElement(v).GetType() == typeof(View3D) ||
                                       document.GetElement(v).GetType() == typeof(ViewPlan) ||
                                       document.GetElement(v).GetType() == typeof(ViewSection)))
                    {
                        listItem.Category = "Sheets (Not Loadable)";
                        listItem.ItemStatus = ItemStatus.NonEditable;
                    }
                    else
                    {
                        // Every other sheet has its status reset to None and InstanceCount set to
                        // its number of placed views, for example 3 for a sheet with three
                        // drafting views.
                        listItem.ItemStatus = ItemStatus.None;
                        var count = view.GetAllPlacedViews().ToList();
                        listItem.InstanceCount = count.Count;
                    }

                    // Placeholder sheets are checked last, so "Placeholders" replaces any category
                    // set above, while the status set above is kept.
                    if (view.IsPlaceholder)
                    {
                        listItem.Category = "Placeholders";
                    }

                    // The thumbnail is looked up for every sheet, whether reused or new.
                    listItem.ImagePath = RevitThumbnail.FindViewImagePath(
                        document,
                        ViewModel.Title,
                        ViewModel.Thumbnails,
                        "Sheets",
                        view);

                    if (addNew)
                    {
                        ViewModel.Sheets.Add(listItem);
                    }

                    TrySetElementFromMapping(
                        application.ActiveUIDocument.Document,
                        listItem);
                }
                catch (Exception ex)
                {
                    LOG.Error("Failed to add sheet item to list - ERROR ",
                        ex);
                }
            }

            if (ViewModel.Sheets.Any() && !ViewModel.DetailItems.Contains(ViewModel.Sheets))
            {
                ViewModel.DetailItems.Add(ViewModel.Sheets);
            }
        }

        /// <summary>
        /// Lists groups whose CanBeCopied is true in ViewModel.Groups, keyed by group name, and
        /// registers the list in DetailItems once it has items.
        /// </summary>
        private void BuildGroupsList(UIApplication application, Autodesk.Revit.DB.Document document)
        {
            LOG.Debug("Listing groups for " + ViewModel.Filename);
            var allGroups = document.GetGroups(x => x.CanBeCopied);
            if (!allGroups.Any())
            {
                return;
            }

            foreach (var item in allGroups)
            {
                try
                {
                    var addNew = false;
                    var listItem = ViewModel.Groups.FirstOrDefault(x => x.ItemTitle == item.Name);

                    if (listItem == null)
                    {
                        // New entries take their category name, id and unique id directly from the
                        // group. If the group's Category is null, the property access throws, and
                        // the catch below logs the error and skips that group.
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
                        addNew = true;
                    }

                    if (addNew)
                    {
                        ViewModel.Groups.Add(listItem);
                    }

                    TrySetElementFromMapping(
                        application.ActiveUIDocument.Document,
                        listItem);
                }
                catch (Exception ex)
                {
                    LOG.Error("Failed to add sheet item to list - ERROR",
                        ex);
                }
            }

            if (ViewModel.Groups.Any() && !ViewModel.DetailItems.Contains(ViewModel.Groups))
            {
                ViewModel.DetailItems.Add(ViewModel.Groups);
            }
        }

        /// <summary>
        /// Lists assemblies in ViewModel.Assemblies by name. Unlike the other builders, it neither
        /// updates reused entries nor calls TrySetElementFromMapping.
        /// </summary>
        private void BuildAssembliesList(UIApplication application, Autodesk.Revit.DB.Document document)
        {
            LOG.Debug("Listing assemblies for " + ViewModel.Filename);
            var allAssemblies = document.GetAssemblies();
            var activeDocAssemblies = application.ActiveUIDocument.Document.GetAssemblies();
            if (!allAssemblies.Any())
            {
                return;
            }

            foreach (var item in allAssemblies)
            {
                try
                {
                    // An entry is built for every assembly but added only when no entry with that
                    // title exists, so for a duplicate name the first entry is kept.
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
                    LOG.Error(
                        "Failed to add assembly item to list - ERROR ",
                        ex);
                }
            }

            // The list is registered in DetailItems once, on the first call that leaves it with
            // items.
            if (ViewModel.Assemblies.Any() && !ViewModel.DetailItems.Contains(ViewModel.Assemblies))
            {
                ViewModel.DetailItems.Add(ViewModel.Assemblies);
            }
        }
    }
}
