/*
 * Registers the side panel's fixed items and builds lens items for channels and palettes, all
 * through the AddItem overloads of SidePanelPresenter. The fixed items resolve their presenter
 * from dependency injection and pass an icon, a title, region modes, a panel mode, default and
 * allowed view modes and an item type. Lens items are built by hand. Each gets a LensBrowser as
 * its content and a LensContext describing the channel or palette and the current user.
 */
using Avail.UI.Controls;
using Avail.UI.Lenses;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using Hydrogen.Net.Services;
using AVAIL.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Avail.UI.Presenters
{
  public static class SidePanelPresenterExtensions
    {
    public static void AddDownloadsPanel(this SidePanelPresenter @this)
    {
      @this.AddItem<DownloadsPanelPresenter>(
        "DownloadOutline",
        Properties.Resources.Label_downloads_title,
        MainRegionMode.Downloads,
        SidePanelMode.Downloads,
        SidePanelViewMode.Panel,
        SidePanelViewMode.Panel,
        SidePanelType.Static
        );
    }

    public static void AddDetails(this SidePanelPresenter @this, Microsoft.Extensions.DependencyInjection.IServiceScopeFactory serviceScopeFactory)
    {
      // One scope serves all four resolutions below, so the sub-presenters come from the same
      // scope as item.
      using var scope = serviceScopeFactory.CreateScope();

      DetailsPresenter item = scope.ServiceProvider.GetRequiredService<DetailsPresenter>();
    
      // DetailsPresenter is a singleton, so the instance AddItem<T> shows is item, which receives
      // the sub-presenters below.
      @this.AddItem<DetailsPresenter>(
        "InformationOutline",
        Properties.Resources.Label_details,
        MainRegionMode.Details,
        SidePanelMode.Details,
        SidePanelViewMode.Panel,
        SidePanelViewMode.Panel,
        SidePanelType.Static
        );

      // The sub-presenters are attached after the details item has already been added to the
      // panel.
      var channelPresenter = scope.ServiceProvider.GetRequiredService< ChannelDetailsPresenter>();
      item.AddChannelDetailsPresenter(channelPresenter);

      var contentPresenter = scope.ServiceProvider.GetRequiredService<ContentDetailsPresenter>();
      item.AddContentDetailsPresenter(contentPresenter);

      var groupPresenter = scope.ServiceProvider.GetRequiredService<ChannelGroupDetailsPresenter>();
      item.AddChannelGroupDetailsPresenter(groupPresenter);
    }

    public static void AddTagEditor(this SidePanelPresenter @this)
    {
      // Opens FullScreen by default, a mode for which OnSelectionChange sets no width.
      @this.AddItem<TagPresenter>(
        "TagOutline",
        Properties.Resources.Label_tags_and_filters,
        MainRegionMode.TagEditor,
        SidePanelMode.TagEditor,
        SidePanelViewMode.FullScreen,
        SidePanelViewMode.Panel,
        SidePanelType.Hidden
        );
    }

    public static void AddComments(this SidePanelPresenter @this)
    {
      @this.AddItem<CommentsPresenter>(
      "CommentTextOutline",
      Properties.Resources.Label_comments_panel,
      MainRegionMode.Comments,
      SidePanelMode.Comments,
      SidePanelViewMode.Panel,
      SidePanelViewMode.Panel,
      SidePanelType.Dynamic
      );
    }

    public static void AddRelatedContent(this SidePanelPresenter @this)
    {
      // The flags combine, so the item belongs to both the tag browser and the search results
      // regions.
      @this.AddItem<RelatedContentPresenter>(
      "LayersOutline",
      Properties.Resources.Label_related_content,
      MainRegionMode.TagBrowser|MainRegionMode.SearchResults,
      SidePanelMode.RelatedContent,
      SidePanelViewMode.Panel,
      SidePanelViewMode.Panel,
      SidePanelType.Dynamic
      );
    }

    public static void AddContentPreview(this SidePanelPresenter @this)
    {
      // Opens in Half mode with Panel also allowed, which is the pair that OnExpandPanel toggles
      // between; on selection it requests a quarter of the width.
      @this.AddItem<ContentPreviewPresenter>(
      "ImageOutline",
      Properties.Resources.Label_preview_panel,
      MainRegionMode.TagBrowser | MainRegionMode.SearchResults,
      SidePanelMode.Preview,
      SidePanelViewMode.Half,
      SidePanelViewMode.Panel | SidePanelViewMode.Half,
      SidePanelType.Dynamic
      );
    }

    public static void AddStreamDefinitionDetails(this SidePanelPresenter @this)
    {
      @this.AddItem<StreamDefinitionDetailsPresenter>(
        "InformationOutline",
        Properties.Resources.Label_Definition_Details,
        MainRegionMode.StreamDefinition,
        SidePanelMode.StreamDefinitionDetails,
        SidePanelViewMode.Panel,
        SidePanelViewMode.Panel,
        SidePanelType.Static
      );
    }

    public static void AddLens(this SidePanelPresenter @this, LensModel lens, ILoginService loginService, IChannel channel)
    {
      // Channel lens items always belong to the tag browser region and open in Panel mode.
      var item = new LensSidePanelItemViewModel(lens, channel)
      {
        Tooltip = lens.Name,
        Text = lens.Name,
        Icon = lens.Icon,
        MainRegionModes = MainRegionMode.TagBrowser,
        SidePanelMode = SidePanelMode.Lenses,
        Type = SidePanelType.Lens,
        DefaultViewMode = SidePanelViewMode.Panel
      };
      // One fixed lens id is given TagEditor mode instead of Lenses.
      if (item.LensId == Guid.Parse("ff908637-cbf0-4fd7-9a2e-0860129ef7b1"))
      {
        item.SidePanelMode = SidePanelMode.TagEditor;
      }
      // DefaultViewMode is Panel from the initializer, so this yields Panel | Half.
      item.AvailableViewModes = item.DefaultViewMode == SidePanelViewMode.FullScreen ? SidePanelViewMode.FullScreen | SidePanelViewMode.Panel : SidePanelViewMode.Panel | SidePanelViewMode.Half;
      var content = new LensBrowser(loginService, new AccessTokenProvider(loginService), item);
      item.Content = content;
      // The lens context receives the channel's id and name, the type "channel" and the local
      // user's ids.
      item.LensContext.ChannelId = channel.Id.ToString();
      item.LensContext.ChannelName = channel.Name;
      item.LensContext.Type = "channel";
      item.LensContext.UserId = ApplicationContext.LocalCredentials.AvailUserId.ToString();
      item.LensContext.PlanId = ApplicationContext.LocalCredentials.AccountId.ToString();
      @this.AddItem(item);
    }


    /// <summary>
    /// The palette variant uses the same item settings but places the item in the Palette region
    /// and has no special-id check. Its context holds the palette id and the type "palette" instead
    /// of channel fields.
    /// </summary>
    public static void AddLens(this SidePanelPresenter @this, LensModel lens, ILoginService loginService, Palette palette)
    {
      var item = new LensSidePanelItemViewModel(lens, palette)
      {
        Tooltip = lens.Name,
        Text = lens.Name,
        Icon = lens.Icon,
        MainRegionModes = MainRegionMode.Palette,
        SidePanelMode = SidePanelMode.Lenses,
        Type = SidePanelType.Lens,
        DefaultViewMode = SidePanelViewMode.Panel
      };

      item.AvailableViewModes = item.DefaultViewMode == SidePanelViewMode.FullScreen ? SidePanelViewMode.FullScreen | SidePanelViewMode.Panel : SidePanelViewMode.Panel | SidePanelViewMode.Half;
      var content = new LensBrowser(loginService, new AccessTokenProvider(loginService), item);
      item.Content = content;
      item.LensContext.PaletteId = palette.Id;
      item.LensContext.Type = "palette";
      item.LensContext.UserId = ApplicationContext.LocalCredentials.AvailUserId.ToString();
      item.LensContext.PlanId = ApplicationContext.LocalCredentials.AccountId.ToString();
      @this.AddItem(item);
    }
  }
}
