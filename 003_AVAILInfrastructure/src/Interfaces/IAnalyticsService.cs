/*
 * Sends analytics activities: plain events, auto-timed events, measurements and plugin events,
 * each flagged as user activity or not. It is set up with a tracking id and optional user and
 * account ids. User tracking can be changed later, and both the setup and the tracking state can
 * be queried.
 */
using AvailAnalytics.Activities;
using AVAIL.Infrastructure.Events;
using System;

namespace AVAIL.Infrastructure.Interfaces
{
    public interface IAnalyticsService
    {
        void Track(IEventActivity activity);
        void Track(AutoTimedEventActivity timedEventActivity, bool isUserActivity = true);
        void Track(MeasurementActivity activity, bool isUserActivity, bool endSession = false);
        void PluginTrack(IPluginEventActivity activity, bool isUserActivity);

        void ManualInit(string analyticsTrackingId, Guid? availUserId, Guid? accountId = null); 
        void SetUserTracking(Guid? availUserId);
        bool IsInitialized(string analyticsTrackingId);
        bool IsTrackingSet(Guid? availUserId);
    }
}
