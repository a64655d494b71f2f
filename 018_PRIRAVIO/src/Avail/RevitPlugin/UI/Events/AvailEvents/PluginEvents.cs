using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.UI.ViewModels;

namespace Avail.RevitPlugin.UI.Events.AvailEvents
{
    /// <summary>
    /// The pipe to the desktop app went up (true) or down (false).
    /// </summary>
    public class ConnectionChange : PubSubEvent<bool>
    {
    }

    /// <summary>
    /// The content list was locked (true) or unlocked; while locked, list messages from the desktop are ignored.
    /// </summary>
    public class LockedConnectionChange : PubSubEvent<bool>
    {
    }

    /// <summary>
    /// Rebuild the pipe client; the payload tells whether the desktop app was just launched.
    /// </summary>
    public class RestartAvailConnection : PubSubEvent<bool>
    {
    }

    /// <summary>
    /// Whether the project mode may be shown.
    /// </summary>
    public class SetSeeProjectMode : PubSubEvent<bool>
    {
    }

    /// <summary>
    /// Whether the browse-back button is shown.
    /// </summary>
    public class ShowBrowseBack : PubSubEvent<bool>
    {
    }

    /// <summary>
    /// The dock pane was shown (true) or hidden.
    /// </summary>
    public class TogglePaneChange : PubSubEvent<bool>
    {
    }

    /// <summary>
    /// Close the content window.
    /// </summary>
    public class CloseContentWindowEvent : PubSubEvent
    {
    }

    /// <summary>
    /// A content list message is being loaded (true).
    /// </summary>
    public class ContentPreloading : PubSubEvent<bool>
    {
    }

    /// <summary>
    /// Refresh the item shown in the content window.
    /// </summary>
    public class RefreshItem : PubSubEvent
    {
    }

    /// <summary>
    /// Show the project of the active document.
    /// </summary>
    public class ShowCurrentProject : PubSubEvent<ShowCurrentProjectEventArgs>
    {
    }

    public class ShowCurrentProjectEventArgs
    {
        public UIApplication UIApplication { get; set; }
        public bool IsFirstLaunch { get; set; }
    }

    /// <summary>
    /// Open the instance navigator for an element of the active document.
    /// </summary>
    public class ShowInstanceNavigator : PubSubEvent<ShowInstanceNavigatorEventArgs>
    {
    }

    public class ShowInstanceNavigatorEventArgs
    {
        public UIApplication UIApplication { get; set; }
        public ElementId ElementId { get; set; }
    }

    /// <summary>
    /// A message from the desktop app, handled on the host's main thread. The message holds the
    /// "type" entry and the payload entries (e.g. "Content").
    /// </summary>
    public class UpdateEventArgs
    {
        public UIApplication UIApplication { get; set; }
        public Dictionary<string, string> Message { get; set; }
    }

    /// <summary>
    /// The desktop app sent a new content list.
    /// </summary>
    public class UpdateList : PubSubEvent<UpdateEventArgs>
    {
    }

    /// <summary>
    /// Content is dragged from the desktop app into the host.
    /// </summary>
    public class ExternalDrag : PubSubEvent<UpdateEventArgs>
    {
    }

    /// <summary>
    /// A download finished in the desktop app and is to be placed in the host.
    /// </summary>
    public class ExternalDownload : PubSubEvent<UpdateEventArgs>
    {
    }

    /// <summary>
    /// Content was double-clicked in the desktop app.
    /// </summary>
    public class ExternalDoubleClick : PubSubEvent<UpdateEventArgs>
    {
    }

    /// <summary>
    /// Load a content list item into the content window.
    /// </summary>
    public class LoadItem : PubSubEvent<LoadItemEventArgs>
    {
    }

    public class LoadItemEventArgs
    {
        public UIApplication UIApplication { get; set; }
        public ContentModeViewModel ContentModeViewModel { get; set; }
    }

    /// <summary>
    /// Thumbnails of a document were regenerated.
    /// </summary>
    public class RefreshThumbnails : PubSubEvent<RefreshThumbnailsEventArgs>
    {
    }

    public class RefreshThumbnailsEventArgs
    {
        public Document Document { get; set; }
    }

    /// <summary>
    /// Send an analytics activity through the plug-in service.
    /// </summary>
    public class SendAnalytics : PubSubEvent<AnalyticsEvents.SendAnalyticsEventArgs>
    {
    }
}
