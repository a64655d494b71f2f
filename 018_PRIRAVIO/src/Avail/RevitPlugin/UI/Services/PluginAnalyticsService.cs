using System;
using AVAIL.Infrastructure.Interfaces;
using AvailAnalytics.Activities;
using Hydrogen.Net.Core.Events;
using Hydrogen.Net.Services;

namespace Avail.RevitPlugin.UI.Services
{
    /// <summary>
    /// The plug-in's analytics: the shared analytics service, with every activity marked as coming
    /// from the plug-in and its host version. The plug-in service starts it once the desktop app
    /// has handed over a signed-in user, and ends it on disconnect or user change.
    /// </summary>
    public class PluginAnalyticsService : IAnalyticsService
    {
        private readonly AnalyticsService _analyticsService = new AnalyticsService();

        public bool IsAvailInitialized
        {
            get => _analyticsService.IsAvailInitialized;
            set => _analyticsService.IsAvailInitialized = value;
        }

        public bool IsUserInitialized
        {
            get => _analyticsService.IsUserInitialized;
            set => _analyticsService.IsUserInitialized = value;
        }

        public string Version
        {
            get => _analyticsService.Version;
            set => _analyticsService.Version = value;
        }

        public string VersionYear
        {
            get => _analyticsService.VersionYear;
            set => _analyticsService.VersionYear = value;
        }

        /// <summary>
        /// E.g. "AVAIL for Revit 2025".
        /// </summary>
        public string SourceApplication => string.IsNullOrEmpty(VersionYear) ? "AVAIL for Revit" : $"AVAIL for Revit {VersionYear}";

        public void Track(IEventActivity activity)
        {
            MarkSource(activity);
            _analyticsService.Track(activity);
        }

        public void Track(AutoTimedEventActivity timedEventActivity, bool isUserActivity = true)
        {
            _analyticsService.Track(timedEventActivity, isUserActivity);
        }

        public void Track(MeasurementActivity activity, bool isUserActivity, bool endSession = false)
        {
            _analyticsService.Track(activity, isUserActivity, endSession);
        }

        public void PluginTrack(IPluginEventActivity activity, bool isUserActivity)
        {
            MarkSource(activity);
            _analyticsService.PluginTrack(activity, isUserActivity);
        }

        public void Initialize()
        {
            _analyticsService.Initialize();
        }

        public void SetUserTracking(Guid? availUserId)
        {
            _analyticsService.SetUserTracking(availUserId);
        }

        public bool IsInitialized(string analyticsTrackingId)
        {
            return _analyticsService.IsInitialized(analyticsTrackingId);
        }

        public bool IsTrackingSet(Guid? availUserId)
        {
            return _analyticsService.IsTrackingSet(availUserId);
        }

        public void OnShutdown(ApplicationExitingEventArgs arg)
        {
            _analyticsService.OnShutdown(arg);
        }

        public void ManualInit(string analyticsTrackingId, Guid? availUserId, Guid? accountId = null)
        {
            _analyticsService.ManualInit(analyticsTrackingId, availUserId, accountId);
        }

        private void MarkSource(IEventActivity activity)
        {
            activity.SourceApplication = SourceApplication;
        }
    }
}
