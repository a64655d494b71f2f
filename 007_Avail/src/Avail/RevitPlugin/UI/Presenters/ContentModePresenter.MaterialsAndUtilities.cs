/*
 * Copies the materials picked in the list from the source document `_fromDocument` into the active
 * document. A copy either lands as a new material or, when one of the same name already exists,
 * has its properties poured onto that existing one. The rest of this presenter part collects the
 * items a drag carries, sends analytics events and applies the "Autoselect" and "Display This"
 * parameter lists to the view model's tabs. It also finds an already open document for a path. In
 * `LoadMaterials` each material gets its own transaction inside one transaction group, and each
 * successful load raises one `Track` event.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.UI.Controls;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Handlers;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Interfaces;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using Hydrogen.Net.Core.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using AVAIL.Elements;
using AVAIL.UI.Core.Controls;
using AVAIL.UI.Core.Enums;
using AVAIL.UI.Core.Events;
using AVAIL.UI.Core.Extensions;
using AVAIL.Infrastructure.Analytics.Enums;
using Autodesk.Revit.DB.IFC;
using Avail.RevitPlugin.UI.Extensions;

namespace Avail.RevitPlugin.UI.Presenters
{
    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        #region Private Methods

        /// <summary>
        /// With `pdv` given, one confirmation covers the whole batch and duplicates are replaced
        /// without asking. Without it, each name collision gets its own prompt. `showSuccess`
        /// chooses between a dialog per material and a progress line plus `_successfulItemCount`.
        /// </summary>
        private void LoadMaterials(UIApplication application, bool showSuccess = true, ProgressBarHandler pdv = null)
        {
            var doc = application.ActiveUIDocument.Document;  // Destination / active doc

            var materials = _fromDocument.GetMaterials();   // Source doc
            var destinationMaterials = doc.GetMaterials();  // Destination doc

            var existingMaterials = new List<ElementId>();

            var runContinue = true;

            // This is a lazy `Cast`, so `Any`, `Count` and the loop below each enumerate
            // `SelectedListItems` again, and an item that is not an `ItemViewModel` throws on
            // enumeration.
            var selected = ViewModel.Materials.SelectedListItems.Cast<ItemViewModel>();

            // With nothing selected, the progress bar is reset to zero and the method returns
            // before any dialog or transaction.
            if (!selected.Any())
            {
                pdv?.ProgressMainProcess(0, "Processing");
                pdv?.ProgressSubProcess("");
                return;
            }

            // Checked before any confirmation, so a family target never reaches the copy loop,
            // whether or not `pdv` is given.
            if (application.ActiveUIDocument.Document.IsFamilyDocument)
            {
                var td = new TaskDialog("Invalid Operation")
                {
                    MainInstruction = "Unable to Copy Materials",
                    MainContent = "Revit does not allow Materials to be copied from a Project to a Family"
                };

                td.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, $"Continue");

                td.Show();

                pdv?.ProgressMainProcess(0, "Skipping");
                pdv?.ProgressSubProcess("");
                return;
            }

            // Batch mode: the main progress total is set to the selection count before the user
            // confirms, so a decline still leaves that total in place.
            if (pdv != null)
            {
                if (selected.Any())
                {
                    pdv?.ProgressMainProcess(selected.Count(), $"Loading {selected.Count()} Materials...");

                    var tdc = new TaskDialog("Material Import")
                    {
                        MainInstruction = "Continue loading materials?",
                        MainContent = "Any duplicate material will be automatically replaced. Would you like to continue?",
                    };

                    tdc.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, $"Continue");
                    tdc.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, $"Cancel");
                    // `CommonButtons` is assigned twice and the dialog keeps Close only. Close is
                    // also the default, and any result other than `CommandLink1` clears
                    // `runContinue`.
                    tdc.CommonButtons = TaskDialogCommonButtons.Cancel;
                    tdc.CommonButtons = TaskDialogCommonButtons.Close;
                    tdc.DefaultButton = TaskDialogResult.Close;

                    var resulttd = tdc.Show();
                    if (TaskDialogResult.CommandLink1 != resulttd)
                    {
                        runContinue = false;
                    }
                }
            }

            // A null source material list ends the run here, after the user has already confirmed.
            if (!runContinue || materials == null)
                return;

            if (pdv != null && pdv.IsCanceled)
                return;

            // Each item commits its own `Transaction` inside this group. `Assimilate` then merges
            // them into one undo entry named after the group.
            using (var tg = new TransactionGroup(doc, "AVAIL Copying Materials"))
            {
                tg.Start();

                // Loop over library material items
                foreach (var item in selected)
                {
                    // The list is reused per item and cleared so `CopyElements` receives at most
                    // this item's one source id.
                    existingMaterials.Clear();

                    // Cancelling through the progress handler stops before the next item; items
                    // already committed stay in the group.
                    if (pdv != null && pdv.IsCanceled)
                        break;

                    // This outer catch only logs, so one failing item does not stop the loop over
                    // the rest of the selection.
                    try
                    {
                        // From document
                        var value = materials.FirstOrDefault(s => s.Name == item.ItemTitle);

                        // Project document
                        var duplicateName = destinationMaterials.FirstOrDefault(s => s.Name == item.ItemTitle);

                        // Names match exactly and the first match wins. When the source has no
                        // material with this title, the id list stays empty for the copy below.
                        if (value != null)
                            existingMaterials.Add(value.Id);

                        var copyOptions = new CopyPasteOptions();
                        // Revit consults this handler when copied types collide by name with types
                        // in the destination; its choice lives in that class.
                        copyOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());

                        ICollection<ElementId> newIds = null;

                        // `FailuresProcessing` is an application-level event, so subscribing
                        // through the source document's `Application` also covers the transaction
                        // on the destination. It is removed again after the item's transaction,
                        // and the pair must stay balanced per item.
                        _fromDocument.Application.FailuresProcessing += Application_FailuresProcessing;

                        // `replaceText` is both the verb shown in the success message and the flag
                        // that switches to the overwrite path.
                        var replaceText = "imported";

                        var importRun = true;

                        // Interactive mode: choosing anything but Replace sets `importRun` false
                        // and skips only this item. In batch mode the earlier confirmation already
                        // allowed replacement.
                        if (pdv == null && duplicateName != null)
                        {
                            var td = new TaskDialog("Material Import")
                            {
                                MainInstruction = "Replace existing material?",
                                MainContent = "The material '" + item.ItemTitle + "' matches an existing material by name in this project.  Would you like to replace the existing material with the new one?",
                            };

                            td.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, $"Replace");
                            td.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, $"Cancel");
                            td.CommonButtons = TaskDialogCommonButtons.Cancel;
                            td.CommonButtons = TaskDialogCommonButtons.Close;
                            td.DefaultButton = TaskDialogResult.Close;

                            var result = td.Show();
                            if (TaskDialogResult.CommandLink1 == result)
                                replaceText = "replaced";
                            else
                                importRun = false;
                        }
                        else if (duplicateName != null)
                            replaceText = "replaced";

                        if (importRun) using (var t = new Transaction(doc, "AVAIL Copying Material"))
                            {
                                t.Start();

                                try
                                {
                                    // Copy the Material into the Project
                                    newIds = ElementTransformUtils.CopyElements(_fromDocument, existingMaterials, doc, Transform.Identity, copyOptions);

                                    // If nothing was copied or the element is not a `Material`,
                                    // the exception lands in the inner catch and the transaction
                                    // rolls back.
                                    var newMaterial = doc.GetElement(newIds.First()) as Material;

                                    // Name and id are read before a possible delete, so the
                                    // success message still has a name after the pasted copy is
                                    // removed.
                                    var newName = newMaterial.Name;
                                    var copiedId = newMaterial.Id;

                                    // Replace keeps the existing material's element and id, so
                                    // anything already using that material keeps pointing at it.
                                    // Its graphics, assets and other properties are overwritten
                                    // from the freshly pasted copy, which is then deleted.
                                    if (replaceText == "replaced")
                                    {
                                        duplicateName.CutBackgroundPatternColor = newMaterial.CutBackgroundPatternColor;
                                        duplicateName.CutBackgroundPatternId = newMaterial.CutBackgroundPatternId;
                                        duplicateName.CutForegroundPatternColor = newMaterial.CutForegroundPatternColor;
                                        duplicateName.CutForegroundPatternId = newMaterial.CutForegroundPatternId;
                                        duplicateName.SurfaceBackgroundPatternColor = newMaterial.SurfaceBackgroundPatternColor;
                                        duplicateName.SurfaceBackgroundPatternId = newMaterial.SurfaceBackgroundPatternId;
                                        duplicateName.SurfaceForegroundPatternColor = newMaterial.SurfaceForegroundPatternColor;
                                        duplicateName.SurfaceForegroundPatternId = newMaterial.SurfaceForegroundPatternId;
                                        duplicateName.AppearanceAssetId = newMaterial.AppearanceAssetId;
                                        duplicateName.Color = newMaterial.Color;
                                        duplicateName.MaterialCategory = newMaterial.MaterialCategory;
                                        duplicateName.MaterialClass = newMaterial.MaterialClass;
                                        duplicateName.Shininess = newMaterial.Shininess;
                                        duplicateName.Smoothness = newMaterial.Smoothness;
                                        duplicateName.StructuralAssetId = newMaterial.StructuralAssetId;
                                        duplicateName.ThermalAssetId = newMaterial.ThermalAssetId;
                                        duplicateName.Transparency = newMaterial.Transparency;
                                        duplicateName.UseRenderAppearanceForShading = newMaterial.UseRenderAppearanceForShading;

                                        // `LookupParameter` is looked up by name on both
                                        // materials. If any of these is absent, the resulting
                                        // exception rolls back the whole item, including the
                                        // property copies above. `Cost` is transferred with
                                        // `AsDouble` as a number, while the others are strings.
                                        duplicateName.LookupParameter("Description").Set(newMaterial.LookupParameter("Description").AsString());
                                        duplicateName.LookupParameter("Comments").Set(newMaterial.LookupParameter("Comments").AsString());
                                        duplicateName.LookupParameter("Manufacturer").Set(newMaterial.LookupParameter("Manufacturer").AsString());
                                        duplicateName.LookupParameter("Model").Set(newMaterial.LookupParameter("Model").AsString());
                                        duplicateName.LookupParameter("Cost").Set(newMaterial.LookupParameter("Cost").AsDouble());
                                        duplicateName.LookupParameter("URL").Set(newMaterial.LookupParameter("URL").AsString());
                                        duplicateName.LookupParameter("Keynote").Set(newMaterial.LookupParameter("Keynote").AsString());
                                        duplicateName.LookupParameter("Mark").Set(newMaterial.LookupParameter("Mark").AsString());

                                        doc.Delete(newMaterial.Id);

                                        // After a replace, the item records the surviving existing
                                        // material's id rather than the deleted copy's id.
                                        copiedId = duplicateName.Id;
                                    }

                                    // The commit comes before the item's state changes, so
                                    // `ItemStatus` and `CurrentCopiedId` only reflect copies that
                                    // were committed.
                                    t.Commit();

                                    item.ItemStatus = ItemStatus.Exists;
                                    item.CurrentCopiedId = copiedId;

                                    // `_successfulItemCount` grows only in the progress branch; in
                                    // dialog mode each success is reported by its own dialog
                                    // instead.
                                    if (showSuccess)
                                    {
                                        var tdo = new TaskDialog("Material Import")
                                        {
                                            MainInstruction = "Material " + newName + " successfully " + replaceText,
                                            CommonButtons = TaskDialogCommonButtons.Close,
                                            DefaultButton = TaskDialogResult.Close,
                                        };
                                        tdo.Show();
                                    }
                                    else
                                    {
                                        pdv?.ProgressSubProcess(item.ItemTitle);
                                        _successfulItemCount++;
                                    }
                                    // One analytics event per loaded material, with the item title
                                    // used as both label and element name.
                                    Track("Materials", "Load", item.ItemTitle, 1, item.ItemTitle);
                                }
                                catch (Exception err)
                                {
                                    // After the rollback, the item keeps its previous status and
                                    // copied id.
                                    t.RollBack();
                                    LOG.Error("Failed to copy material into active project. ERROR - ", err);
                                }
                            }

                        _fromDocument.Application.FailuresProcessing -= Application_FailuresProcessing;
                    }
                    catch (Exception ex)
                    {
                        LOG.Error(ex);
                    }
                }

                // Commit Transactions
                tg.Assimilate();
            }
        }

        /// <summary>
        /// The handler removes itself first, so one subscription publishes `UIUpdated` exactly
        /// once, on the next idle cycle.
        /// </summary>
        private void OnDragIdling(object sender, IdlingEventArgs e)
        {
            RevitApp.UIControlledApplication.Idling -= OnDragIdling;
            EventAggregator.GetEvent<AvailEvents.UIUpdated>().Publish();
        }

        /// <summary>
        /// Dragging is allowed exactly when the view model's `IsSelectable` is set.
        /// </summary>
        private bool CanDrag()
        {
            return ViewModel.IsSelectable;
        }

        /// <summary>
        /// Deletes every warning from the failure list, so only errors are left to Revit's normal
        /// handling. It asks for failures to be cleared after a rollback and turns off forced modal
        /// handling.
        /// </summary>
        private void Application_AssemblyFailuresProcessing(object sender, FailuresProcessingEventArgs e)
        {
            var failuresAccessor = e.GetFailuresAccessor();
            failuresAccessor.DeleteAllWarnings();
            var failureHandlingOptions = failuresAccessor.GetFailureHandlingOptions();
            failureHandlingOptions.SetClearAfterRollback(true);
            failureHandlingOptions.SetForcedModalHandling(false);
            failuresAccessor.SetFailureHandlingOptions(failureHandlingOptions);
        }

        /// <summary>
        /// Returns every selected item relevant to the dragged item's tab, not just the dragged
        /// one. An unrecognised tab or failed lookup yields an empty list.
        /// </summary>
        private List<ItemViewModel> GetDraggedViews(ItemViewModel draggedItem)
        {
            var selected = new List<ItemViewModel>();

            var tab = ViewModel.SelectedTab;

            // On the Harvest tab, drafting views are treated as the Views tab and sheets as the
            // Sheets tab. Other harvest items keep the Harvest tab and fall through to an empty
            // result.
            if (tab == TabContentType.Harvest)
            {
                if (draggedItem.ItemType == ItemType.DraftingView)
                {
                    tab = TabContentType.Views;
                }
                else if (draggedItem.ItemType == ItemType.Sheet)
                {
                    tab = TabContentType.Sheets;
                }
            }

            if (tab == TabContentType.Views)
            {
                try
                {
                    selected = ViewModel.Views.ToList((x) => x.IsSelected == true);
                }
                catch (Exception err)
                {
                    LOG.Error("GetSelectedViewsFromDrag - ERROR - Failed to get selected views", err);
                }
            }
            else if (tab == TabContentType.ViewsOnSheets)
            {
                // Views on a sheet are gathered from the dragged item's siblings under the same
                // parent sheet. With no parent, the result stays empty.
                if(draggedItem.Parent != null)
                {
                    try
                    {
                        selected = (draggedItem.Parent as ItemViewModel).Children.Where(x => x.IsSelected == true).ToList();
                    }
                    catch (Exception err)
                    {
                        LOG.Error("GetSelectedViewsFromDrag - ERROR - Failed to get selected views of sheet", err);
                    }
                }
            }
            else if (tab == TabContentType.Sheets)
            {
                try
                {
                    // Each selected sheet contributes all of its child views, whether those
                    // children are selected or not.
                    selected = ViewModel.Sheets.ToList((x) => x.IsSelected == true);
                    var additionalItems = new List<ItemViewModel>();
                    foreach (var s in selected)
                    {
                        var el = _fromDocument.GetElement(s.Id);

                        // Children are built on demand from the source document only when the
                        // element is a `ViewSheet`. An exception in this loop leaves `selected`
                        // holding the sheets without any of their views.
                        if (s.Children == null)
                        {
                            if (el is ViewSheet sheet)
                            {
                                BuildViewsOnSheetList(s, sheet);
                            }
                        }

                        var children = s.Children;

                        if (children.Any())
                        {
                            additionalItems.AddRange(children.ToList());
                        }
                    }

                    if (additionalItems.Any())
                    {
                        selected.AddRange(additionalItems);
                    }
                }
                catch (Exception err)
                {
                    LOG.Error("GetSelectedViews - ERROR - Failed to get selected sheets", err);
                }
            }

            return selected;
        }

        /// <summary>
        /// Reading project details is best effort: each value keeps its placeholder if the document
        /// is missing or a lookup throws. Sending failures are only logged, so tracking never
        /// interrupts the calling operation.
        /// </summary>
        private void Track(string category, string action, string label, int value = 1, string elementName = null, string custom = null, bool isUserActivity = true, string elementId = null)
        {

            var uiDocument = RevitApp.UIApplication.ActiveUIDocument;

            var projectNumber = "Unknown";
            var projectUniqueID = Guid.Empty.ToString();
            var projectName = "Unknown";
            var documentType = DocumentType.Undefined;
            try
            {
                if (uiDocument != null)
                {
                    // `Title` is the fallback name; it is replaced by the project information name
                    // whenever `ProjectInformation` exists.
                    projectName = uiDocument.Document.Title;

                    documentType = uiDocument.Document.GetDocumentType();

                    if (uiDocument.Document.ProjectInformation != null)
                    {
                        projectNumber = uiDocument.Document.ProjectInformation.Number;
                        projectUniqueID = uiDocument.Document.ProjectInformation.UniqueId;
                        projectName = uiDocument.Document.ProjectInformation.Name;
                    }
                }
            }
            catch
            {
            }

            // Checked after the project information block, so a project id stored in the AVAIL
            // schema overrides the document's `UniqueId`.
            if (uiDocument != null && AvailRevitSchema.TryGetProjectId(uiDocument.Document, out var availProjectId)) 
            {
                projectUniqueID = availProjectId.ToString();
            }

            try
            {
                var analyticsData = new Hydrogen.Net.Core.Models.Analytics.PluginEventActivity(action, category, label ?? string.Empty, value, isUserActivity)
                {
                    ProjectUniqueID = projectUniqueID,
                    ProjectName = projectName,
                    ProjectNumber = projectNumber,
                    ElementName = elementName,
                    PluginCustom = custom,
                    SourceMode = "Content Mode"
                };


                // The document type, the IFC GUID of the active document and the optional element
                // id go out as custom dimensions, next to the fixed "Content Mode" source.
                analyticsData.SetCustomDimension(Dimension.DocumentType, documentType.ToString());
                analyticsData.SetCustomDimension(Dimension.IFCGuid, uiDocument.GetIfcGuid()); //set IFCGUID for custom dimension
                analyticsData.SetCustomDimension(Dimension.ElementID, elementId); //set ElementID for custom dimension

                PluginService.SendAnalytics(ViewModel.ContentDto, analyticsData);

            }
            catch (Exception err)
            {
                LOG.Error($"Failed to send analytics event - C:{category} : A:{action} : L:{label} : V:{value} - ERROR ", err);
            }
        }

        #endregion

        #region Methods To Extract Later

        /// <summary>
        /// Tabs are preloaded before matching. Each "Autoselect" segment that matches a list item
        /// marks it selected and expanded, and then the tab index is set for every match.
        /// </summary>
        private void AutoselectListItems()
        {
            View.mTabControl.PreloadTabs();

            var itemList = new List<ItemViewModel>();

            foreach (var segment in ViewModel.AvailParameters["Autoselect"])
            {
                var matched = ViewModel.FindMatchingListItem(segment);
                if (matched != null)
                {
                    matched.IsSelected = true;
                    matched.IsExpanded = true;
                    itemList.Add(matched);
                }
            }
            // The list is sorted descending, so the final `SelectedTabIndex` assignment belongs to
            // the lowest `ItemListType`. Example: matches of types 3 and 1 end on index 1, or on 0
            // for a project or project template, whose tabs start one lower.
            itemList = itemList.OrderByDescending(x => x.ItemListType).ToList();
            foreach (var listItem in itemList)
            {
                var index = (int)listItem.ItemListType;
                ViewModel.SelectedTabIndex = (ViewModel.FileType == RevitFileType.Project ||
                                              ViewModel.FileType == RevitFileType.ProjectTemplate)
                    ? index - 1
                    : index;
            }
        }

        /// <summary>
        /// Narrows the tabs to the items named in "Display This". On non-harvest content each tab
        /// with a matching item is shown in large icons. On harvest content the matches are
        /// gathered into the Harvest tab, and that tab is selected.
        /// </summary>
        private void SetDisplayThisItems()
        {
            View.mTabControl.PreloadTabs();

            var itemList = new List<ItemViewModel>();

            foreach (var segment in ViewModel.AvailParameters["Display This"])
            {
                var matched = ViewModel.FindMatchingListItem(segment);

                // Duplicate matches are kept once. A parameter keyed by the segment itself, when
                // present, supplies the item's image path from its first value.
                if (matched != null && !itemList.Contains(matched))
                {
                    if (ViewModel.AvailParameters.ContainsKey(segment))
                    {
                        matched.ImagePath = ViewModel.AvailParameters[segment].First();
                    }
                    itemList.Add(matched);
                }
            }

            itemList = itemList.OrderByDescending(x => x.ItemListType).ToList();

            // With no matches the method returns before any visibility change, leaving only the
            // tab preload done.
            if (!itemList.Any())
                return;

            foreach (var itemCategory in ViewModel.DetailItems.OrderByDescending((x) => x.TabContentType))
            {
                foreach (var listItem in itemCategory.ListItems)
                {
                    listItem.IsSelected = false;
                    listItem.IsVisible = false;

                    // Every item is first hidden and deselected. Only matched items and harvest
                    // items are then shown, selected and expanded, and each tab's
                    // `SelectedListItems` is rebuilt from the result.
                    if (!itemList.Contains(listItem) && !listItem.IsHarvestItem)
                        continue;
                    listItem.IsSelected = true;
                    listItem.IsExpanded = true;
                    listItem.IsVisible = true;
                }
                itemCategory.SelectedListItems = itemCategory.ListItems.Where(x => x.IsSelected == true).ToList();
            }

            ViewModel.IsViewingDisplayThis = true;

            var index = 0;

            // On non-harvest content the Harvest tab is removed first, so `index` counts positions
            // in the remaining tabs. Each tab with a visible item overwrites the selected tab,
            // which leaves the last such tab selected.
            if (!ViewModel.IsHarvestContent)
            {
                ViewModel.Harvest.Clear();
                ViewModel.DetailItems.Remove(ViewModel.Harvest);

                foreach (var detailItem in ViewModel.DetailItems)
                {
                    detailItem.CanSeeHiddenItems = false;
                    var itemVisible = detailItem.FirstOrDefault((x) => x.IsVisible == true);
                    if (itemVisible == null)
                    {
                        detailItem.HasVisibleItems = false;
                    }
                    else
                    {
                        detailItem.HasVisibleItems = true;
                        detailItem.ViewMode = ViewMode.LargeIcon;
                        ViewModel.SelectedTabIndex = index;
                        ViewModel.SelectedTab = detailItem.TabContentType;
                    }

                    index++;
                }
            }
            else
            {
                ViewModel.Harvest.Clear();

                foreach (var detailItem in ViewModel.DetailItems)
                {
                    detailItem.HasVisibleItems = false;
                }

                // Matches go into Harvest in the descending order sorted above and are disabled
                // while staying selected.
                foreach (var relevantItem in itemList)
                {
                    if (!ViewModel.Harvest.Contains(relevantItem))
                        ViewModel.Harvest.Add(relevantItem);

                    relevantItem.IsSelected = true;
                    relevantItem.IsExpanded = true;
                    relevantItem.IsEnabled = false;
                }

                ViewModel.Harvest.HasVisibleItems = true;

                // Harvest is added back only if missing, and its current position then becomes the
                // selected tab index.
                if (!ViewModel.DetailItems.Contains(ViewModel.Harvest))
                    ViewModel.DetailItems.Add(ViewModel.Harvest);

                ViewModel.SelectedTab = TabContentType.Harvest;
                ViewModel.SelectedTabIndex = ViewModel.DetailItems.IndexOf(ViewModel.Harvest);
                ViewModel.Harvest.SelectedListItems = ViewModel.Harvest.ToList();
            }

            // The layout is refreshed after all of these tab and visibility changes.
            View.UpdateLayout();
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// An exact `PathName` match always wins. Otherwise the last open document that passes a
        /// looser check is returned, and null is returned when none does.
        /// </summary>
        private Document FindOpenDocumentByName(UIApplication application, RevitFileType filetype, string fullPathName)
        {
            Document existingDoc = null;
            Document detachedDoc = null;

            foreach (Document revitFile in application.Application.Documents)
            {
                if (revitFile.PathName == fullPathName)
                {
                    existingDoc = revitFile;
                }
                else if (revitFile.PathName.Contains(Path.GetFileName(fullPathName)))
                {
                    var less7 = Path.GetFileName(revitFile.PathName);
                    var less8 = Path.GetFileName(fullPathName);
                    if (less7 == less8)
                    {
                        detachedDoc = revitFile;
                    }
                }
                else
                {
                    // For family and family template targets, documents without the file name in
                    // their path are skipped outright.
                    switch (filetype)
                    {
                        case RevitFileType.Family:
                        case RevitFileType.FamilyTemplate:
                            continue;
                    }
                    if (revitFile.IsWorkshared)
                    {
                        ModelPath centralModelPath = null;
                        try{
                            // A failing lookup leaves the central path null, so that document is
                            // not matched by central path.
                            centralModelPath = revitFile.GetWorksharingCentralModelPath();
                        }
                        catch
                        {
                        }

                        if (revitFile.IsWorkshared && centralModelPath != null && !centralModelPath.Empty)
                        {
                            // A workshared local copy matches when its central model's
                            // user-visible path equals the requested full path.
                            var compareDoc = ModelPathUtils.ConvertModelPathToUserVisiblePath(centralModelPath);
                            if (compareDoc == fullPathName)
                                detachedDoc = revitFile;
                        }
                    }
                    else if (revitFile.IsDetached)
                    {
                        // A detached copy matches when its path with "_detached" removed still
                        // contains the target file name.
                        var cleanName = revitFile.PathName.Replace("_detached", string.Empty);
                        if (cleanName.Contains(Path.GetFileName(fullPathName)))
                            detachedDoc = revitFile;
                    }
                }
            }
            return existingDoc ?? detachedDoc;
        }

        #endregion
    }
}
