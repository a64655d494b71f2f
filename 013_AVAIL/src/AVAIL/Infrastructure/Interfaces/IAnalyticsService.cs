using System;
using AVAIL.Infrastructure.Enums;
using Hydrogen.Net.Core.Events;
using AvailAnalytics.Activities;
using AVAIL.Infrastructure.Analytics;

namespace AVAIL.Infrastructure.Interfaces;

public interface IAnalyticsService
{
    /// <summary>
    /// Both flags are settable, so the service and the user can be marked ready at different times.
    /// </summary>
    bool IsAvailInitialized { get; set; }
    bool IsUserInitialized { get; set; }

    /// <summary>
    /// Track the core events within Avail
    /// </summary>
    /// <param name="activity"></param>
    void Track(IEventActivity activity);

    /// <summary>
    /// Track the time the event takes to complete. The first event tracked is the start of the timer
    /// </summary>
    /// <param name="timedEventActivity"></param>
    void Track(AutoTimedEventActivity timedEventActivity, bool isUserActivity = true);
    
    /// <summary>
    /// Unlike the timed overload, isUserActivity has no default here and must be passed.
    /// </summary>
    void Track(MeasurementActivity activity, bool isUserActivity, bool endSession = false);

    /// <summary>
    /// Track, but using a plugin-version of the event activity. Plugin's don't
    /// have access to the full API
    /// </summary>
    /// <param name="activity"></param>
    /// <param name="isUserActivity"></param>
    void PluginTrack(IPluginEventActivity activity, bool isUserActivity);

    /// <summary>
    /// Initialize the analytics service
    /// </summary>
    void Initialize();
    
    /// <summary>
    /// Set the AVAIL user id manually. This is typically done if the first event isn't
    /// done with the context of the AVAIL user (ie: from a Revit plugin). In order for event to be
    /// trackable, they need this user id set.
    /// </summary>
    /// <param name="availUserId"></param>
    void SetUserTracking(Guid? availUserId);
    
    /// <summary>
    /// use this to confirm that the analytics tool was properly initialized. In the event
    /// the service failed to initialize, there's no reason to attempt to do any analytics tracking
    /// </summary>
    /// <param name="analyticsTrackingId"></param>
    /// <returns></returns>
    bool IsInitialized(string analyticsTrackingId);

    /// <summary>
    /// Takes a nullable id, as SetUserTracking does, so an absent user can be passed.
    /// </summary>
    bool IsTrackingSet(Guid? availUserId);
    /// <summary>
    /// The signature fits a handler for the application-exiting event args.
    /// </summary>
    void OnShutdown(ApplicationExitingEventArgs arg);

    /// <summary>
    /// The user and account ids are optional, so tracking can start before sign-in.
    /// </summary>
    void ManualInit(string analyticsTrackingId, Guid? availUserId, Guid? accountId = null);

    string Version { get; set; }

    string VersionYear { get; set; }
}
