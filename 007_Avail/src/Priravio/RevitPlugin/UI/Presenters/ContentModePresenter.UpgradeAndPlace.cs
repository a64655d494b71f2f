/*
 * Upgrades a Revit file chosen in the content browser into a temporary copy and loads its contents
 * into the active document. UpgradeFile opens the file at the view model's original path, saves it
 * to a temporary upgrade path, points ViewModel.Filepath at that copy and keeps the opened
 * document in _fromDocument. The place-family, type-catalog, load-as-group and bulk-load handlers
 * then read from _fromDocument. LoadFamily either places the whole family or copies the selected
 * families, and asks Revit to start type placement unless it is part of a bulk load. OnBulkLoad
 * runs every loader inside one transaction group, tallies the shared _successfulItemCount and
 * _failedItemCount counters, and reports the totals in a toast.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using AVAIL.Infrastructure.Events;
using AVAIL.UI.Core.Events;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Views;
using Avail.RevitPlugin.UI.Handlers;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Interfaces;
using Avail.RevitPlugin.UI.Utils;
using Avail.RevitPlugin.UI.ViewModels;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Common.Logging;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using AVAIL.UI.Core.Presenters;
using File = System.IO.File;

namespace Avail.RevitPlugin.UI.Presenters
{
    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        #region Event Functions
        #region Upgrade

        /// <summary>
        /// Any exception in the whole sequence is logged and swallowed, and
        /// RevitApp.IsLoadingFromAvail is cleared in the finally block even when the upgrade fails
        /// or the user declines it.
        /// </summary>
        public void UpgradeFile(UIApplication application)
        {
            try
            {
                RevitApp.IsLoadingFromAvail = true;
                LOG.Debug($"Start {ViewModel.Filepath}");
                ViewModel.IsBusy = true;

                try
                {
                    ViewModel.Filepath = ViewModel.OriginalFilepath;
                }
                catch (Exception ex)
                {
                    LOG.Error(ex);
                }

                // Stays false if FileInfo throws, for example on a missing file. The upgrade block
                // is then skipped, but GetConfigSettings still runs.
                var canUpgrade = false;

                ProjectUtils.CreateTempUpgradePath(application);

                try
                {
                    var info = new FileInfo(ViewModel.Filepath);
                    // Files under the size limit go ahead without asking. Larger files show
                    // UpgradeAlertView modally, and a dialog closed without a result counts as a
                    // refusal through GetValueOrDefault.
                    if (IsLessThanMaxUpgradeSize(info.Length))
                    {
                        LOG.Debug($"Can Upgrade {ViewModel.Filepath}");
                        canUpgrade = true;
                    }
                    else
                    {
                        Window window = new UpgradeAlertView();
                        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        canUpgrade = window.ShowDialog().GetValueOrDefault();
                    }
                }
                catch (Exception ex)
                {
                    LOG.Error($"FileInfo failure: {ViewModel.Filename} - ERROR ", ex);
                }

                if (canUpgrade)
                {
                    _hasDragged = false;
                    // This subscription is paired with the removal in the finally block, so the
                    // handler is attached only while the file is opened and saved, whichever way
                    // the upgrade ends.
                    application.Application.FailuresProcessing += Application_FailuresProcessing;

                    try
                    {
                        if (ViewModel.FileType == RevitFileType.Family)
                        {
                            LOG.Debug("Starting Upgrade Family");
                            _fromDocument = application.Application.OpenDocumentFile(ViewModel.Filepath);
                            var tempPathFilename = RevitApp.CreateTempUpgradePath(ViewModel.ContentDto.Avaid,
                                    ViewModel.Filename);
                            LOG.Debug($"Saving upgraded family to {tempPathFilename}");
                            _fromDocument.SaveAs(tempPathFilename);

                            ViewModel.Category = _fromDocument.OwnerFamily.FamilyCategory.Name;

                            // The type catalog is expected beside the family with the same name
                            // and a .txt extension. For example, Door.rfa pairs with Door.txt in
                            // the same folder.
                            if (File.Exists(ViewModel.Filepath.Replace(".rfa", ".txt")))
                            {
                                LOG.Debug($"Saving upgraded family type catalog to {tempPathFilename}");

                                ViewModel.NotificationMessage = "Type Catalog Found";
                                var typeCatalogFilename = ViewModel.Filename.Replace(
                                    ".rfa", ".txt");
                                var tempPathTypeCatalogFilename = RevitApp.CreateTempUpgradePath(ViewModel.ContentDto.Avaid, typeCatalogFilename, false);
                                // The copy overwrites any catalog left in the temporary folder by
                                // an earlier upgrade of the same content.
                                File.Copy(
                                    ViewModel.Filepath.Replace(".rfa", ".txt"),
                                    tempPathTypeCatalogFilename, true);

                                // The object initializer clears the read-only attribute on the
                                // copied catalog, so a read-only source does not yield a read-only
                                // copy.
                                var txtFile = new FileInfo(tempPathTypeCatalogFilename)
                                {
                                    IsReadOnly = false
                                };
                            }
                            else
                            {
                                ViewModel.NotificationMessage = "File Upgraded";
                            }

                            ViewModel.Filepath = tempPathFilename;

                            ViewModel.Title = RevitThumbnail.GetSourceProjectTitle(_fromDocument, ViewModel.Filepath);

                            Track("PRIRAVIO for Revit", "Temporary Upgrade", ViewModel.Filename);

                            SetupFamilyLists(application, _fromDocument);

                            ViewModel.IsUpgraded = true;
                            ViewModel.CanOpenFile = true;
                            LOG.Debug("Upgraded Family");
                            ViewModel.IsLoadingTabs = true;
                            EventAggregator.GetEvent<AvailEvents.UIUpdated>().Publish();
                        }
                        else if (ViewModel.FileType == RevitFileType.Project || ViewModel.FileType == RevitFileType.ProjectTemplate)
                        {
                            LOG.Debug("Starting Upgrade Project");
                            // The options detach the model from its central file, discard
                            // worksets, allow opening a local file created by another user and
                            // skip the audit. They are used only for projects; templates are
                            // opened like families.
                            var openOptions = new OpenOptions
                            {
                                DetachFromCentralOption = DetachFromCentralOption.DetachAndDiscardWorksets,
                                AllowOpeningLocalByWrongUser = true,
                                Audit = false
                            };

                            if (ViewModel.FileType == RevitFileType.ProjectTemplate)
                            {
                                _fromDocument = application.Application.OpenDocumentFile(ViewModel.Filepath);
                            }
                            else
                            {
                                _fromDocument = application.Application.OpenDocumentFile(ModelPathUtils
                                                .ConvertUserVisiblePathToModelPath(ViewModel.Filepath),
                                    openOptions);
                            }

                            var tempPathFilename = RevitApp.CreateTempUpgradePath(ViewModel.ContentDto.Avaid,
                                    ViewModel.Filename);
                            LOG.Debug($"Saving upgraded project to {tempPathFilename}");
                            _fromDocument.SaveAs(tempPathFilename);
                            ViewModel.Filepath = tempPathFilename;
                            ViewModel.Title = RevitThumbnail.GetSourceProjectTitle(_fromDocument, ViewModel.Filepath);

                            // Thumbnails already supplied for the content are kept. A list is
                            // built from the opened document only when none exist.
                            if (ViewModel.Thumbnails.Count == 0)
                            {
                                ViewModel.Thumbnails =
                                    RevitThumbnail.BuildThumbnailList(_fromDocument, ViewModel.Title);
                            }

                            SetupProjectLists(application, _fromDocument);

                            Track("PRIRAVIO for Revit", "Temporary Upgrade", ViewModel.Filename);

                            ViewModel.NotificationMessage = "File Upgraded";
                        }

                        // This tail runs for every file type that reaches it, including types
                        // matched by neither branch, and marks the content as upgraded.
                        ViewModel.IsUpgraded = true;
                        ViewModel.CanOpenFile = true;
                        ViewModel.SelectedTabIndex = 0;
                        LOG.Debug("Upgraded Project");
                        ViewModel.IsLoadingTabs = true;
                        EventAggregator.GetEvent<AvailEvents.UIUpdated>().Publish();
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                        LOG.Info($"Operation Canceled: {ViewModel.Filename}");
                        ViewModel.IsUpgraded = false;
                        ViewModel.CanOpenFile = false;
                    }
                    catch (Exception ex)
                    {
                        LOG.Error($"Failure upgrading file: {ViewModel.Filename} - ERROR ", ex);
                        ViewModel.IsUpgraded = false;
                        ViewModel.CanOpenFile = false;
                    }
                    finally
                    {
                        application.Application.FailuresProcessing -= Application_FailuresProcessing;
                    }
                }

                // Runs whether or not an upgrade took place.
                GetConfigSettings();

                LOG.Debug($"End Upgrade {ViewModel.Filepath}");
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                RevitApp.IsLoadingFromAvail = false;
            }
        }

        /// <summary>
        /// Upgrade availability depends only on whether the file's version is supported.
        /// </summary>
        private bool CanUpgradeFile()
        {
            return ViewModel.IsVersionSupported;
        }

        #endregion Upgrade

        #region Place Family

        /// <summary>
        /// SetNotBusy runs in the finally block, so the busy state is cleared even when LoadFamily
        /// throws.
        /// </summary>
        private void OnPlaceFamily(UIApplication application, ItemViewModel selectedItem = null)
        {
            try
            {
                SetBusy();
                LoadFamily(application);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// The selected tab chooses the path. The enum's default value places the whole source
        /// family. Families and Harvest copy only the items ticked in the list. Other tabs load
        /// nothing here but can still prompt for placement.
        /// </summary>
        private void LoadFamily(UIApplication application, bool isBulkLoad = false, ProgressBarHandler pdv = null)
        {
            LOG.Debug(ViewModel.Filename);

            ResetDocument(application);

            var document = application.ActiveUIDocument.Document;

            if (ViewModel.SelectedTab == default(TabContentType))
            {
                FamilyUtils.PlaceFamily(application, ViewModel, _fromDocument);
                // The loaded family is found again by filename in the active document so it can be
                // tracked. Nothing is tracked if that lookup returns null.
                _family = document.GetExistingFamilyInProjectByFilename(ViewModel.Filename);
                if (_family != null)
                {
                    Track("Families", "Load", _family.Name);
                }
            }
            else if (ViewModel.SelectedTab == TabContentType.Families || ViewModel.SelectedTab == TabContentType.Harvest)
            {
                if (ViewModel.FileType == RevitFileType.Family)
                {
                    // For a family file, the selected entries are nested families inside
                    // _fromDocument, and each one is loaded separately through PlaceNestedFamily.
                    var families = _fromDocument.GetModelFamilies();
                    foreach (var item in ViewModel.Families.Where(x => x.IsSelected))
                    {
                        PlaceNestedFamily(document, families, item);
                    }
                }
                else if (ViewModel.FileType == RevitFileType.Project || ViewModel.FileType == RevitFileType.ProjectTemplate)
                {
                    var items = FamilyUtils.PlaceFamily(application, ViewModel, _fromDocument, false, pdv);
                    foreach (var item in items)
                    {
                        // Only items that report a copied id are tracked, and only when that id
                        // resolves to an element in the active document.
                        if (item.TryGetCopiedId(out var loadedId))
                        {
                            var loaded = document.GetElement(loadedId);
                            if (loaded != null)
                            {
                                Track("Families", "Load", loaded.Name);
                            }
                        }
                    }

                    // Adds every item returned by PlaceFamily, whether or not it reported a copied
                    // id. This feeds the totals that OnBulkLoad reports.
                    _successfulItemCount += items.Count();
                }
            }

            // Bulk loads skip the placement prompt. Otherwise the first selected sub-item is used,
            // falling back to the first sub-item. An empty list passes null, so no prompt is
            // posted.
            if (!isBulkLoad)
            {
                PromptFamilyTypePlacement(application,
                    ViewModel.SubItemList.FirstOrDefault(x => x.IsSelected) ??
                    ViewModel.SubItemList.FirstOrDefault());
            }
        }

        /// <summary>
        /// Returns the ElementType for which placement was requested. It returns null when the item
        /// is null, when its copied id does not resolve to an ElementType in the active document,
        /// or when an exception was logged.
        /// </summary>
        private ElementType PromptFamilyTypePlacement(UIApplication application,
            ItemViewModel selectedItem = null)
        {
            ElementType type = null;

            try
            {
                var document = application.ActiveUIDocument.Document;

                if (selectedItem != null)
                {
                    var id = selectedItem.CurrentCopiedId;
                    if (document.GetElement(id) is ElementType elmType)
                    {
                        type = elmType;
                    }
                }

                if (type != null)
                {
                    // Revit queues this request and begins interactive placement of the type only
                    // after the current API call returns.
                    application.ActiveUIDocument.PostRequestForElementTypePlacement(type);
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }

            return type;
        }

        private void PlaceNestedFamily(Document document, IEnumerable<Family> families,
            ItemViewModel item)
        {
            // The first family matching either the item's title or its id is taken. If there is no
            // match, nothing is loaded.
            var famSelected = families.FirstOrDefault(f => f.Name == item.ItemTitle || f.Id == item.Id);

            if (famSelected == null)
            {
                return;
            }

            // Families that cannot be edited are skipped silently, since EditFamily is needed to
            // get a document to load from.
            if (famSelected.IsEditable)
            {
                var familyDocument = _fromDocument.EditFamily(famSelected);
                Family family = null;

                // Uses the same family load options that the Revit UI uses, so conflicts with an
                // existing family are handled as they would be in Revit itself.
                family = familyDocument.LoadFamily(document, UIDocument.GetRevitUIFamilyLoadOptions());
                if (family != null)
                {
                    var model = ViewModel.Families.FirstOrDefault(i =>
                        i.ItemTitle == famSelected.Name);
                    if (model != null)
                    {
                        model.ItemStatus = ItemStatus.Exists;
                        model.CurrentCopiedId = family.Id;
                        ViewModel.TryAddNewItemMapping(model.Id, family.Id);
                        Track("Families", "Load", family.Name);
                    }
                }

                // The family document is closed without saving, so _fromDocument's nested family
                // stays unchanged.
                familyDocument.Close(false);
            }
        }

        private bool CanPlaceFamily()
        {
            return true;
        }

        #endregion Place Family

        #region Load Schedule

        #region Load Type Catalog

        /// <summary>
        /// The catalog is looked for beside the current Filepath. If no source document is open
        /// yet, UpgradeFile runs first to set _fromDocument, and this also switches Filepath to the
        /// temporary copy.
        /// </summary>
        private void LoadTypeCatalog(UIApplication application)
        {
            try
            {
                LOG.Debug(ViewModel.Filepath ?? "");
                if (File.Exists(ViewModel.Filepath.Replace(".rfa", ".txt")))
                {
                    if (_fromDocument == null)
                    {
                        UpgradeFile(application);
                    }

                    RevitWinAPIUtils.FindLoadFamilyTypeCatalogWindow(application, _fromDocument);
                }
                else
                {
                    LOG.Warn("Failed to load type catalog because it doesn't exist for " + ViewModel.Filepath);
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private bool CanLoadTypeCatalog()
        {
            return true;
        }

        #endregion Load Type Catalog

        #region Load As Group

        private void OnLoadAsGroup(UIApplication application)
        {
            try
            {
                LOG.Debug(ViewModel.Filepath);

                // _isLoadingAsGroup is set only after the window helper returns without throwing.
                RevitWinAPIUtils.FindLoadAsGroupWindow(application, _fromDocument);

                _isLoadingAsGroup = true;
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private bool CanLoadAsGroup()
        {
            // Available for projects only, not project templates.
            return ViewModel.FileType == RevitFileType.Project;
        }

        #endregion Load As Group

        #endregion Load Schedule

        #region Bulk Load

        /// <summary>
        /// Loads all selected items as families, sheets, drafting views, schedules, groups, assemblies and materials
        /// </summary>
        /// <param name="application"></param>
        public void OnBulkLoad(UIApplication application)
        {
            try
            {
                SetBusy();

                // The counters and first-item field are shared with the individual loaders, so
                // they are reset before any loader runs.
                _failedItemCount = 0;
                _successfulItemCount = 0;
                _firstSuccessfulItem = null;
                ProgressBarHandler pdv = null;
                // A progress bar is used only when more than one harvest item is present. The
                // null-conditional calls below skip it for a single item.
                if (ViewModel.Harvest.Count() > 1)
                {
                    pdv = ProgressBarHandler.Instance;
                }

                pdv?.Clear();
                pdv?.Show("Loading");
                pdv?.NextCommand(8, "Processing");

                // Every loader's changes run inside this group, and Assimilate merges them into a
                // single undo entry named "PRIRAVIO Bulk Load".
                using (var tg = new TransactionGroup(application.ActiveUIDocument.Document, "PRIRAVIO Bulk Load"))
                {
                    tg.Start();

                    // Each loader is passed through Try rather than called directly. LoadFamily
                    // gets isBulkLoad true so that no placement prompt is posted in the middle of
                    // the batch.
                    Try(() => LoadFamily(application, true, pdv));

                    Try(() => LoadSheets(application, pdv));

                    Try(() => LoadDraftingViews(application, pdv));

                    Try(() => LoadSchedules(application, pdv));

                    Try(() => LoadGroups(application, pdv));

                    Try(() => LoadAssemblies(application, pdv));

                    Try(() => LoadMaterials(application, false, pdv));

                    tg.Assimilate();
                }

                if (pdv != null)
                {
                    pdv.IsComplete = true;
                    pdv.Close();
                }

                var message = string.Empty;
                // For example, three successes with a first item set give 'Successfully loaded
                // "Door" and 2 more items.', where the title comes from the first selected Harvest
                // item. Without a first item, they give "Successfully loaded 3 items.".
                if (_successfulItemCount > 0)
                {
                    message += "Successfully loaded";
                    if (_firstSuccessfulItem != null)
                    {
                        var firstItemTitle = ViewModel.Harvest.SelectedListItems.Cast<ItemViewModel>().First()
                            ?.ItemTitle;
                        message +=
                            $" \"{firstItemTitle}\" and {_successfulItemCount - 1} more";
                        message += _successfulItemCount - 1 > 1 ? " items." : " item.";
                    }
                    else
                    {
                        message += _successfulItemCount > 1 ? $" {_successfulItemCount} items." : " 1 item.";
                    }
                }
                // Failures replace the final period. For example, "Successfully loaded 3 items."
                // with two failures becomes "Successfully loaded 3 items, but 2 failed to load.".
                if (_failedItemCount > 0)
                {
                    message = message.TrimEnd('.');
                    message += $", but {_failedItemCount} failed to load.";
                }
                
                SendToast("Loading complete!", message);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// Null and empty strings are dropped before sending. For example, ("Loading complete!",
        /// "") sends a notification with only the title.
        /// </summary>
        private void SendToast(params string[] textArguments)
        {
            var args = new List<string>();
            foreach (var x in textArguments.Where(x => !string.IsNullOrEmpty(x)))
            {
                args.Add(x);
            }

            PluginService.SendNotification(args);
        }

        /// <summary>
        /// Bulk loading is offered only for harvest content.
        /// </summary>
        private bool CanBulkLoad()
        {
            return ViewModel.IsHarvestContent;
        }

        #endregion Bulk Load

        #endregion Event Functions
    }
}
