using System;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using AvailAnalytics.Activities;
using Common.Logging;
using Hydrogen.Net.Core.Events;
using AnalyticsConstants = AVAIL.Infrastructure.Constants.Analytics;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Records usage activities through the log (logger "Hydrogen.Net.Analytics"); nothing is sent
    /// over the network. Activities are recorded only while the service is initialized: the
    /// desktop initializes it when the user signs in and shuts it down when the application exits.
    /// Each line says whether the activity was the user's or the application's own.
    /// </summary>
    public class AnalyticsService : IAnalyticsService
    {
        #region fields
        private static readonly ILog LOG = LogManager.GetLogger("Hydrogen.Net.Analytics");

        private string _analyticsTrackingId;
        private Guid? _availUserId;
        private Guid? _accountId;
        #endregion

        #region constructors
        public AnalyticsService()
        {
            EventAggregator.GetEvent<AuthenticationStatusChangeEvent>().Subscribe(OnAuthenticationStatusChange);
            EventAggregator.GetEvent<ApplicationExitingEvent>().Subscribe(OnShutdown);
        }
        #endregion

        #region properties
        public bool IsAvailInitialized { get; set; }
        public bool IsUserInitialized { get; set; }
        public string Version { get; set; }
        public string VersionYear { get; set; }
        #endregion

        #region methods
        /// <summary>
        /// Starts tracking for the credentials currently signed in.
        /// </summary>
        public void Initialize()
        {
            var credentials = ApplicationContext.LocalCredentials;
            ManualInit(credentials?.AnalyticsTrackingId, credentials?.AvailUserId, credentials?.AccountId);
        }

        public void ManualInit(string analyticsTrackingId, Guid? availUserId, Guid? accountId = null)
        {
            _analyticsTrackingId = analyticsTrackingId;
            _accountId = accountId;
            IsAvailInitialized = true;
            SetUserTracking(availUserId);

            LOG.InfoFormat("Analytics session started: tracking id {0}, user {1}, account {2}, version {3} {4}",
                analyticsTrackingId, availUserId, accountId, Version, VersionYear);
        }

        /// <summary>
        /// An empty id leaves the user untracked.
        /// </summary>
        public void SetUserTracking(Guid? availUserId)
        {
            _availUserId = availUserId;
            IsUserInitialized = availUserId.HasValue && availUserId.Value != Guid.Empty;
        }

        public bool IsInitialized(string analyticsTrackingId)
        {
            return IsAvailInitialized && string.Equals(_analyticsTrackingId, analyticsTrackingId);
        }

        public bool IsTrackingSet(Guid? availUserId)
        {
            return IsUserInitialized && _availUserId == availUserId;
        }

        /// <summary>
        /// The activity is the user's unless AVAIL.Infrastructure.Constants.Analytics lists its
        /// category, action and label among the application's own events.
        /// </summary>
        public void Track(IEventActivity activity)
        {
            var eventActivity = activity as EventActivity;
            var isUserActivity = eventActivity == null
                || !AnalyticsConstants.NON_USER_EVENTS.Contains(Tuple.Create(eventActivity.Category, eventActivity.Action, eventActivity.Label));

            Complete(activity);
            Record(activity, isUserActivity, string.Empty);
        }

        /// <summary>
        /// The time is measured from the activity's creation to this call.
        /// </summary>
        public void Track(AutoTimedEventActivity timedEventActivity, bool isUserActivity = true)
        {
            Record(timedEventActivity, isUserActivity, $" after {(long)timedEventActivity.Elapsed.TotalMilliseconds} ms");
        }

        public void Track(MeasurementActivity activity, bool isUserActivity, bool endSession = false)
        {
            Record(activity, isUserActivity, endSession ? " (session ends)" : string.Empty);
        }

        public void PluginTrack(IPluginEventActivity activity, bool isUserActivity)
        {
            Complete(activity);
            Record(activity, isUserActivity, $" project {activity.ProjectUniqueID} {activity.ProjectNumber} {activity.ProjectName}, element {activity.ElementName}");
        }

        /// <summary>
        /// Ends the session: nothing more is recorded until the service is initialized again.
        /// </summary>
        public void OnShutdown(ApplicationExitingEventArgs arg)
        {
            if (!IsAvailInitialized)
            {
                return;
            }

            LOG.InfoFormat("Analytics session ended: user {0}", _availUserId);
            IsAvailInitialized = false;
            SetUserTracking(null);
        }

        /// <summary>
        /// A sign-in starts tracking for the new user; a sign-out ends the session.
        /// </summary>
        private void OnAuthenticationStatusChange(AuthenticationStatusChangeEventArgs args)
        {
            var credentials = ApplicationContext.LocalCredentials;
            if (credentials != null && credentials.IsAuthenticated)
            {
                if (!IsTrackingSet(credentials.AvailUserId))
                {
                    Initialize();
                }
            }
            else
            {
                OnShutdown(new ApplicationExitingEventArgs());
            }
        }

        /// <summary>
        /// Fills in the user and account of the session where the activity has none, then lets
        /// the activity write its custom dimensions.
        /// </summary>
        private void Complete(IEventActivity activity)
        {
            if (string.IsNullOrEmpty(activity.UserID) && IsUserInitialized)
            {
                activity.UserID = _availUserId.ToString();
            }

            if (string.IsNullOrEmpty(activity.AccountID) && _accountId.HasValue)
            {
                activity.AccountID = _accountId.ToString();
            }

            activity.SetCustomDimensions();
        }

        private void Record(object activity, bool isUserActivity, string detail)
        {
            if (!IsAvailInitialized)
            {
                LOG.DebugFormat("Analytics not initialized; activity not recorded: {0}", activity);
                return;
            }

            LOG.InfoFormat("{0} activity: {1}{2}", isUserActivity ? "User" : "Application", activity, detail);
        }
        #endregion
    }
}
