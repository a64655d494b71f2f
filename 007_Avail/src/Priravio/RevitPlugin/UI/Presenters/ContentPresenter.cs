/*
 * Handles the ribbon-level content actions (loading items, opening an item, and creating new
 * documents from templates) by delegating to a ContentModeListPresenter whose view model it
 * shares. Each ribbon command is wrapped in a CommandingExternalEvent so its handler receives a
 * UIApplication. The command instances are kept so the same ones can be unregistered later. List
 * updates arrive as JSON through the UpdateList event; they are discarded when they describe the
 * active document and otherwise passed to the list presenter.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.UI.Core.Commands;
using Autodesk.Revit.UI;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.UI.Commands;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Views;
using Avail.RevitPlugin.UI.ViewModels;

using Hydrogen.Net.Core.Models;
using Newtonsoft.Json;
using PriravioEvents = Avail.RevitPlugin.UI.Events.AvailEvents;

namespace Avail.RevitPlugin.UI.Presenters
{
    public class ContentPresenter : PresenterBase<ContentView, ContentModeListViewModel>

    {
        /// <summary>
        /// Supplies the shared view model and receives every list and load operation; it is set
        /// once in the constructor, before OnInitialize reads it.
        /// </summary>
        private ContentModeListPresenter _contentModeListPresenter;
        ICommand _loadItemsCommand;
        ICommand _openItemCommand;
        ICommand _newProjectCommand;

        public ContentPresenter(
            IErrorCodeMapService errorCodeMapService,
            ContentModeListPresenter contentModeListPresenter
        ) :
            base(errorCodeMapService)
        {
            _contentModeListPresenter = contentModeListPresenter;
            // This must come after the assignment above, because OnInitialize takes the view model
            // from the list presenter.
            OnInitialize();
        }

        public override void OnLoad()
        {
            base.OnLoad();
        }

        public override void OnUnload()
        {
            base.OnUnload();
        }

        public override void RegisterCommands()
        {
            // The field is assigned inside the call so that UnregisterCommands can pass back the
            // exact instance that was registered.
            AvailCommands.LoadItemsCommand.Register(_loadItemsCommand =
                new CommandingExternalEvent(OnLoadItems, CanExecute));
            AvailCommands.OpenItemCommand.Register(_openItemCommand =
                new CommandingExternalEvent(OnOpenItem, CanExecute));
            AvailCommands.NewProjectCommand.Register(_newProjectCommand =
                new CommandingExternalEvent(OnNewProject, CanCreateNewProject));
        }

        public override void UnregisterCommands()
        {
            AvailCommands.LoadItemsCommand.Unregister(_loadItemsCommand);
            AvailCommands.OpenItemCommand.Unregister(_openItemCommand);
            AvailCommands.NewProjectCommand.Unregister(_newProjectCommand);
        }

        public override void OnInitialize()
        {
            LOG.Debug("Initializing ContentPresenter");

            base.OnInitialize();
            LOG.Debug("Setting up events");

            RegisterEvents();
            // The view model is shared rather than copied, so changes made by the list presenter
            // show up in this view and the reverse.
            this.ViewModel = _contentModeListPresenter.ViewModel;
            View.DataContext = ViewModel;
        }

        public override void Dispose()
        {
            // Exceptions during teardown are swallowed, so a failure in one step means the steps
            // after it do not run and nothing is reported.
            try
            {
                base.Dispose();
                UnregisterCommands();
                UnregisterEvents();
                ViewModel.Dispose();
            }
            catch
            {
            }
        }

        private void RegisterEvents()
        {
            EventAggregator.GetEvent<PriravioEvents.UpdateList>().Subscribe(UpdateUIEventHandler);
        }

        private void UnregisterEvents()
        {
            EventAggregator.GetEvent<PriravioEvents.UpdateList>().Unsubscribe(UpdateUIEventHandler);
        }

        private bool CanExecute()
        {
            
            return true;
        }

        /// <summary>
        /// Only the first list item decides. The command is enabled when that item is a project or
        /// family template with no ListItemMessage; an empty list or any other file type leaves it
        /// disabled.
        /// </summary>
        private bool CanCreateNewProject()
        {
            var result = false;

            var listItem = ViewModel.AvailListItems.FirstOrDefault();

            if (listItem is not null)
            {
                if (listItem.FileType == RevitFileType.ProjectTemplate || listItem.FileType == RevitFileType.FamilyTemplate)
                {
                    return string.IsNullOrEmpty(listItem.ListItemMessage);
                }
            }

            return result;
        }

        private void UpdateUIEventHandler(PriravioEvents.UpdateEventArgs args)
        {
            try
            {
                // The message's "Content" entry holds a JSON array of PluginContentDTO; an empty
                // array ends handling here.
                var updatedList =
                    JsonConvert.DeserializeObject<List<PluginContentDTO>>(args.Message["Content"]);
                var listItemDto = updatedList.FirstOrDefault();
                if (listItemDto == null) return;

                // Grouping by Filepath gives one key per distinct path, so the active document's
                // path is compared against each path only once.
                var matchUpdatedListFilepathWithActive = updatedList.GroupBy(x => x.Filepath);

                if (!String.IsNullOrEmpty(updatedList.FirstOrDefault()?.Filepath))
                {
                    // If the update describes the document currently active in Revit, the list is
                    // cleared instead of updated. Paths are compared ignoring case, so C:\A\x.rvt
                    // in the list matches an active document at c:\a\X.RVT.
                    if (args.UIApplication.ActiveUIDocument != null &&
                        matchUpdatedListFilepathWithActive.Any(x =>
                            string.Equals(args.UIApplication.ActiveUIDocument.Document.PathName, x.Key,
                                StringComparison.InvariantCultureIgnoreCase)))
                    {
                        ViewModel.ClearListItems();
                        return;
                    }
                }

                bool hasItem;
                // Otherwise the list presenter rebuilds the list from the raw message.
                _contentModeListPresenter.UpdateUI(args.UIApplication, args.Message, out hasItem);

                if (ViewModel.IsContentModeWindowOpen)
                {
                    // Reselection only happens while the content-mode window is open.
                    _contentModeListPresenter.SetSelectedListItem(args.UIApplication, true);
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
            finally
            {
                // This runs on every exit, including the early returns above, so the loading
                // indicator is always cleared.
                ViewModel.IsBusyLoadingContentView = false;
            }
        }

        /// <summary>
        /// Handle Loading Items from PRIRAVIO Ribbon on main revit ui.
        /// </summary>
        private void OnLoadItems(UIApplication application)
        {
            try
            {
                LoadItems(application);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private void LoadItems(UIApplication application)
        {
            // Selects only bulk-loadable items, sorted by file name. The query is evaluated again
            // by each of Any, Count and FirstOrDefault below.
            var toLoadItems = _contentModeListPresenter.ViewModel.AvailListItems
                .Where(i => i.CanBulkLoad)
                .OrderBy(o => o.Filename);

            if (!toLoadItems.Any())
            {
                return;
            }

            // A single item goes through the one-item load path using its own file path; if the
            // window is closed, the selection is refreshed first. Two or more items go to the bulk
            // load instead.
            if (toLoadItems.Count() == 1)
            {
                var item = toLoadItems.FirstOrDefault();
                if (!ViewModel.IsContentModeWindowOpen)
                {
                    _contentModeListPresenter.SetSelectedListItem(application, true);
                }

                _contentModeListPresenter.LoadItem(item, item.Filepath);
            }
            else
            {
                _contentModeListPresenter.LoadItems(application, toLoadItems);
            }
        }
        
        /// <summary>
        /// Handle Opening Items from PRIRAVIO Ribbon on main revit ui.
        /// </summary>
        private void OnOpenItem(UIApplication application)
        {
            try
            {
                OpenItem(application);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Open Item
        /// </summary>
        private void OpenItem(UIApplication application)
        {
            // Only the first list item is opened; an empty list does nothing.
            var item = ViewModel.AvailListItems.FirstOrDefault();
            if (item != null)
            {
                _contentModeListPresenter.SetSelectedListItem(application, true); // Reset EditPanel Buttons based on permissions
                _contentModeListPresenter.ShowContentWindow(item, item.Filepath, false);
                // The content-mode toggle is unchecked after the window has been shown.
                ViewModel.IsContentModeToggleChecked = false;
            }
        }

        private void OnNewProject(UIApplication application)
        {
            try
            {
                NewProject(application);
                // This is reached only if NewProject did not throw, so a failure leaves the toggle
                // checked.
                ViewModel.IsContentModeToggleChecked = false;
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private void NewProject(UIApplication application)
        {
            var item = ViewModel.AvailListItems.FirstOrDefault();

            // Items that cannot be opened, and file types other than project or family templates,
            // are skipped without any message.
            if (item != null && item.CanOpenFile)
            {
                if (item.FileType == RevitFileType.ProjectTemplate)
                {
                    var doc = application.Application.NewProjectDocument(item.Filepath);
                    // The default target is a temp path keyed by the item's Avaid; it is used
                    // whenever the save dialog does not return OK.
                    var tempSaveAs = RevitApp.CreateTempUpgradePath(item.ContentDto.Avaid,
                        Path.GetFileNameWithoutExtension(item.Filepath) + ".rvt", true);
                    var saveAsDialog = new System.Windows.Forms.SaveFileDialog();
                    saveAsDialog.Filter = "Revit files (*.rvt)|*.rvt";
                    saveAsDialog.FilterIndex = 2;
                    saveAsDialog.RestoreDirectory = true;

                    if (saveAsDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        tempSaveAs = saveAsDialog.FileName;
                    }

                    LOG.Debug($"New project saved at {tempSaveAs}");
                    // The new document is saved before it is opened, because it is opened by file
                    // path rather than from the in-memory document.
                    doc.SaveAs(tempSaveAs);
                    LOG.Debug($"Opening and activating new file: {tempSaveAs}");
                    application.OpenAndActivateDocument(tempSaveAs);
                }
                else if (item.FileType == RevitFileType.FamilyTemplate)
                {
                    // Follows the same flow as the project branch, but creates a family document
                    // and saves it with an .rfa extension.
                    var doc = application.Application.NewFamilyDocument(item.Filepath);
                    var tempSaveAs = RevitApp.CreateTempUpgradePath(item.ContentDto.Avaid,
                        Path.GetFileNameWithoutExtension(item.Filepath) + ".rfa", true);
                    var saveAsDialog = new System.Windows.Forms.SaveFileDialog();
                    saveAsDialog.Filter = "Revit Family files (*.rfa)|*.rfa";
                    saveAsDialog.FilterIndex = 2;
                    saveAsDialog.RestoreDirectory = true;
                    
                    if (saveAsDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        tempSaveAs = saveAsDialog.FileName;
                    }

                    LOG.Debug($"New family saved from template at {tempSaveAs}");
                    doc.SaveAs(tempSaveAs);
                    LOG.Debug($"Opening and activating new file: {tempSaveAs}");
                    application.OpenAndActivateDocument(tempSaveAs);

                }
            }
        }
    }
}
