/*
 * Loads a selected content file into the panel and handles what happens after an item is dragged
 * from it into the active Revit document. UpdateUIEventHandler passes the event's application and
 * view model to UpdateUIEvent, which times UpdateUI. UpdateUI binds the tabs, opens or finds the
 * source document by file type, builds the item lists and then publishes a UIUpdated event.
 * UIUpdated applies the "Display This" and "Autoselect" parameters, and SetUIState makes the tabs
 * visible again. For drags, PostPlaceFileOnDrag stores the active view before loading drafting
 * views, and DocumentChangedOnDrag later uses that view, _hasDragged and _newElementIds to restore
 * the view or remove a placeholder assembly.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using IO = System.IO;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using AVAIL.UI.Core;
using AVAIL.UI.Core.Events;
using AVAIL.Infrastructure.Events;


namespace Avail.RevitPlugin.UI.Presenters
{
	/// <summary>
	///     ContentMode Presenter for Plugin UI and logic
	/// </summary>
	public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
	{
		/// <summary>
		/// Reacts to a document change. For the view-like tabs, _hasDragged separates a change
		/// caused by a drop from any other edit. On the Assemblies tab, a pending family prompt
		/// with new element ids means a placeholder assembly must be deleted. Any exception is
		/// logged rather than thrown back to Revit.
		/// </summary>
		private void DocumentChangedOnDrag(UIApplication application)
		{
			try
			{
				if (ViewModel.SelectedTab == TabContentType.Views || ViewModel.SelectedTab == TabContentType.Sheets ||
					ViewModel.SelectedTab == TabContentType.ViewsOnSheets || ViewModel.SelectedTab == TabContentType.Harvest
				)
				{
					if (_hasDragged)
					{
						// Fixes issue with dropping a Drafting View onto the Drafting View from AVAIL when it didn't used to show.
						if (ViewModel.SelectedItem.ItemType == ItemType.DraftingView)
						{
							try
							{
								// The exact runtime type must be ViewDrafting, and the item title
								// must equal the active view's name, so only a drop onto a
								// drafting view of the same name gets here.
								if (application.ActiveUIDocument.ActiveView.GetType() == typeof(ViewDrafting)
									&& ViewModel.SelectedItem.ItemTitle ==
									application.ActiveUIDocument.ActiveView.Name)
								{
									var elementIds = application.ActiveUIDocument.Document.GetElementIds(
										application.ActiveUIDocument.ActiveView);
									// ShowElements is skipped for an empty id collection.
									if (elementIds.Any()) application.ActiveUIDocument.ShowElements(elementIds);
								}
							}
							catch (Exception e)
							{
								LOG.Error(e);
							}
						}

						// Check if we need to set the active view to the one before the drag in the case of views(when loading a drafting view from AVAIL to a view and the active view tab changes.
						if (ViewModel.SelectedItem.ItemListType != ItemListType.Sheets)
						{
							UpdateLoadedView(application);
							LOG.Debug("[7] (hasDragged == true)");
							// The switch happens only if the drop moved the active view away from
							// the view stored in PostPlaceFileOnDrag and that view was a sheet.
							// RequestViewChange only requests the switch, and the placement event
							// is raised afterwards.
							if (application.ActiveUIDocument.ActiveView.Name != _preDraggedActiveView.Name &&
								_preDraggedActiveView.GetType() == typeof(ViewSheet))
							{
								LOG.Debug("[8] RequestViewChange to currentActiveView (ViewSheet) - Actual Active View = " +
										  application.ActiveUIDocument.ActiveView.Name);
								application.ActiveUIDocument.RequestViewChange(_preDraggedActiveView);
								LOG.Debug("[9] Raising mViewPlacementPromptedEvent");
								_viewPlacementPromptedEvent.Raise();
							}
						}

						LOG.Debug("[10] Setting hasDragged to false");
						// Clearing the flag makes the next document change count as an ordinary
						// edit rather than another drop.
						_hasDragged = false;
					}
					else
					{
						_hasDragged = false;

						// A change that was not a drop only refreshes the view and sheet element
						// lists.
						UpdateViewAndSheetElements();
					}
				}
				else if (ViewModel.SelectedTab == TabContentType.Assemblies && _newElementIds.Count > 0 &&
				         RevitApp.IsPromptingForFamily)
				{
					// Both flags are cleared before the deletion so that the change event caused
					// by the deletion does not enter this branch again.
					RevitApp.IsPromptingForFamily = false;
					_hasDragged = false;

					// Takes the assembly that contains any of the newly added element ids. The ids
					// are cleared before the transaction runs, so a failed delete is not tried
					// again.
					var assembly = application.ActiveUIDocument.Document.GetAssemblyInstance(x => _newElementIds.Contains(x.Id));

					_newElementIds.Clear();

					using (var tx = new Transaction(application.ActiveUIDocument.Document, "AVAIL Remove placeholder assembly"))
					{
						try
						{
							tx.Start();
							application.ActiveUIDocument.Document.Delete(assembly.Id);
							tx.Commit();
						}
						catch (Exception)
						{
							// A missing assembly or a failed delete ends here, and the placeholder
							// removal is rolled back.
							tx.RollBack();
						}
					}
				}
			}
			catch (Exception e)
			{
				LOG.Error(e);
			}
		}

		/// <summary>
		/// Runs after the drop restored the sheet. It shows a modal upgrade alert on an unsupported
		/// Revit version. Otherwise it either asks the user to place a group type in a 3D view or
		/// asks the user to place the copied view on a sheet.
		/// </summary>
		private void ViewPlacementPrompted(UIApplication application)
		{
			try
			{
				if (!RevitApp.IsSafeRevitVersion())
				{
					var window = new UpgradeRevitAlertView();
					window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
					window.ShowDialog();
				}
				else
				{
					if (_isLoadingAsGroup)
					{
						try
						{
							var doc = application.ActiveUIDocument.Document;
							if (doc.ActiveView.GetType() == typeof(View3D))
							{
								// The group is matched by the content file name without its
								// extension; for example, "Lobby.rvg" looks for a group named
								// "Lobby".
								var group = doc.GetGroup(g =>
									g.Name == IO.Path.GetFileNameWithoutExtension(ViewModel.Filename));
								application.ActiveUIDocument.PostRequestForElementTypePlacement(group);
							}
						}
						catch (Exception e)
						{
							LOG.Error("Failed to prompt for placement of view on sheet - ERROR", e);
						}
						finally
						{
							// Group mode lasts for one prompt only, whether or not the placement
							// request succeeded.
							_isLoadingAsGroup = false;
						}
					}
					else
					{
						// The dragged item is found in the Views list by title, and the first
						// match wins.
						var dli = ViewModel.Views.FirstOrDefault(x => x.ItemTitle == _selectedDragItem.ItemTitle);
						if (dli != null)
						{
							try
							{
								LOG.Debug(
									$"[11] PromptToPlaceViewOnSheet Name: {dli.ItemTitle}");

								// CurrentCopiedId is the id of the view's copy in the active
								// document, not an id in the source file.
								var view = application.ActiveUIDocument.Document
									.GetView(x => x.Id == dli.CurrentCopiedId);
								if (view != null)
								{
									application.ActiveUIDocument.PromptToPlaceViewOnSheet(view, true);

									// Any open UI window that shows the copied view is closed once
									// the placement prompt has been issued.
									var activeViewer = application.ActiveUIDocument.GetOpenUIViews().FirstOrDefault(x => x.ViewId == dli.CurrentCopiedId);
									activeViewer?.Close();
								}
							}
							catch (Exception e)
							{
								LOG.Error("Failed to prompt for placement of view on sheet - ERROR", e);
							}
							finally
							{
								try
								{
									// Usage is recorded only when some sheet now contains the
									// copied view, so a cancelled placement is not tracked. Only
									// drafting views and legends are tracked.
									var currentView = application.ActiveUIDocument.Document
										.GetSheet(x => x.GetAllPlacedViews().Contains(dli.CurrentCopiedId));
									if (currentView != null)
									{
										if (dli.ItemType == ItemType.DraftingView)
											Track("Drafting Views", "Place", dli.ItemTitle, 1, label: dli.ItemTitle);
										else if (dli.ItemType == ItemType.Legend)
											Track("Legends", "Place", dli.ItemTitle, 1, label: dli.ItemTitle);
									}
								}
								catch (Exception e)
								{
									LOG.Error("Failed to track placement of view on sheet - ERROR", e);
								}
							}
						}
					}
				}

				LOG.Debug("[12] Setting isPromptingForPlacement to false");
			}
			catch (Exception e)
			{
				LOG.Error(e);
			}
		}

		/// <summary>
		/// Runs after a file is placed by dragging. The Sheets tab takes part only while it is
		/// showing types. The current active view is stored before the drafting views are loaded so
		/// that DocumentChangedOnDrag can compare against it once the drop finishes.
		/// </summary>
		private void PostPlaceFileOnDrag(UIApplication application)
		{
			try
			{
				if (ViewModel.SelectedTab == TabContentType.Views ||
					(ViewModel.SelectedTab == TabContentType.Sheets && ViewModel.Sheets.IsViewingTypes) ||
					ViewModel.SelectedTab == TabContentType.ViewsOnSheets ||
					ViewModel.SelectedTab == TabContentType.Harvest)
				{
					_preDraggedActiveView = application.ActiveUIDocument.ActiveView;

					LOG.Debug("[3] Calling PlaceFile");
					LoadDraftingViews(application);
				}
			}
			catch (Exception e)
			{
				LOG.Error(e);
			}
		}

		private void Refresh()
		{
			UIUpdated();
		}
		/// <summary>
		/// Wraps RestoreAlreadyLoadedParts in one named transaction. If the restore throws before
		/// Commit, disposing the started transaction rolls it back, and the error is logged.
		/// </summary>
		private void RestoreAlreadyLoadedPartsOnTransaction(UIApplication application)
		{

			try
			{
				using (var trans = new Transaction(application.ActiveUIDocument.Document, "AVAIL Restore loaded fabrication parts"))
				{
					trans.Start();
					RestoreAlreadyLoadedParts(application);
					trans.Commit();
				}
			}
			catch (Exception e)
			{
				LOG.Error(e);
			}
		}

		/// <summary>
		/// Copies the experimental flag to the view model and to every detail item so that each tab
		/// shows the same setting.
		/// </summary>
		private void EnableExperimentalHandler(AVAIL.UI.Core.Events.AvailEvents.EnableExperimentalEventArgs args)
		{
			try
			{
				ViewModel.IsExperimentalEnabled = args.IsEnabled;
				foreach (var item in ViewModel.DetailItems)
				{
					item.IsExperimentalEnabled = args.IsEnabled;
				}

			}
			catch (Exception e)
			{
				LOG.Error(e);
			}
		}

		/// <summary>
		/// Hides the tab control while the panel reapplies its parameters. The finally block always
		/// restores the UI state and clears _hasDragged, so an error here cannot leave the tabs
		/// invisible.
		/// </summary>
		private async void UIUpdated()
		{
			try
			{
				LOG.Debug("ContentMode - UIUpdated Called");

				if (ViewModel.IsRevitContent && ViewModel.IsFilePathAccessible())
				{
					View.mTabControl.Opacity = 0;
					
					ViewModel.IsLoadingTabs = true;
					// Display settings are reapplied only for the first loaded content or when the
					// user can navigate back.
					if (RevitApp.CurrentContentCount == 1 || ViewModel.CanNavigateBack)
					{
						View.mTabControl.Opacity = 0;

						// Without a "Display This" parameter, every detail item is reset to show
						// hidden and visible items, and its view is refreshed.
						if (ViewModel.AvailParameters.ContainsKey("Display This"))
						{
							SetDisplayThisItems();
						}
						else
						{
							// Undo Display This
							ViewModel.IsViewingDisplayThis = false;
							foreach (var item in ViewModel.DetailItems)
							{
								item.CanSeeHiddenItems = true;
								item.HasVisibleItems = true;

								item.RefreshView();
							}
						}

						if (ViewModel.AvailParameters.ContainsKey("Autoselect")) AutoselectListItems();
					}

					ViewModel.Refresh();

				}

			}
			catch (Exception e)
			{
				LOG.Error("Error occurred Updating Display This/AutoSelect. ERROR - ", e);
			}
			finally
			{
				await SetUIState();
				_hasDragged = false;
			}
		}

		/// <summary>
		/// Syncs SelectedTab from the tab control, resets state and makes the tabs visible again.
		/// The finally block clears the loading and busy flags and rebuilds the context menu even
		/// after an error.
		/// </summary>
		private async Task SetUIState()
		{
			try
			{
				// The cast relies on the tab control's items being the ItemListViewModel entries
				// bound from DetailItems in UpdateUI.
				if (View.mTabControl.SelectedItem != null) ViewModel.SelectedTab = ((ItemListViewModel)View.mTabControl.SelectedItem).TabContentType;
				ResetState();

				// Fix for Index
				View.mTabControl.Opacity = 1;
				View.UpdateLayout();

				var previousTab = ViewModel.SelectedTabIndex;
				// Setting the index to -1 and then back to its old value, for example 2 → -1 → 2,
				// forces the tab selection to change even when the index is the same. The old
				// value is put back inside InvokeAsync rather than directly.
				ViewModel.SelectedTabIndex = -1;
				await InvokeAsync(() =>
				{
					ViewModel.SelectedTabIndex = previousTab;
				});
			}
			catch (Exception e)
			{
				LOG.Error(e);
			}
			finally
			{
				ViewModel.IsLoadingTabs = false;
				ViewModel.IsBusy = false;

				View.BuildContextMenu(ViewModel);
			}
		}

		/// <summary>
		/// Stores the active view, then runs UpdateUI with RevitApp.IsLoadingFromAvail set to true.
		/// For Revit content, the elapsed time in whole milliseconds is tracked as the load time.
		/// </summary>
		public void UpdateUIEvent(UIApplication application, ContentModeViewModel viewModel)
		{
			try
			{
				var sw = new Stopwatch();
				sw.Start();

				_currentActiveView = application.ActiveUIDocument.ActiveView;

				RevitApp.IsLoadingFromAvail = true;
				UpdateUI(application, viewModel);
				RevitApp.IsLoadingFromAvail = false;

				sw.Stop();

				// ViewModel here is the object that UpdateUI just assigned from viewModel.
				if (ViewModel.IsRevitContent) Track("AVAIL for Revit", "Load Time", viewModel.Filename, (int)sw.Elapsed.TotalMilliseconds, null, null, false);
			}
			catch (Exception e)
			{
				LOG.Error(e);
			}
		}
		public void UpdateUIEventHandler(Avail.RevitPlugin.UI.Events.AvailEvents.LoadItemEventArgs args)
		{
			try
			{
				var application = args.UIApplication;
				var viewModel = args.ContentModeViewModel;
				UpdateUIEvent(application, viewModel);
			}
			catch (Exception e)
			{
				LOG.Error(e);
			}
		}

		/// <summary>
		/// Replaces the presenter's view model with the one supplied and binds the tab control to
		/// its DetailItems. A Revit file that exists on disk is initialized. Anything else only
		/// gets a message and has opening disabled. The UIUpdated event is published in both cases.
		/// </summary>
		private void UpdateUI(UIApplication application, ContentModeViewModel viewmodel)
		{
			View.mTabControl.Opacity = 0;

			ViewModel = viewmodel;

			LOG.Debug($"Loading '{ViewModel.Filename}' - Path: {ViewModel.Filepath}");
			ViewModel.IsBusy = true;

			View.mTabControl.ItemsSource = ViewModel.DetailItems;

			_isLoadingAsGroup = false;
			if (ViewModel.IsRevitContent && AVAIL.UI.Core.ViewModels.ContentViewModel.FileExists(ViewModel.Filepath))
			{
				_selectedDragItem = null;

				InitializeViewModel(application);
			}
			else
			{
				// The message depends on whether the file is Revit content that could not be
				// reached or a file type that is not supported.
				ViewModel.NotificationMessage = ViewModel.IsRevitContent ? $"AVAIL is having trouble accessing this file. Please verify that it exists and you " +
				                                                           $"have sufficient permissions." : "Unsupported file type. Select Revit Content in AVAIL to view it's details, or close this window.";
				LOG.Debug(ViewModel.NotificationMessage);
				ViewModel.IsVersionSupported = false;
				ViewModel.CanOpenFile = false;
			}

			ViewModel.IsLoadingTabs = true;
			EventAggregator.GetEvent<AVAIL.UI.Core.Events.AvailEvents.UIUpdated>().Publish();
		}

		/// <summary>
		/// Chooses how to initialize by file type. Types other than the four handled here get no
		/// lists. The config setting is read last in every case, so its experimental flag overrides
		/// any earlier value.
		/// </summary>
		private void InitializeViewModel(UIApplication application)
		{
			if (ViewModel.FileType == RevitFileType.Family)
			{
				InitializeFamilyDocument(application);
			}
			else if (ViewModel.FileType == RevitFileType.Project ||
				ViewModel.FileType == RevitFileType.ProjectTemplate)
			{
				InitializeProjectDocument(application);
			}
			else if (ViewModel.FileType == RevitFileType.FamilyTemplate)
			{
				ViewModel.NotificationMessage = "Create a new Family";
				ViewModel.Category = "Family Template File";
				ViewModel.CanOpenFile = false;
			}
			else if (ViewModel.FileType == RevitFileType.FabricationService)
			{
				ViewModel.Category = "Fabrication Service File";

				BuildFabricationPartsList();
			}

			GetConfigSettings();
		}
		private void GetConfigSettings()
		{
			try
			{
				// Any failure to read the GeneralSettings section is logged, and
				// IsExperimentalEnabled keeps its previous value.
				var configFile = new ConfigFile(Constants.CONFIG_FILE_PATH);
				var generalSettingsSection = configFile.GetSection<GeneralSettingsSection>("GeneralSettings");
				ViewModel.IsExperimentalEnabled = generalSettingsSection.IsExperimental;
			}
			catch (Exception e)
			{
				LOG.Error(e);
			}
		}

		/// <summary>
		/// A version mismatch means the version string does not contain the running Revit version
		/// number, for example "2021" against "2023". In that case the document is taken from an
		/// open document or an upgraded copy, and Filepath is redirected to it. Otherwise the file
		/// is opened directly and the Family Types tab is selected.
		/// </summary>
		private void InitializeFamilyDocument(UIApplication application)
		{
			if (!ViewModel.Version.Contains(application.Application.VersionNumber))
			{
				var doc = FindOpenDocumentByName(application, ViewModel.FileType, ViewModel.Filepath);
				var fullPath = doc != null ? doc.PathName : FindUpgradedFile(ViewModel.ContentDto.Avaid, ViewModel.Filepath);

				// Besides finding a document, the upgrade path requires IsVersionSupported;
				// without it the file is marked as needing an upgrade and the category as unknown.
				if (ViewModel.IsVersionSupported && (doc != null || fullPath != null))
				{
					if (doc != null)
					{
						_fromDocument = doc;
						ViewModel.Filepath = _fromDocument.PathName;
					}
					else
					{
						_fromDocument = application.Application.OpenDocumentFile(fullPath);
						ViewModel.Filepath = fullPath;
					}

					ViewModel.Category = _fromDocument.OwnerFamily.FamilyCategory.Name;
					ViewModel.Title = RevitThumbnail.GetSourceProjectTitle(_fromDocument, ViewModel.Filepath);
					SetupFamilyLists(application, _fromDocument);
					ViewModel.IsUpgraded = true;
					ViewModel.CanOpenFile = true;

					ViewModel.NotificationMessage = "File Upgraded";
				}
				else
				{
					ViewModel.CanOpenFile = false;
					ViewModel.NotificationMessage = "File Upgrade Required";

					ViewModel.IsUpgraded = false;
					ViewModel.Category = "Unknown";
				}
			}
			else
			{
				_fromDocument = application.Application.OpenDocumentFile(ViewModel.Filepath);
				ViewModel.Title = RevitThumbnail.GetSourceProjectTitle(_fromDocument, ViewModel.Filepath);
				ViewModel.Category = _fromDocument.OwnerFamily.FamilyCategory.Name;
				SetupFamilyLists(application, _fromDocument);
				ViewModel.SelectedTab = TabContentType.FamilyTypes;
			}

			// A type catalog is a .txt file beside the family, for example "Door.rfa" →
			// "Door.txt". The message is set only when the versions match.
			if (IO.File.Exists(ViewModel.Filepath.Replace(".rfa", ".txt")))
			{
				if (ViewModel.Version.Contains(application.Application.VersionNumber))
					ViewModel.NotificationMessage = "Type Catalog Found";

				ViewModel.HasTypeCatalog = true;
			}

			// This check runs last, so an unsupported version overrides any earlier message,
			// catalog flag or open state.
			if (!ViewModel.IsVersionSupported)
			{
				ViewModel.NotificationMessage = $"The file cannot be opened because it was saved in Revit {ViewModel.FileYear}";
				LOG.Warn($"File '{ViewModel.Filename}' cannot be opened. Revit Version: {application.Application.VersionNumber}, File Version: {ViewModel.Version}");
				ViewModel.HasTypeCatalog = false;
				ViewModel.IsUpgraded = true;
				ViewModel.CanOpenFile = false;
			}
		}
		private void SetupFamilyLists(UIApplication application, Document document)
		{
			// The handler is attached only while the lists are built, and detached afterwards. The
			// detach also runs if a build step throws.
			application.Application.FailuresProcessing += HideFamilyFailuresProcessing;
			try
			{
				BuildFamilyTypesList(application, document);
				BuildFamiliesList(application, document);
				BuildRevitParametersList(document);
			}
			finally
			{
				application.Application.FailuresProcessing -= HideFamilyFailuresProcessing;
			}
		}

		/// <summary>
		/// Sets the category from the extension. A version mismatch is settled by comparing the
		/// running version number with the first run of digits in Version; for example, running
		/// 2022 against "Revit 2024" gives 2022 &lt; 2024, so the file cannot be opened.
		/// </summary>
		private void InitializeProjectDocument(UIApplication application)
		{
			ViewModel.Category = "Project File";

			if (ViewModel.Filepath.EndsWith(".rte"))
				ViewModel.Category = "Template File";

			if (!ViewModel.Version.Contains(application.Application.VersionNumber))
			{
				if (int.Parse(application.Application.VersionNumber) <
					int.Parse(Regex.Match(ViewModel.Version, @"\d+").Value))
				{
					LOG.Warn($"File '{ViewModel.Filename}' cannot be opened. Revit Version: {application.Application.VersionNumber}, File Version: {ViewModel.Version}");

					ViewModel.NotificationMessage = $"The file cannot be opened because it was saved in Revit {ViewModel.FileYear}";
					ViewModel.IsVersionSupported = false;
					ViewModel.CanOpenFile = false;
				}
				else
				{
					// An older file is read from a document that is already open, or from an
					// upgraded copy if one is found.
					var doc = FindOpenDocumentByName(application, ViewModel.FileType, ViewModel.Filepath);
					var fullPath = doc != null ? doc.PathName : FindUpgradedFile(ViewModel.ContentDto.Avaid, ViewModel.Filepath);

					if (doc != null || fullPath != null)
					{
						if (doc != null)
						{
							_fromDocument = doc;
							ViewModel.Filepath = _fromDocument.PathName;
						}
						else
						{
							_fromDocument = application.Application.OpenDocumentFile(fullPath);
							ViewModel.Filepath = fullPath;
						}

						ViewModel.Title = RevitThumbnail.GetSourceProjectTitle(_fromDocument, ViewModel.Filepath);
						if (ViewModel.Thumbnails.Count == 0)
							ViewModel.Thumbnails = RevitThumbnail.BuildThumbnailList(_fromDocument, ViewModel.Title);
						SetupProjectLists(application, _fromDocument);
						ViewModel.NotificationMessage = "File Upgraded";
					}
					else
					{
						ViewModel.NotificationMessage = "File Upgrade Required";
						ViewModel.IsUpgraded = false;
						ViewModel.CanOpenFile = false;
					}

				}
			}
			else
			{
				var doc = FindOpenDocumentByName(application, ViewModel.FileType, ViewModel.Filepath);
				if (doc != null)
				{
					_fromDocument = doc;
				}
				else
				{
					// A same-version file that is not already open is opened detached from central
					// with its worksets preserved. A local file created by another user is also
					// allowed.
					var openOptions = new OpenOptions
					{
						DetachFromCentralOption = DetachFromCentralOption.DetachAndPreserveWorksets,
						AllowOpeningLocalByWrongUser = true
					};
					_fromDocument = application.Application.OpenDocumentFile(
						ModelPathUtils.ConvertUserVisiblePathToModelPath(ViewModel.Filepath), openOptions);
				}
		

				View.UpdateLayout();
				ViewModel.Title = RevitThumbnail.GetSourceProjectTitle(_fromDocument, ViewModel.Filepath);
				// Thumbnails are built only when the view model has none yet.
				if (ViewModel.Thumbnails.Count == 0)
					ViewModel.Thumbnails = RevitThumbnail.BuildThumbnailList(_fromDocument, ViewModel.Title);
				SetupProjectLists(application, _fromDocument);
			}
		}
		/// <summary>
		/// Does nothing if Filepath no longer exists on disk. Otherwise it builds every project
		/// list while HideFamilyFailuresProcessing is attached, and the finally block detaches the
		/// handler even if a build step throws.
		/// </summary>
		private void SetupProjectLists(UIApplication application, Document document)
		{
			if (!IO.File.Exists(ViewModel.Filepath)) return;
			application.Application.FailuresProcessing += HideFamilyFailuresProcessing;
			try
			{
				BuildFamiliesList(application, document);
				BuildDraftingViewList(application, document);
				BuildSheetsList(application, document);
				BuildSchedulesList(application, document);
				BuildAssembliesList(application, document);
				BuildGroupsList(application, document);
				BuildMaterialsList(application, document);
				BuildRevitParametersList(document);
			}
			finally
			{
				application.Application.FailuresProcessing -= HideFamilyFailuresProcessing;
			}
		}
	}
}
