using System;
using System.Collections.Generic;
using AVAIL.Infrastructure.Interfaces;
using Avail.RevitPlugin.UI.Events.AnalyticsEvents;
using Hydrogen.Net.Core.Models;

namespace Avail.RevitPlugin.UI.Interfaces
{
    /// <summary>
    /// The plug-in's side of the named pipe to the desktop app: searches, notifications and
    /// analytics go out through it.
    /// </summary>
    public interface IPluginService
    {
        IAnalyticsService AnalyticsService { get; set; }

        void StartClient();

        void StopClient();

        void SendSearch(string query);

        void SendNotification(List<string> textCollection);

        void SendAnalytics(PluginContentDTO content, IPluginEventActivity activity);

        void SendAnalyticsHandler(SendAnalyticsEventArgs args);

        Guid? GetAppId();
    }
}
