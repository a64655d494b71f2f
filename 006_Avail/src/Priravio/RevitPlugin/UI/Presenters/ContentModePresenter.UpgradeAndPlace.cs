/*
 * This presenter upgrades a Revit family, project or project template into a temporary copy and
 * then loads content from that copy into the active project. UpgradeFile opens the source, saves
 * it to a temp upgrade path, points ViewModel.Filepath at the copy and keeps the opened document
 * in _fromDocument. LoadFamily, PlaceNestedFamily, LoadTypeCatalog and OnLoadAsGroup all read that
 * field, so an upgrade has to happen first; LoadTypeCatalog triggers one itself when the field is
 * null. OnBulkLoad resets the shared counters, passes each loader to Try inside one
 * TransactionGroup, and builds a toast from the counters.
 */
using AVAIL.UI.Core.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.Core.Interfaces;
using Avail.RevitPlugin.Core.ViewModels;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Events;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Handlers;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Interfaces;
using Avail.RevitPlugin.UI.Models;
using Avail.RevitPlugin.UI.Utils;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using View = Avail.RevitPlugin.UI.Views.ContentModeView;

namespace Avail.RevitPlugin.UI.Presenters
{
    public class ContentModePresenter : PresenterBase<View, ContentModeViewModel>
    {
        /// <summary>
        /// Receives the toast text from SendToast; it is a settable property, so it must be
        /// assigned before a bulk load reaches its notification.
        /// </summary>
        public IPluginService PluginService { get; set; }
        /// <summary>
        /// Set only when the whole family is placed with no tab selected, by looking the family up
        /// in the active project by file name.
        /// </summary>
        private Family _family;
        /// <summary>
        /// The upgraded source document opened by UpgradeFile; it stays null until an upgrade
        /// succeeds in opening a file.
        /// </summary>
        private Document _fromDocument;
        /// <summary>
        /// Cleared to false at the start of every upgrade attempt that passes the size check.
        /// </summary>
        private bool _hasDragged;
        /// <summary>
        /// Set to true only after the load-as-group window lookup returns without throwing.
        /// </summary>
        private bool _isLoadingAsGroup;
        /// <summary>
        /// These three are reset at the start of OnBulkLoad. LoadFamily adds to the success count
        /// for project sources, and _firstSuccessfulItem decides which toast wording is used.
        /// </summary>
        private int _failedItemCount;
        private int _successfulItemCount;
        private ItemViewModel _firstSuccessfulItem;

        /// <summary>
        /// Upgrades the file implementation method.
        /// </summary>
        /// <param name="application">The application.</param>
        public void UpgradeFile(UIApplication application)
        {
            try
            {
                // The flag stays raised for the whole upgrade and is lowered in the outer finally,
                // even when an exception escapes.
                RevitApp.IsLoadingFromPriravio = true;
                LOG.Debug($"Start {ViewModel.Filepath}");

                // Always set to Busy
                ViewModel.IsBusy = true;

                // Restore the original file path
                try
                {
                    // Filepath is replaced by the temp copy's path further down, so restoring it
                    // first makes a repeated upgrade read the source file rather than an earlier
                    // copy.
                    ViewModel.Filepath = ViewModel.OriginalFilepath;
                }
                catch (Exception ex)
                {
                    LOG.Error(ex);
                }

                // Stays false if reading the file info throws, for example because the file is
                // missing. The upgrade is then skipped, but GetConfigSettings still runs.
                var canUpgradeFile = false;

                ProjectUtils.CreateTempUpgradePath(application);

                try
                {
                    var fileInfo = new System.IO.FileInfo(ViewModel.Filepath);

                    // Files under the size limit upgrade without asking. Larger ones need the user
                    // to confirm in the alert dialog, and GetValueOrDefault turns a null dialog
                    // result into false, which means no upgrade.
                    if (IsLessThanMaxUpgradeSize(fileInfo.Length))
                    {
                        LOG.Debug($"Can Upgrade {ViewModel.Filepath}");
                        canUpgradeFile = true;
                    }
                    else
                    {
                        var upgradeAlertView = new UpgradeAlertView { WindowStartupLocation = WindowStartupLocation.CenterScreen };
                        canUpgradeFile = upgradeAlertView.ShowDialog().GetValueOrDefault();
                    }
                }
                catch (Exception ex)
                {
                    LOG.Error($"FileInfo failure: {ViewModel.Filename} - ERROR ", ex);
                }

                if (canUpgradeFile)
                {
                    _hasDragged = false;
                    // The failures handler is attached only while the file is being opened and
                    // saved. The finally block detaches it again on success, cancel or error.
                    application.Application.FailuresProcessing += Application_FailuresProcessing;
                    try
                    {
                        // Begin Upgrade File
                        if (ViewModel.FileType == RevitFileType.Family)
                        {
                            LOG.Debug("Starting Upgrade Family");
                            _fromDocument = application.Application.OpenDocumentFile(ViewModel.Filepath);

                            var outputPath = RevitApp.CreateTempUpgradePath(ViewModel.ContentDto.Avaid, ViewModel.Filename, true);
                            LOG.Debug($"Saving upgraded family to {outputPath}");
                            _fromDocument.SaveAs(outputPath);

                            // The category comes from the opened family document's owner family,
                            // not from the content record.
                            ViewModel.Category = _fromDocument.OwnerFamily.FamilyCategory.Name;

                            // Check for type catalog
                            if (!System.IO.File.Exists(ViewModel.Filepath.Replace(".rfa", ".txt")))
                            {
                                ViewModel.NotificationMessage = "File Upgraded";
                            }
                            else
                            {
                                // Reached when a catalog such as Door.txt sits beside Door.rfa. It
                                // is copied, overwriting any existing file, into the temp upgrade
                                // location for the same Avaid, and its read-only attribute is
                                // cleared so the copy can be rewritten or deleted later.
                                LOG.Debug($"Saving upgraded family type catalog to {outputPath}");
                                ViewModel.NotificationMessage = "Type Catalog Found";
                                var fileName = ViewModel.Filename.Replace(".rfa", ".txt");
                                var txtOutputPath = RevitApp.CreateTempUpgradePath(ViewModel.ContentDto.Avaid, fileName, false);
                                System.IO.File.Copy(ViewModel.Filepath.Replace(".rfa", ".txt"), txtOutputPath, true);
                                var otherFileInfo = new System.IO.FileInfo(txtOutputPath);
                                otherFileInfo.IsReadOnly = false;
                            }

                            // Update filepath to point to the new upgraded file location
                            ViewModel.Filepath = outputPath;
                            // The title is computed after Filepath has been switched to the
                            // upgraded copy.
                            ViewModel.Title = _fromDocument.GetSourceProjectTitle(ViewModel.Filepath);
                            base.Track("PRIRAVIO for Revit", "Temporary Upgrade", ViewModel.Filename);

                            // Load families from the document
                            SetupFamilyLists(application, _fromDocument);

                            // For families these flags are set and UIUpdated is published here,
                            // then the shared block after the branches sets them and publishes
                            // again. Family subscribers therefore receive the event twice.
                            ViewModel.IsUpgraded = true;
                            ViewModel.CanOpenFile = true;
                            LOG.Debug($"Upgraded Family");
                            ViewModel.IsLoadingTabs = true;
                            EventAggregator.GetEvent<PriravioEvents.UIUpdated>().Publish();
                        }
                        else if (ViewModel.FileType == RevitFileType.Project || ViewModel.FileType == RevitFileType.ProjectTemplate)
                        {
                            LOG.Debug("Starting Upgrade Project");
                            // These options apply only to projects: the file is detached from
                            // central with worksets discarded, locals owned by another user may
                            // open, and no audit runs. Templates take the plain open path without
                            // them.
                            var openOptions = new OpenOptions() { DetachFromCentralOption = DetachFromCentralOption.DetachAndDiscardWorksets, AllowOpeningLocalByWrongUser = true, Audit = false };
                            if (ViewModel.FileType == RevitFileType.ProjectTemplate)
                            {
                                _fromDocument = application.Application.OpenDocumentFile(ViewModel.Filepath);
                            }
                            else
                            {
                                // The path is converted to a ModelPath because this is the
                                // overload that accepts OpenOptions.
                                _fromDocument = application.Application.OpenDocumentFile(ModelPathUtils.ConvertUserVisiblePathToModelPath(ViewModel.Filepath), openOptions);
                            }

                            var outputPath = RevitApp.CreateTempUpgradePath(ViewModel.ContentDto.Avaid, ViewModel.Filename, true);
                            LOG.Debug($"Saving upgraded project to {outputPath}");
                            _fromDocument.SaveAs(outputPath);

                            // Update filepath to point to the new upgraded file location
                            ViewModel.Filepath = outputPath;
                            ViewModel.Title = _fromDocument.GetSourceProjectTitle(ViewModel.Filepath);

                            // Update the thumbnails list
                            if (ViewModel.Thumbnails.Count == 0)
                            {
                                // Thumbnails are built from the opened document only when none
                                // exist yet, so thumbnails already supplied are kept.
                                ViewModel.Thumbnails = _fromDocument.BuildThumbnailList(ViewModel.Title);
                            }

                            SetupProjectLists(application, _fromDocument);
                            base.Track("PRIRAVIO for Revit", "Temporary Upgrade", ViewModel.Filename);
                            ViewModel.NotificationMessage = "File Upgraded";
                        }

                        // Runs after either branch, and also for a file type that neither branch
                        // handles. Resetting SelectedTabIndex to 0 returns the view to the first
                        // tab.
                        ViewModel.IsUpgraded = true;
                        ViewModel.CanOpenFile = true;
                        ViewModel.SelectedTabIndex = 0;
                        LOG.Debug($"Upgraded Project");
                        ViewModel.IsLoadingTabs = true;
                        EventAggregator.GetEvent<PriravioEvents.UIUpdated>().Publish();

                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                        // A user cancel is logged as info rather than as an error. Both catch
                        // blocks clear the flags, so the file cannot be opened after a failed
                        // upgrade.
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

                // Config settings are read whether or not the upgrade ran or succeeded.
                GetConfigSettings();

                LOG.Debug($"End Upgrade {ViewModel.Filepath}");
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
            finally
            {
                RevitApp.IsLoadingFromPriravio = false;
            }
        }

        private bool CanUpgradeFile()
        {
            // Only the version flag is checked; the file-size limit is applied inside UpgradeFile.
            return ViewModel.IsVersionSupported;
        }

        /// <summary>
        /// Places a family into the model.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="selectedItem">The selected item.</param>
        private void OnPlaceFamily(UIApplication application, ItemViewModel selectedItem = null)
        {
            try
            {
                // LoadFamily is called as a non-bulk load here, so it ends by posting a type
                // placement request. The finally block clears the busy state even when loading
                // throws.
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
        private void LoadFamily(UIApplication application, bool isBulkLoad = false, ProgressBarHandler pdv = null)
        {
            LOG.Debug(ViewModel.Filename);
            // The document is reset before the active document is read.
            ResetDocument(application);

            var document = application.ActiveUIDocument.Document;

            // no tab selected: place the family itself
            if (ViewModel.SelectedTab == default(TabContentType))
            {
                // With no tab chosen, the whole family is placed. It is then looked up by file
                // name only to record a tracking event; placement does not depend on finding it.
                Utils.FamilyUtils.PlaceFamily(application, ViewModel, _fromDocument);
                _family = document.GetExistingFamilyInProjectByFilename(ViewModel.Filename);
                if (_family != null)
                {
                    base.Track("Families", "Load", _family.Name);
                }
            }
            // view selected family from list of nested families
            else if (ViewModel.SelectedTab == TabContentType.Harvest || ViewModel.SelectedTab == TabContentType.Families)
            {
                if (ViewModel.FileType == RevitFileType.Family)
                {
                    // perform placement on nested families
                    var families = _fromDocument.GetModelFamilies();
                    // Only nested families the user ticked are placed, each one separately through
                    // PlaceNestedFamily.
                    foreach (var item in ViewModel.Families.Where(x => x.IsSelected))
                    {
                        PlaceNestedFamily(document, families, item);
                    }
                }
                else if (ViewModel.FileType == RevitFileType.Project || ViewModel.FileType == RevitFileType.ProjectTemplate)
                {
                    // Each returned item whose copied id resolves in the active document is
                    // tracked by element name.
                    var placedFamilies = FamilyUtils.PlaceFamily(application, ViewModel, _fromDocument, false, pdv);

                    foreach (ItemViewModel item in placedFamilies)
                    {
                        if (item.TryGetCopiedId(out ElementId elementId))
                        {
                            Element element = document.GetElement(elementId);
                            if (element != null)
                            {
                                base.Track("Families", "Load", element.Name);
                            }
                        }
                    }

                    // Every returned item is counted, including those whose copied id did not
                    // resolve to an element.
                    _successfulItemCount += placedFamilies.Count();
                }
            }

            if (!isBulkLoad)
            {
                // The first selected sub-item is preferred, falling back to the first sub-item. An
                // empty list passes null, and then nothing is posted.
                PromptFamilyTypePlacement(application, ViewModel.SubItemList.FirstOrDefault(x => x.IsSelected) ?? ViewModel.SubItemList.FirstOrDefault());
            }
        }

        /// <summary>
        /// Prompts for family type placement.
        /// </summary>
        /// <param name="application"></param>
        private ElementType PromptFamilyTypePlacement(UIApplication application, ItemViewModel selectedItem = null)
        {
            // Returns null when no item is given, when the copied id is not an ElementType in the
            // active project, or when an exception is logged.
            ElementType elementType = null;
            try
            {
                Document project = application.ActiveUIDocument.Document;

                if (selectedItem != null)
                {
                    ElementId elementId = selectedItem.CurrentCopiedId;
                    if (project.GetElement(elementId) is ElementType type)
                    {
                        elementType = type;
                    }
                }


                if (elementType != null)
                {
                    // Revit carries out a posted placement request after the current API call
                    // returns, so the user places the type interactively once this handler has
                    // finished.
                    application.ActiveUIDocument.PostRequestForElementTypePlacement(elementType);
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            return elementType;
        }

        private void PlaceNestedFamily(Document document, IEnumerable<Family> families, ItemViewModel item)
        {
            // A family matches on either name or id, and the first match wins; an unmatched item
            // is skipped silently.
            var famSelected = families.FirstOrDefault(f => f.Name == item.ItemTitle || f.Id == item.Id);
            if (famSelected == null) return;

            // begin edit family to load family into project
            if (famSelected.IsEditable)
            {
                // Non-editable families are skipped. An editable one is opened as a family
                // document and loaded into the project with Revit's own UI load options.
                var editDoc = _fromDocument.EditFamily(famSelected);
                Family loadedFamily = null;

                loadedFamily = editDoc.LoadFamily(document, UIDocument.GetRevitUIFamilyLoadOptions());

                if (loadedFamily != null)
                {
                    // The view-model entry is matched by title only. On success it is marked
                    // Exists, records the new id, and maps the source id to the loaded family's
                    // id.
                    var familyToUpdate = ViewModel.Families.FirstOrDefault(i => i.ItemTitle == famSelected.Name);
                    if (familyToUpdate != null)
                    {
                        familyToUpdate.ItemStatus = ItemStatus.Exists;
                        familyToUpdate.CurrentCopiedId = loadedFamily.Id;
                        ViewModel.TryAddNewItemMapping(familyToUpdate.Id, loadedFamily.Id);
                        base.Track("Families", "Load", loadedFamily.Name);
                    }

                }

                // The edited family document is closed without saving, whether or not the load
                // returned a family.
                editDoc.Close(false);
            }
        }

        private bool CanPlaceFamily() => true;

        private void LoadTypeCatalog(UIApplication application)
        {
            try
            {
                LOG.Debug($"{ViewModel.Filepath}");

                // After an upgrade Filepath is the temp copy, and UpgradeFile copies any .txt
                // catalog next to it, so this check finds the copied catalog.
                if (System.IO.File.Exists(ViewModel.Filepath.Replace(".rfa", ".txt")))
                {
                    if (_fromDocument == null)
                    {
                        // Upgrades on demand when no source document is open yet. If that upgrade
                        // fails, _fromDocument is still null when it is passed to the window
                        // lookup.
                        UpgradeFile(application);
                    }
                    RevitWinAPIUtils.FindLoadFamilyTypeCatalogWindow(application, _fromDocument);
                }
                else
                {
                    LOG.Warn($"Failed to load type catalog because it doesn't exist for {ViewModel.Filepath}");
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        // Always Enabled
        private bool CanLoadTypeCatalog() => true;

        /// <summary>
        /// Loads the group from the browser as group.
        /// </summary>
        /// <param name="application">The application.</param>
        private void OnLoadAsGroup(UIApplication application)
        {
            try
            {
                LOG.Debug(ViewModel.Filepath);
                // The window lookup runs before the flag is set, so a throwing lookup leaves
                // _isLoadingAsGroup unchanged.
                RevitWinAPIUtils.FindLoadAsGroupWindow(application, _fromDocument);
                _isLoadingAsGroup = true;
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        // If its a project, enabled
        private bool CanLoadAsGroup() => ViewModel.FileType == RevitFileType.Project;

        /// <summary>
        /// Performs the bulk load operation.
        /// </summary>
        /// <param name="application">The application.</param>
        public void OnBulkLoad(UIApplication application)
        {
            try
            {
                SetBusy();

                // The counters are cleared so the toast reports only this run.
                _failedItemCount = 0;
                _successfulItemCount = 0;
                _firstSuccessfulItem = null;
                string notificationMessage;

                // Instantiate a progress dialog viewmodel
                ProgressBarHandler pdv = null;
                // A progress bar is used only when there is more than one harvest item. Otherwise
                // pdv stays null, and the null-conditional calls and the loaders receive null.
                if (ViewModel.Harvest.Count() > 1)
                {
                    pdv = ProgressBarHandler.Instance;
                }
                pdv?.Clear();
                pdv?.Show("Loading");
                pdv?.NextCommand(8, "Processing");

                // The loaders' work is grouped, and Assimilate below merges it into a single undo
                // entry named PRIRAVIO Bulk Load. Each loader is passed to Try separately.
                using (var tran = new TransactionGroup(application.ActiveUIDocument.Document, "PRIRAVIO Bulk Load"))
                {
                    tran.Start();
                    Try(() => LoadFamily(application, true, pdv));
                    Try(() => LoadSheets(application, pdv));
                    Try(() => LoadDraftingViews(application, pdv));
                    Try(() => LoadSchedules(application, pdv));
                    Try(() => LoadGroups(application, pdv));
                    Try(() => LoadAssemblies(application, pdv));
                    Try(() => LoadMaterials(application, false, pdv));
                    tran.Assimilate();
                }

                if (pdv != null)
                {
                    pdv.IsComplete = true;
                    pdv.Close();
                }

                // For example, 3 successes with _firstSuccessfulItem set give Successfully loaded
                // "X" and 2 more items. 2 successes give "and 1 more item.", and 3 without a first
                // item give Successfully loaded 3 items.
                notificationMessage = string.Empty;
                if (_successfulItemCount > 0)
                {
                    notificationMessage += $"Successfully loaded";
                    if (_firstSuccessfulItem != null)
                    {
                        // The quoted title comes from the first selected harvest item, not from
                        // _firstSuccessfulItem. First throws when nothing is selected; the outer
                        // catch logs it and no toast is sent.
                        notificationMessage += $" \"{ViewModel.Harvest.SelectedListItems.Cast<ItemViewModel>().First()?.ItemTitle}\" and {_successfulItemCount - 1} more";
                        notificationMessage += _successfulItemCount - 1 > 1 ? " items." : " item.";
                    }
                    else
                    {
                        notificationMessage += _successfulItemCount > 1 ? $" {_successfulItemCount} items." : " 1 item.";
                    }
                }

                if (_failedItemCount > 0)
                {
                    // The trailing period is dropped before the failure clause is appended, e.g.
                    // Successfully loaded 3 items, but 2 failed to load. With no successes the
                    // message starts with ", but".
                    notificationMessage = notificationMessage.TrimEnd('.');
                    notificationMessage += $", but {_failedItemCount} failed to load.";
                }

                // SendToast drops null and empty strings, so an empty message leaves only the
                // title.
                SendToast("Loading complete!", notificationMessage);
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

        private void SendToast(params string[] textArguments)
        {
            var args = new List<string>();
            // Null and empty arguments are filtered out; the remaining ones keep their order.
            foreach (string item in textArguments.Where(x => !string.IsNullOrEmpty(x)))
            {
                args.Add(item);
            }

            PluginService.SendNotification(args);
        }

        /// <summary>
        /// Bulk loading is offered only for harvest content.
        /// </summary>
        private bool CanBulkLoad() => ViewModel.IsHarvestContent;
    }
}
