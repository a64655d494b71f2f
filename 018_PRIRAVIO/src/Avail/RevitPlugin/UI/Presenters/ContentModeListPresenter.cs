using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.UI.Core.Commands;
using AVAIL.UI.Core.Extensions;
using Avail.RevitPlugin.UI.Commands;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Events.AvailEvents;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Handlers;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using Hydrogen.Net.Core.Models;
using Newtonsoft.Json;
using IPluginService = Avail.RevitPlugin.UI.Interfaces.IPluginService;

namespace Avail.RevitPlugin.UI.Presenters
{
    /// <summary>
    /// The list of content the desktop app sent to the host (its selection or search results):
    /// builds the list from the pipe message, keeps the selected item, opens the content window
    /// on an item and loads items into the active project, one or in bulk.
    /// </summary>
    public class ContentModeListPresenter : PresenterBase<ContentModeListView, ContentModeListViewModel>
    {
        private readonly IAddinService _addinService;
        private readonly ContentModePresenter _contentModePresenter;
        private ICommand _viewLoadedCommand;

        public ContentModeListPresenter(IErrorCodeMapService errorCodeMapService, IPluginService pluginService, IAddinService addinService)
            : base(errorCodeMapService)
        {
            _addinService = addinService;
            _contentModePresenter = new ContentModePresenter(errorCodeMapService, pluginService);
            OnInitialize();
        }

        public ContentModePresenter ContentModePresenter => _contentModePresenter;

        public override void OnInitialize()
        {
            base.OnInitialize();

            ViewModel.AddinService = _addinService;
            ViewModel.ContentModePresenter = _contentModePresenter;
            View.listContentControl.ContentTemplate = View.Resources["ListTemplate"] as DataTemplate;
            View.listContentControl.Content = ViewModel;

            EventAggregator.GetEvent<CloseContentWindowEvent>().Subscribe(OnCloseContentWindow);
        }

        public override void RegisterCommands()
        {
            ContentModeListCommands.ViewLoadedCommand.Register(_viewLoadedCommand = new CommandBase(OnViewLoaded));
        }

        public override void UnregisterCommands()
        {
            ContentModeListCommands.ViewLoadedCommand.Unregister(_viewLoadedCommand);
        }

        public override void Dispose()
        {
            try
            {
                EventAggregator.GetEvent<CloseContentWindowEvent>().Unsubscribe(OnCloseContentWindow);
                base.Dispose();
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Rebuilds the list from a desktop message: "Content" holds the JSON list of content
        /// items, "Channel" the channel they come from and "IsAuthor" whether the user may tag
        /// them. hasItem tells whether anything could be listed.
        /// </summary>
        public void UpdateUI(UIApplication application, Dictionary<string, string> message, out bool hasItem)
        {
            hasItem = false;
            var content = JsonConvert.DeserializeObject<List<PluginContentDTO>>(message["Content"]) ?? new List<PluginContentDTO>();

            if (message.TryGetValue("Channel", out var channel))
            {
                ViewModel.Channel = channel;
            }

            var canAddTags = message.TryGetValue("IsAuthor", out var isAuthor) && bool.TryParse(isAuthor, out var isAuthorValue) && isAuthorValue;

            ViewModel.IsContentBusy = true;
            try
            {
                ViewModel.InitializeContent(application, content, canAddTags, out _);
                ViewModel.CanBulkLoad = ViewModel.AvailListItems.Any(x => x.CanBulkLoad);
                ViewModel.UpdateUI();
                hasItem = ViewModel.AvailListItems.Any();
            }
            finally
            {
                ViewModel.IsContentBusy = false;
            }
        }

        /// <summary>
        /// Keeps the selected item when it is still listed, else selects the first one. With
        /// resetEditPanel its message and its state against the active document are refreshed.
        /// </summary>
        public void SetSelectedListItem(UIApplication application, bool resetEditPanel)
        {
            var selected = ViewModel.SelectedListItem;
            if (selected == null || !ViewModel.AvailListItems.Contains(selected))
            {
                selected = ViewModel.AvailListItems.FirstOrDefault();
            }

            ViewModel.SelectedListItem = selected;

            if (selected != null && resetEditPanel)
            {
                selected.SetItemMessage();
                if (application?.ActiveUIDocument != null)
                {
                    selected.CheckForExistingFile(application.ActiveUIDocument.Document);
                }
            }
        }

        /// <summary>
        /// Shows the content window and loads the item into it. With keepSelection an item
        /// already selected stays selected.
        /// </summary>
        public void ShowContentWindow(ContentModeViewModel item, string filepath, bool keepSelection)
        {
            if (!keepSelection || ViewModel.SelectedListItem == null)
            {
                ViewModel.SelectedListItem = item;
            }

            LOG.Debug($"Showing content window for '{filepath}'");
            ViewModel.ShowContentWindow(View);
            ViewModel.IsViewingDetail = true;

            EventAggregator.GetEvent<LoadItem>().Publish(new LoadItemEventArgs
            {
                UIApplication = RevitApp.UIApplication,
                ContentModeViewModel = ViewModel.SelectedListItem
            });
        }

        /// <summary>
        /// Loads one item into the active project: a family is loaded and its placement started,
        /// an add-in file goes to its add-in, a project's harvested sheets and views are loaded
        /// through the content window's presenter.
        /// </summary>
        public void LoadItem(ContentModeViewModel item, string filepath)
        {
            var application = RevitApp.UIApplication;
            LOG.Debug($"Loading '{filepath}'");

            if (item.FileType == RevitFileType.Family)
            {
                FamilyLoader.PlaceFamily(application, filepath);
            }
            else if (item.FileType == RevitFileType.RPC)
            {
                _addinService.DownloadFinished(null, filepath);
            }
            else
            {
                _contentModePresenter.UpdateUIEvent(application, item);
                _contentModePresenter.OnBulkLoad(application);
            }
        }

        /// <summary>
        /// Loads several items into the active project in one undo step, with progress. Families
        /// are only loaded (not placed); the others load as in LoadItem.
        /// </summary>
        public void LoadItems(UIApplication application, IEnumerable<ContentModeViewModel> items)
        {
            var toLoad = items.ToList();
            var document = application.ActiveUIDocument.Document;
            var progress = ProgressBarHandler.Instance;
            progress.Clear();
            progress.Show("Loading");
            progress.NextCommand(1, "Processing");
            progress.ProgressMainProcess(toLoad.Count, $"Loading {toLoad.Count} items...");

            var failed = new List<string>();
            try
            {
                using (var transactionGroup = new TransactionGroup(document, "AVAIL Bulk Load"))
                {
                    transactionGroup.Start();

                    foreach (var item in toLoad)
                    {
                        if (progress.IsCanceled)
                        {
                            break;
                        }

                        progress.ProgressSubProcess(item.Filename);
                        try
                        {
                            if (item.FileType == RevitFileType.Family)
                            {
                                LoadFamily(document, item.Filepath);
                            }
                            else
                            {
                                LoadItem(item, item.Filepath);
                            }
                        }
                        catch (Exception e)
                        {
                            LOG.Error($"Unable to load '{item.Filepath}' - ERROR ", e);
                            failed.Add(item.Filename);
                        }
                    }

                    if (progress.IsCanceled)
                    {
                        transactionGroup.RollBack();
                    }
                    else
                    {
                        transactionGroup.Assimilate();
                    }
                }
            }
            finally
            {
                progress.Close();
            }

            if (failed.Any())
            {
                LOG.Warn($"Bulk load failed for: {string.Join(", ", failed)}");
            }
        }

        /// <summary>
        /// Loads the family file unless a family of that file name is already in the document.
        /// </summary>
        private static void LoadFamily(Document document, string filepath)
        {
            if (document.GetExistingFamilyInProjectByFilename(System.IO.Path.GetFileName(filepath)) != null)
            {
                return;
            }

            using (var transaction = new Transaction(document, "AVAIL Load Family"))
            {
                transaction.Start();
                if (document.LoadFamily(filepath, UIDocument.GetRevitUIFamilyLoadOptions(), out _))
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.RollBack();
                    throw new InvalidOperationException($"The family '{filepath}' was not loaded.");
                }
            }
        }

        /// <summary>
        /// The list template was (re)loaded: scroll it back to where the user left it.
        /// </summary>
        private void OnViewLoaded()
        {
            View.listContentControl.FindVisualChild<ScrollViewer>()?.ScrollToVerticalOffset(View.VerticalOffset);
        }

        private void OnCloseContentWindow()
        {
            ViewModel.IsViewingDetail = false;
            ViewModel.CloseContentWindow();
        }
    }
}
