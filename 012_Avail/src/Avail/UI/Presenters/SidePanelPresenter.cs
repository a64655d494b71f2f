/*
 * Drives the application's side panel, which holds a set of items that each wrap a view and shows
 * one item's content at a time. Commands from SidePanelCommands open, collapse, resize and select
 * items. Event-aggregator messages about channel and palette selection rebuild the lens items.
 * RegisterCommands and RegisterEvents pair with their Unregister counterparts, which must receive
 * the same handler instances. Selecting an item copies its content, header and default view mode
 * into the view model, sets a width, leaves only that item selected and publishes a content-change
 * event.
 */
using Avail.UI.Commands;
using Avail.UI.Controls;
using Avail.UI.Lenses;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure;
using Hydrogen.Net.Core.Events;
using Hydrogen.Net.Services;
using Application = System.Windows.Application;


namespace Avail.UI.Presenters
{
  #region SidePanelPresenter

  public class SidePanelPresenter : PresenterBase<SidePanelView, SidePanelViewModel>
  {
    #region Fields

    /// <summary>
    /// Lower bound in pixels for the quarter-window width used by Half mode; see
    /// CalculateQuarterWidth.
    /// </summary>
    private const double SIDE_PANEL_MIN_WIDTH = 400d;
    /// <summary>
    /// The command instances are kept so that UnregisterCommands can pass back to Unregister the
    /// exact objects that were given to Register.
    /// </summary>
    private ICommand _onSelectedCommand;
    private ICommand _openPanelCommand;
    private ICommand _collapsePanelCommand;
    private ICommand _expandPreviewImageCommand;
    private readonly ILoginService _loginService;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    #endregion
    // ************************************************************************
    #region Constructors

    public SidePanelPresenter(SidePanelView view, SidePanelViewModel viewModel, ILoginService loginService, IServiceScopeFactory serviceScopeFactory) : base(view, viewModel)
    {
      _loginService = loginService;
      _serviceScopeFactory = serviceScopeFactory;
      // This runs after both services are stored, so anything OnInitialize reaches can already use
      // them.
      OnInitialize();
    }

    #endregion
    // ************************************************************************
    #region Interface Implementations


    public override void RegisterCommands()
    {
      base.RegisterCommands();
      // Each assignment stores the new command in its field and passes that same object to
      // Register.
      SidePanelCommands.CollapsePanelCommand.Register(_collapsePanelCommand = new RelayCommand(OnCollapsePanel));
      SidePanelCommands.ExpandPreviewImageCommand.Register(_expandPreviewImageCommand = new RelayCommand(OnExpandPanel));
      SidePanelCommands.OpenPanelCommand.Register(_openPanelCommand = new RelayCommand<SidePanelMode>(OnOpenPanel));
      SidePanelCommands.SelectionChangeCommand.Register(_onSelectedCommand = new RelayCommand<SidePanelItemViewModel>(OnSelectionChange));
    }

    public override void UnregisterCommands()
    {
      base.UnregisterCommands();
      SidePanelCommands.CollapsePanelCommand.Unregister(_collapsePanelCommand);
      SidePanelCommands.ExpandPreviewImageCommand.Unregister(_expandPreviewImageCommand);
      SidePanelCommands.OpenPanelCommand.Unregister(_openPanelCommand);
      SidePanelCommands.SelectionChangeCommand.Unregister(_onSelectedCommand);
    }

    public override void OnLoad()
    {
      base.OnLoad();
    }

    public override void OnUnload()
    {
      base.OnUnload();
    }
    protected override void RegisterEvents()
    {
      // Channel and palette selection use TrySubscribe while the other two events use Subscribe;
      // UnregisterEvents removes all four with Unsubscribe.
      EventAggregator.GetEvent<ChannelEvents.SelectionChange>().TrySubscribe(OnChannelSelectionChangeHandler);
      EventAggregator.GetEvent<ChannelEvents.DeselectionChange>().Subscribe(OnChannelDeselectionChangeHandler);
      EventAggregator.GetEvent<SidePanelEvents.ResetEvent>().Subscribe(ResetEventHandler);
      EventAggregator.GetEvent<PaletteEvents.SelectionChange>().TrySubscribe(OnPaletteSelectionChangeHandler);
    }

    protected override void UnregisterEvents()
    {
      EventAggregator.GetEvent<ChannelEvents.SelectionChange>().Unsubscribe(OnChannelSelectionChangeHandler);
      EventAggregator.GetEvent<ChannelEvents.DeselectionChange>().Unsubscribe(OnChannelDeselectionChangeHandler);
      EventAggregator.GetEvent<SidePanelEvents.ResetEvent>().Unsubscribe(ResetEventHandler);
      EventAggregator.GetEvent<PaletteEvents.SelectionChange>().Unsubscribe(OnPaletteSelectionChangeHandler);
    }

    #endregion
    // ************************************************************************
    #region Utilities

    public void AddItem(object content, string icon, string tooltip, MainRegionMode modes, SidePanelMode sidePanelMode, SidePanelViewMode defaultViewMode, SidePanelViewMode viewModes = SidePanelViewMode.Panel, SidePanelType type = SidePanelType.Dynamic)
    {
      ViewModel.AddItem(content, icon, tooltip, modes, defaultViewMode, viewModes, sidePanelMode, type);
    }

    /// <summary>
    /// Resolves T from a fresh scope and hands its View to the panel; the scope is disposed when
    /// the method returns, after the view has been added.
    /// </summary>
    public void AddItem<T>(string icon, string tooltip, MainRegionMode modes, SidePanelMode sidePanelMode, SidePanelViewMode defaultViewMode, SidePanelViewMode viewModes = SidePanelViewMode.Panel, SidePanelType type = SidePanelType.Dynamic) where T : IPresenter
    {
      using var scope = _serviceScopeFactory.CreateScope();
      T presenter = scope.ServiceProvider.GetRequiredService<T>();
      ViewModel.AddItem(presenter.View, icon, tooltip, modes, defaultViewMode, viewModes, sidePanelMode, type);
    }

    public void AddItem(SidePanelItemViewModel item)
    {
      ViewModel.AddItem(item);
    }

    private double CalculateHalfWidth()
    {
      // There is no lower bound here: a 1200-pixel window gives 600.
      return Application.Current.MainWindow.ActualWidth * 0.5d;
    }

    private double CalculateQuarterWidth()
    {
      var half = Application.Current.MainWindow.ActualWidth * 0.25d;
      // The result is clamped to SIDE_PANEL_MIN_WIDTH: a 1200-pixel window gives 300, which is
      // raised to 400, while a 2000-pixel window gives 500.
      return half < SIDE_PANEL_MIN_WIDTH ? SIDE_PANEL_MIN_WIDTH : half;
    }

    public void SetPanelVisibility(MainRegionMode regionMode)
    {
      // The toggle runs while CurrentMainRegionMode still holds the previous region; the new
      // region is stored only afterwards.
      ViewModel.ToggleByMainRegion(regionMode);
      ViewModel.CurrentMainRegionMode = regionMode;
    }
    #endregion
    // ************************************************************************
    #region Command Handlers
    private void OnSelectionChange(SidePanelItemViewModel sidePanelItem)
    {
      // Deselecting an item closes the panel instead of showing anything.
      if (!sidePanelItem.IsSelected)
      {
        ViewModel.CollapsePanel();
        return;
      }

      ViewModel.Content = sidePanelItem.Content;
      ViewModel.ViewMode = sidePanelItem.DefaultViewMode;
      ViewModel.ExpandVisibility = sidePanelItem.ExpandVisibility;
      ViewModel.HelpVisibility = sidePanelItem.HelpVisibility;
      ViewModel.Header = sidePanelItem.Text;
      
      // Panel mode asks for half the width and Half mode for a quarter; any other mode, such as
      // FullScreen, leaves Width unchanged.
      if (ViewModel.ViewMode == SidePanelViewMode.Panel)
      {
        ViewModel.Width = ViewModel.SetWidth(0.5);
      }
      else if (ViewModel.ViewMode == SidePanelViewMode.Half)
      {
        ViewModel.Width = ViewModel.SetWidth(0.25);
      }
      
      // This clears every item, which may include sidePanelItem itself, so it is reselected
      // afterwards; that leaves it as the only selected entry in SidePanelItems.
      foreach (var item in ViewModel.SidePanelItems)
      {
        item.IsSelected = false;
      }

      sidePanelItem.IsSelected = true;

      ViewModel.ContentVisibility = System.Windows.Visibility.Visible;
      ViewModel.NotifyChanges();

      // Published last, once the view model has been updated and notified.
      EventAggregator.GetEvent<SidePanelEvents.SidePanelContentChangeEvent>().Publish(sidePanelItem);
    }
    public void SetChannelUIState(IChannel channel)
    {
      // A channel without saved UI state leaves the panel as it is.
      if (channel.UIState == null)
      {
        return;
      }

      // Only the first entry that can be applied takes effect. A lens entry whose lens is not
      // among LensSidePanelItems is skipped, and any entry that is applied returns at once.
      foreach (var sidePanelState in channel.UIState.SidePanel)
      {
        if (sidePanelState.RegionType == AVAIL.Infrastructure.Models.Channels.RegionType.Lens)
        {
          var viewModel = ViewModel.LensSidePanelItems.FirstOrDefault(x => x is LensSidePanelItemViewModel && sidePanelState.RegionId == ((LensSidePanelItemViewModel)x).LensId);
          if (viewModel == null)
          {
            continue;
          }
          viewModel.IsSelected = true;
          ViewModel.OnSelectionChange(viewModel);
          return;
        }
        if (sidePanelState.RegionType == AVAIL.Infrastructure.Models.Channels.RegionType.ContentPreview)
        {
          // Saved preview and details regions reopen through the same handler that
          // OpenPanelCommand uses.
          OnOpenPanel(SidePanelMode.Preview);
          return;
        }
        if (sidePanelState.RegionType == AVAIL.Infrastructure.Models.Channels.RegionType.Details)
        {
          OnOpenPanel(SidePanelMode.ChannelDetails);
          return;
        }
      }
    }

    private void ResetEventHandler(SidePanelEvents.ResetEventArgs args)
    {
      try
      {
        // Lens items are removed before the panel collapses, and any failure is logged rather than
        // raised.
        ViewModel.ClearLenses();
        ViewModel.CollapsePanel();
      }
      catch (Exception exc)
      {
        LOG.Error(exc);
      }
    }

    private void OnCollapsePanel()
    {
      try
      {
        // With no current item there is nothing to close.
        if (ViewModel.CurrentItem == null)
        {
          return;
        }
        if (ViewModel.CurrentItem.VerifyCanClose())
        {
          ViewModel.CollapsePanel();
          // The collapse event is published only when the panel has actually collapsed.
          EventAggregator.GetEvent<SidePanelEvents.SidePanelCollapseEvent>().Publish(null);
        }        
        else 
        {
          // VerifyCanClose refused, so the user is asked. Only a true dialog result collapses the
          // panel, and a null result counts as false.
          var sidePanelCloseAlert = new SidePanelCloseAlert
          {
            Owner = Application.Current.MainWindow,
            WindowStartupLocation = WindowStartupLocation.CenterOwner
          };
          if (sidePanelCloseAlert.ShowDialog().GetValueOrDefault())
          {
            ViewModel.CollapsePanel();
            EventAggregator.GetEvent<SidePanelEvents.SidePanelCollapseEvent>().Publish(null);
          }
        }
      }
      catch (Exception exc)
      {
        LOG.Error(exc);
      }
    }

    private void OnExpandPanel()
    {
      try
      {
        // Toggles between Half and Panel; a view in any other mode goes to Half. The widths
        // are those OnSelectionChange gives: half for Panel, a quarter for Half.
        if (View.ViewMode == SidePanelViewMode.Half)
        {
          View.ViewMode = SidePanelViewMode.Panel;
          ViewModel.Width = (int)CalculateHalfWidth();
        }
        else
        {
          View.ViewMode = SidePanelViewMode.Half;
          ViewModel.Width = (int)CalculateQuarterWidth();
        }
      }
      catch (Exception exc)
      {
        LOG.Error(exc);
      }
    }

    private void OnOpenPanel(SidePanelMode sidePanelMode)
    {
      try
      {
        // As with the other handlers here, a failure is logged and swallowed.
        ViewModel.OpenPanel(sidePanelMode);
      }
      catch (Exception exc)
      {
        LOG.Error(exc);
      }
    }

    #endregion
    // ************************************************************************
    #region Event Handlers

    private void OnChannelSelectionChangeHandler(IChannel channel)
    {
      try
      {
        // Lenses are cleared even for a null channel or one without lenses, so such a selection
        // leaves no lens items.
        ViewModel.ClearLenses();
        if (channel != null && channel.Lenses != null)
        {
          foreach (var lens in channel.Lenses)
          {
            this.AddLens(new LensModel(lens), _loginService, channel);
          }
        }
      }
      catch (Exception exc)
      {
        LOG.Error(exc);
      }
    }

    /// <summary>
    /// Set crumbtrail header to selected side panel item.
    /// </summary>
    private void OnChannelDeselectionChangeHandler()
    {
      try
      {
        // With no selected item, the header keeps its current text.
        SidePanelItemViewModel sidePanelItemViewModel = ViewModel.SidePanelItems.FirstOrDefault(x => x.IsSelected);
        if (sidePanelItemViewModel != null)
        {
          ViewModel.Header = sidePanelItemViewModel.Text;
        }
      }
      catch (Exception exc)
      {
        LOG.Error(exc);
      }
    }

    private void OnPaletteSelectionChangeHandler(PaletteEvents.SelectionChangeEventArgs args)
    {
      try
      {
        // Selections opened in a new window and null palettes are ignored, and a palette with null
        // Lenses changes nothing either. A palette with lenses switches to the Palette region and
        // replaces all lens items.
        if (!args.IsNewWindow && args.Palette != null)
        {
          if (args.Palette?.Lenses != null)
          {
            SetPanelVisibility(MainRegionMode.Palette);
            ViewModel.ClearLenses();
            foreach (var lens in args.Palette.Lenses)
            {
              this.AddLens(new LensModel(lens), _loginService, args.Palette);
            }
          }
        }
      }
      catch (Exception exc)
      {
        LOG.Error(exc);
      }
    }


    #endregion
    // ************************************************************************
  }

  #endregion
}
